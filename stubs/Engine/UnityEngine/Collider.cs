// Stand-in for Unity's colliders and CharacterController (world-space shapes for Physics; capsule moves that collide).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool isTrigger;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Rigidbody attachedRigidbody => gameObject.GetComponentInParent<Rigidbody>(true);

        internal bool IsLive => !destroyed && m_Enabled && gameObject.activeInHierarchy;
        internal virtual bool Collides => true;
        internal abstract Shape Shape();

        void Awake() { if (!Physics.colliders.Contains(this)) Physics.colliders.Add(this); }
        void OnEnable() => Awake();
        void OnDestroy() => Physics.colliders.Remove(this);

        internal static float MaxAbs(float a, float b) => Mathf.Max(Mathf.Abs(a), Mathf.Abs(b));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        internal override Shape Shape()
        {
            Vector3 s = Vector3.Scale(size, transform.lossyScale) * 0.5f;
            return UnityEngine.Shape.Box(transform.TransformPoint(center), transform.rotation, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        internal override Shape Shape()
        {
            Vector3 s = transform.lossyScale;
            return UnityEngine.Shape.Sphere(transform.TransformPoint(center), radius * MaxAbs(s.x, MaxAbs(s.y, s.z)));
        }
    }

    // An upright capsule that moves only through Move, stopping at and sliding along non-trigger colliders.
    public class CharacterController : Collider
    {
        public Vector3 center = Vector3.zero;
        public float height = 2f;
        public float radius = 0.5f;
        public float slopeLimit = 45f;
        public float skinWidth = 0.08f;
        public bool detectCollisions = true;
        [NonSerialized] bool m_Grounded;
        public bool isGrounded => m_Grounded;

        internal override bool Collides => detectCollisions;
        internal override Shape Shape()
        {
            Vector3 s = transform.lossyScale;
            float r = radius * MaxAbs(s.x, s.z), half = Mathf.Max(0, height * Mathf.Abs(s.y) * 0.5f - r);
            Vector3 c = transform.TransformPoint(center);
            return UnityEngine.Shape.Capsule(c - Vector3.up * half, c + Vector3.up * half, r);
        }

        public CollisionFlags Move(Vector3 motion)
        {
            if (!IsLive) { Debug.LogWarning("This controller is switched off, so it does not move."); return CollisionFlags.None; }
            Shape s = Shape();
            float reach = motion.magnitude + skinWidth;
            var others = Physics.colliders.Where(o => o != this && o.IsLive && !o.isTrigger && o.Collides && !o.transform.IsChildOf(transform))
                .Select(o => (col: o, shape: o.Shape())).Where(o => o.shape.BoundsOverlap(s, reach)).ToList();
            // slopeLimit only decides whether a contact counts as Below or Sides. Unlike Unity's
            // controller, a steeper face does not stop the capsule from sliding up it.
            float minUp = Mathf.Cos(slopeLimit * Mathf.Deg2Rad) - 0.01f;
            var flags = CollisionFlags.None;
            int steps = Mathf.Clamp(Mathf.CeilToInt(motion.magnitude / Mathf.Max(s.r * 0.5f, 0.02f)), 1, 64);
            Vector3 step = motion / steps;
            for (int k = 0; k < steps; k++)
            {
                transform.position += step;
                for (int pass = 0; pass < 4; pass++)
                {
                    bool pushed = false;
                    s = Shape();
                    foreach (var o in others)
                    {
                        float depth = UnityEngine.Shape.Separate(s, o.shape, out Vector3 n, out _, out _);
                        if (depth <= 1e-5f) continue;
                        transform.position += n * depth;
                        s.a += n * depth; s.b += n * depth; s.c += n * depth;
                        flags |= n.y >= minUp ? CollisionFlags.Below : n.y < -0.5f ? CollisionFlags.Above : CollisionFlags.Sides;
                        float into = Vector3.Dot(step, n);
                        if (into < 0) step -= n * into;
                        pushed = true;
                    }
                    if (!pushed) break;
                }
            }
            // The controller also counts as grounded when the move does not go up and a
            // floor-facing surface lies within skinWidth below, even without a Below contact in
            // this move. Unity reports grounded only from a Below contact during the last Move.
            m_Grounded = (flags & CollisionFlags.Below) != 0 || motion.y <= 0 && GroundBelow(others, minUp);
            return flags;
        }

        bool GroundBelow(List<(Collider col, Shape shape)> others, float minUp)
        {
            var s = Shape();
            Vector3 down = Vector3.down * skinWidth;
            s.a += down; s.b += down; s.c += down;
            foreach (var o in others)
                if (UnityEngine.Shape.Separate(s, o.shape, out Vector3 n, out _, out _) > 0 && n.y >= minUp) return true;
            return false;
        }
    }
}
