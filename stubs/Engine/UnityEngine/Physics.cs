// Stand-in for Unity's UnityEngine.Physics (queries, rigidbody steps and contact messages over box/sphere/capsule shapes).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unity's ForceMode also has VelocityChange and numbers its members Force 0, Impulse 1,
    /// VelocityChange 2, Acceleration 5, so values cast from ints or stored as numbers do not match
    /// this stub.
    /// </summary>
    public enum ForceMode { Force, Acceleration, Impulse }
    /// <summary>
    /// Unity numbers these Sides 1, Above 2, Below 4, so flag values cast from or compared as ints
    /// differ between this stub and the engine.
    /// </summary>
    [Flags] public enum CollisionFlags { None = 0, Below = 1, Sides = 2, Above = 4 }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        internal Collider m_Collider;
        public Collider collider => m_Collider;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        public Transform transform => rigidbody != null ? rigidbody.transform : m_Collider != null ? m_Collider.transform : null;
    }

    /// <summary>
    /// Unity's Collision also offers contacts, relativeVelocity and gameObject; this one holds only
    /// the other collider and an impulse, which is zero unless this step's impulse table has an
    /// entry for the pair in either order.
    /// </summary>
    public class Collision
    {
        public Collider collider { get; internal set; }
        public Vector3 impulse { get; internal set; }
        public Rigidbody rigidbody => collider.attachedRigidbody;
        public Transform transform => rigidbody != null ? rigidbody.transform : collider.transform;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = -1;
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        /// <summary>
        /// Every collider here uses this one fixed offset; in Unity each collider has its own
        /// contactOffset, which defaults to 0.01.
        /// </summary>
        const float ContactOffset = 0.01f;

        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        internal static readonly Dictionary<(Collider, Collider), Vector3> stepImpulses = new Dictionary<(Collider, Collider), Vector3>();

        internal static List<Collider> Live() => colliders.Where(c => c.IsLive).ToList();

        // Queries hit triggers too, as the engine does by default.
        static bool Passes(Collider c, int layerMask) => ((1 << c.gameObject.layer) & layerMask) != 0;

        // ---- raycasts ----
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Cast(origin, direction, maxDistance, layerMask, out _);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Cast(origin, direction, maxDistance, layerMask, out hitInfo);
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Cast(ray.origin, ray.direction, maxDistance, layerMask, out _);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Cast(ray.origin, ray.direction, maxDistance, layerMask, out hitInfo);

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
            => Cast(start, end - start, (end - start).magnitude, layerMask, out _);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
            => Cast(start, end - start, (end - start).magnitude, layerMask, out hitInfo);

        static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, out RaycastHit hit)
        {
            hit = default;
            Vector3 d = direction.normalized;
            if (d == Vector3.zero) return false;
            bool found = false;
            foreach (var c in colliders)
            {
                if (!c.IsLive || !Passes(c, layerMask)) continue;
                if (c.Shape().Ray(origin, d, out float t, out Vector3 n) && t <= maxDistance && (!found || t < hit.distance))
                {
                    found = true;
                    hit = new RaycastHit { point = origin + d * t, normal = n, distance = t, m_Collider = c };
                }
            }
            return found;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            var s = Shape.Sphere(position, radius);
            return colliders.Where(c => c.IsLive && Passes(c, layerMask) && Shape.Separate(s, c.Shape(), out _, out _, out _) >= 0).ToArray();
        }

        // ---- simulation (called by Host after FixedUpdate) ----
        internal static void Simulate(float dt)
        {
            var live = Live();
            stepImpulses.Clear();
            var rbOf = new Dictionary<Collider, Rigidbody>();
            foreach (var c in live) { var r = c.attachedRigidbody; if (r != null) rbOf[c] = r; }
            foreach (var rb in bodies.ToArray())
                if (rb.IsLive && !rb.isKinematic) rb.Step(dt, live.Where(c => rbOf.TryGetValue(c, out var r) && r == rb).ToList(), live, rbOf);

            var shapes = live.ToDictionary(c => c, c => c.Shape());
            Func<Collider, bool> moving = c => rbOf.ContainsKey(c) || c is CharacterController;
            var now = new HashSet<(Collider, Collider)>();
            var entered = new List<(Collider a, Collider b)>();
            for (int i = 0; i < live.Count; i++)
            {
                var a = live[i];
                if (!moving(a)) continue;
                rbOf.TryGetValue(a, out var ra);
                for (int j = 0; j < live.Count; j++)
                {
                    var b = live[j];
                    if (i == j || j < i && moving(b) || a.gameObject == b.gameObject) continue;
                    rbOf.TryGetValue(b, out var rb);
                    if (ra != null && ra == rb) continue;
                    // Unity's rules: a trigger pair needs a body or controller on one side, a solid pair a non-kinematic body.
                    // A controller's detectCollisions = false keeps bodies from colliding with it, not triggers.
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && (!a.Collides || !b.Collides || !(ra != null && !ra.isKinematic || rb != null && !rb.isKinematic))) continue;
                    Shape sa = shapes[a], sb = shapes[b];
                    if (!sa.BoundsOverlap(sb, ContactOffset)) continue;
                    float depth = Shape.Separate(sa, sb, out _, out _, out _);
                    if (depth < (trigger ? 0 : -ContactOffset)) continue;
                    var key = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    now.Add(key);
                    if (!touching.Contains(key)) entered.Add((a, b));
                }
            }
            touching = now;
            // Only enter messages are sent: a pair that stops touching just drops out of touching,
            // so OnTriggerStay, OnTriggerExit, OnCollisionStay and OnCollisionExit, which Unity
            // sends, never fire in this stub.
            foreach (var (a, b) in entered)
            {
                if (a.isTrigger || b.isTrigger) { SendBoth(a, "OnTriggerEnter", b); SendBoth(b, "OnTriggerEnter", a); }
                else { SendBoth(a, "OnCollisionEnter", MakeCollision(a, b)); SendBoth(b, "OnCollisionEnter", MakeCollision(b, a)); }
            }
        }

        static Collision MakeCollision(Collider self, Collider other)
        {
            Vector3 imp = Vector3.zero;
            if (stepImpulses.TryGetValue((self, other), out var s)) imp = s;
            else if (stepImpulses.TryGetValue((other, self), out s)) imp = -s;
            return new Collision { collider = other, impulse = imp };
        }

        static void SendBoth(Collider c, string message, object arg)
        {
            var go = c.gameObject;
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            var rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != go && rb) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }

    // World-space convex shape: a core (point, segment or oriented box) grown by a radius.
    internal struct Shape
    {
        public int kind; // 0 point, 1 segment, 2 box
        public Vector3 a, b, c, ext;
        public Quaternion rot;
        public float r;

        public static Shape Sphere(Vector3 c, float r) => new Shape { kind = 0, a = c, b = c, c = c, r = r, rot = Quaternion.identity };
        public static Shape Capsule(Vector3 a, Vector3 b, float r) => (a - b).sqrMagnitude < 1e-10f ? Sphere(a, r) : new Shape { kind = 1, a = a, b = b, c = (a + b) * 0.5f, r = r, rot = Quaternion.identity };
        public static Shape Box(Vector3 c, Quaternion rot, Vector3 ext) => new Shape { kind = 2, c = c, rot = rot, ext = ext };

        public void GetBounds(out Vector3 min, out Vector3 max)
        {
            if (kind == 2)
            {
                Vector3 ax = rot * new Vector3(ext.x, 0, 0), ay = rot * new Vector3(0, ext.y, 0), az = rot * new Vector3(0, 0, ext.z);
                var h = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x), Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y), Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
                min = c - h; max = c + h; return;
            }
            var rr = new Vector3(r, r, r);
            min = new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z)) - rr;
            max = new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z)) + rr;
        }

        public bool BoundsOverlap(Shape o, float margin)
        {
            GetBounds(out var min1, out var max1); o.GetBounds(out var min2, out var max2);
            return min1.x <= max2.x + margin && min2.x <= max1.x + margin && min1.y <= max2.y + margin && min2.y <= max1.y + margin && min1.z <= max2.z + margin && min2.z <= max1.z + margin;
        }

        public Vector3 CoreClosest(Vector3 p)
        {
            if (kind == 0) return a;
            if (kind == 1) { Vector3 ab = b - a; return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude); }
            Vector3 l = Quaternion.Inverse(rot) * (p - c);
            return c + rot * new Vector3(Mathf.Clamp(l.x, -ext.x, ext.x), Mathf.Clamp(l.y, -ext.y, ext.y), Mathf.Clamp(l.z, -ext.z, ext.z));
        }

        void Project(Vector3 L, out float min, out float max)
        {
            if (kind == 2)
            {
                float m = Vector3.Dot(c, L), e = 0;
                for (int i = 0; i < 3; i++) { var v = Vector3.zero; v[i] = ext[i]; e += Mathf.Abs(Vector3.Dot(rot * v, L)); }
                min = m - e; max = m + e; return;
            }
            float p = Vector3.Dot(a, L), q = Vector3.Dot(b, L);
            min = Mathf.Min(p, q) - r; max = Mathf.Max(p, q) + r;
        }

        List<Vector3> Axes()
        {
            var l = new List<Vector3>();
            if (kind == 2) { l.Add(rot * Vector3.right); l.Add(rot * Vector3.up); l.Add(rot * Vector3.forward); }
            else if (kind == 1) l.Add((b - a).normalized);
            return l;
        }

        // Separating-axis test for shapes whose cores intersect: the smallest push of A out of B.
        static float Sat(Shape A, Shape B, out Vector3 n)
        {
            var axes = A.Axes(); var bx = B.Axes();
            foreach (var u in A.Axes()) foreach (var v in bx) { var x = Vector3.Cross(u, v); if (x.sqrMagnitude > 1e-6f) axes.Add(x.normalized); }
            axes.AddRange(bx);
            if ((A.c - B.c).sqrMagnitude > 1e-8f) axes.Add((A.c - B.c).normalized);
            float best = float.MaxValue; n = Vector3.up;
            foreach (var L in axes)
            {
                A.Project(L, out float aMin, out float aMax); B.Project(L, out float bMin, out float bMax);
                if (bMax - aMin < best) { best = bMax - aMin; n = L; }
                if (aMax - bMin < best) { best = aMax - bMin; n = -L; }
            }
            return best;
        }

        // Signed overlap of A and B (>0 penetration, <0 gap); n moves A out of B; pa/pb are the closest core points.
        public static float Separate(Shape A, Shape B, out Vector3 n, out Vector3 pa, out Vector3 pb)
        {
            pa = A.kind == 2 ? A.c : (A.a + A.b) * 0.5f;
            pb = B.CoreClosest(pa);
            if (A.kind == 2 && B.kind == 2) { pa = A.CoreClosest(pb); return Sat(A, B, out n); }
            for (int i = 0; i < 24; i++)
            {
                Vector3 na = A.CoreClosest(pb), nb = B.CoreClosest(na);
                bool still = (na - pa).sqrMagnitude < 1e-12f && (nb - pb).sqrMagnitude < 1e-12f;
                pa = na; pb = nb;
                if (still) break;
            }
            Vector3 d = pa - pb;
            float dist = d.magnitude;
            if (dist > 1e-4f) { n = d / dist; return A.r + B.r - dist; }
            if (A.kind == 2 || B.kind == 2) return Sat(A, B, out n);
            n = (A.c - B.c).normalized;
            if (n == Vector3.zero) n = Vector3.up;
            return A.r + B.r;
        }

        static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
        {
            Vector3 oc = o - c;
            float bb = Vector3.Dot(oc, d), cc = oc.sqrMagnitude - r * r, h = bb * bb - cc;
            t = h < 0 ? -1 : -bb - Mathf.Sqrt(h);
            return h >= 0 && t >= 0;
        }

        // Entry point of a ray that starts outside the shape (a ray starting inside does not hit it, as in Unity).
        public bool Ray(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            t = 0; n = Vector3.zero;
            if (kind == 2)
            {
                Vector3 lo = Quaternion.Inverse(rot) * (o - c), ld = Quaternion.Inverse(rot) * d;
                float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int axis = -1; float sgn = 1;
                for (int i = 0; i < 3; i++)
                {
                    if (Mathf.Abs(ld[i]) < 1e-8f) { if (Mathf.Abs(lo[i]) > ext[i]) return false; continue; }
                    float t1 = (-ext[i] - lo[i]) / ld[i], t2 = (ext[i] - lo[i]) / ld[i];
                    if (t1 > t2) { var s = t1; t1 = t2; t2 = s; }
                    if (t1 > tmin) { tmin = t1; axis = i; sgn = ld[i] > 0 ? -1 : 1; }
                    tmax = Mathf.Min(tmax, t2);
                    if (tmin > tmax) return false;
                }
                if (axis < 0 || tmin < 0) return false;
                var v = Vector3.zero; v[axis] = sgn;
                t = tmin; n = rot * v; return true;
            }
            if ((o - CoreClosest(o)).magnitude <= r) return false;
            bool hit = false;
            if (RaySphere(o, d, a, r, out float ta)) { hit = true; t = ta; n = (o + d * ta - a) / r; }
            if (kind == 1)
            {
                if (RaySphere(o, d, b, r, out float tb) && (!hit || tb < t)) { hit = true; t = tb; n = (o + d * tb - b) / r; }
                Vector3 ba = b - a, oa = o - a;
                float baba = Vector3.Dot(ba, ba), bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa);
                float A = baba - bard * bard, B = baba * Vector3.Dot(d, oa) - baoa * bard, C = baba * oa.sqrMagnitude - baoa * baoa - r * r * baba;
                float h = B * B - A * C;
                if (A > 1e-8f && h >= 0)
                {
                    float tc = (-B - Mathf.Sqrt(h)) / A, y = baoa + tc * bard;
                    if (tc >= 0 && y > 0 && y < baba && (!hit || tc < t)) { hit = true; t = tc; n = (oa + d * tc - ba * (y / baba)) / r; }
                }
            }
            return hit;
        }
    }
}
