// Stand-in for Unity's UnityEngine.Rigidbody (velocity, forces, gravity and damping integrated per fixed step, pushed out of colliders).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float angularDamping = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        public Vector3 linearVelocity;
        public Vector3 angularVelocity;
        [NonSerialized] Vector3 m_Accel, m_DeltaV, m_AngAccel, m_DeltaW;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: m_Accel += force / mass; break;
                case ForceMode.Acceleration: m_Accel += force; break;
                case ForceMode.Impulse: m_DeltaV += force / mass; break;
                default: m_DeltaV += force; break;
            }
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            float r = 0.5f;
            foreach (var c in gameObject.GetComponentsInChildren<Collider>())
            {
                if (c.attachedRigidbody != this) continue;
                c.Shape().GetBounds(out var min, out var max);
                r = Mathf.Max(0.05f, (max - min).magnitude * 0.5f);
                break;
            }
            // Unlike Unity, which uses the body's inertia tensor, torque here is divided by a
            // solid sphere's inertia, 0.4·mass·r², with r half the bounds diagonal of the first
            // own collider.
            Vector3 torque = Vector3.Cross(position - transform.position, force) / (0.4f * mass * r * r);
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) m_AngAccel += torque; else m_DeltaW += torque;
        }

        internal bool IsLive => !destroyed && gameObject.activeInHierarchy;

        void Awake() { if (!Physics.bodies.Contains(this)) Physics.bodies.Add(this); }
        void OnDestroy() => Physics.bodies.Remove(this);

        internal void Step(float dt, List<Collider> own, List<Collider> world, Dictionary<Collider, Rigidbody> rbOf)
        {
            linearVelocity += (m_Accel + (useGravity ? Physics.gravity : Vector3.zero)) * dt + m_DeltaV;
            angularVelocity += m_AngAccel * dt + m_DeltaW;
            m_Accel = m_DeltaV = m_AngAccel = m_DeltaW = Vector3.zero;
            angularVelocity *= 1f / (1f + angularDamping * dt);
            float w = angularVelocity.magnitude;
            if (w > 1e-5f) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * transform.rotation;

            var solid = own.Where(c => !c.isTrigger).ToList();
            Vector3 move = linearVelocity * dt;
            if (solid.Count == 0) { transform.position += move; return; }

            float size = 1f;
            var others = new List<(Collider col, Shape shape)>();
            foreach (var c in solid)
            {
                var s = c.Shape();
                size = Mathf.Min(size, s.kind == 2 ? Mathf.Min(s.ext.x, Mathf.Min(s.ext.y, s.ext.z)) : s.r);
                foreach (var o in world)
                    if (!o.isTrigger && o.Collides && !(rbOf.TryGetValue(o, out var orb) && orb == this))
                    {
                        var os = o.Shape();
                        if (os.BoundsOverlap(s, move.magnitude + 0.01f) && !others.Any(x => x.col == o)) others.Add((o, os));
                    }
            }
            int steps = Mathf.Clamp(Mathf.CeilToInt(move.magnitude / Mathf.Max(size, 0.02f)), 1, 32);
            for (int k = 0; k < steps; k++)
            {
                transform.position += linearVelocity * (dt / steps);
                foreach (var c in solid)
                    foreach (var o in others)
                    {
                        float depth = Shape.Separate(c.Shape(), o.shape, out Vector3 n, out _, out _);
                        if (depth <= 0) continue;
                        transform.position += n * depth;
                        Vector3 old = linearVelocity;
                        float vn = Vector3.Dot(old, n);
                        if (vn >= 0) continue;
                        Vector3 vt = old - n * vn;
                        // Friction is fixed here, 0.05 for sphere colliders and 0.6 for others,
                        // and contacts never bounce, where Unity takes both from the colliders'
                        // physics materials.
                        float vtm = vt.magnitude, mu = c is SphereCollider ? 0.05f : 0.6f;
                        linearVelocity = vtm > 0 ? vt * Mathf.Max(0, 1 - mu * -vn / vtm) : Vector3.zero;
                        var key = (c, o.col);
                        Physics.stepImpulses.TryGetValue(key, out var prev);
                        Physics.stepImpulses[key] = prev + (linearVelocity - old) * mass;
                    }
            }
        }
    }
}
