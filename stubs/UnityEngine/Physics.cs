// Stand-in for the Unity engine (UnityEngine): colliders (box, sphere, capsule) in world space through their
// transforms, Rigidbody (held state, no simulation), Physics.Raycast against live colliders, trigger
// enter/exit checked once per frame, LayerMask names, Terrain (flat).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private bool m_IsTrigger;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }

        // The Rigidbody this collider moves with: on its own GameObject or the nearest parent.
        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        // World-space axis-aligned box around the collider.
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        // Distance along a world ray (unit direction) to where it enters the collider; false if it misses or starts inside.
        internal virtual bool Intersect(Ray ray, out float t) { t = 0f; return false; }

        // Sphere and capsule as a world segment with a radius (a sphere's segment is a point).
        internal virtual bool AsCapsule(out Vector3 a, out Vector3 b, out float r) { a = b = Vector3.zero; r = 0f; return false; }

        internal bool Usable => this != null && m_Enabled && gameObject.activeInHierarchy;

        // Local point (collider space) to world, and world direction to local, through position, rotation and scale.
        internal Vector3 ToWorld(Vector3 local) => transform.position + transform.rotation * Vector3.Scale(local, transform.lossyScale);
        internal Vector3 DirToLocal(Vector3 dir) => Physics.Div(Quaternion.Inverse(transform.rotation) * dir, transform.lossyScale);
        internal Vector3 PointToLocal(Vector3 p) => Physics.Div(Quaternion.Inverse(transform.rotation) * (p - transform.position), transform.lossyScale);
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 size { get => m_Size; set => m_Size = value; }

        public override Bounds bounds
        {
            get
            {
                Vector3 e = m_Size * 0.5f;
                Bounds b = new Bounds(ToWorld(m_Center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(ToWorld(m_Center + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
                return b;
            }
        }

        // Slab test in the box's own space; the ray parameter is the same there as in world space.
        internal override bool Intersect(Ray ray, out float t)
        {
            Vector3 o = PointToLocal(ray.origin) - m_Center, d = DirToLocal(ray.direction), e = m_Size * 0.5f;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float oi = o[i], di = d[i], ei = Math.Abs(e[i]);
                if (Math.Abs(di) < 1e-9f)
                {
                    if (oi < -ei || oi > ei) { t = 0f; return false; }
                    continue;
                }
                float t1 = (-ei - oi) / di, t2 = (ei - oi) / di;
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            t = tmin;
            return tmin <= tmax && tmin >= 0f;   // a ray starting inside the box does not hit it
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private float m_Radius = 0.5f;

        public float radius { get => m_Radius; set => m_Radius = value; }

        internal override bool AsCapsule(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = transform.lossyScale;
            a = b = ToWorld(m_Center);
            r = m_Radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            return true;
        }

        public override Bounds bounds { get { AsCapsule(out Vector3 a, out _, out float r); return new Bounds(a, Vector3.one * (2f * r)); } }
        internal override bool Intersect(Ray ray, out float t) => Physics.RayCapsule(this, ray, out t);
    }

    public class CapsuleCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private float m_Radius = 0.5f;
        [SerializeField] private float m_Height = 2f;
        [SerializeField] private int m_Direction = 1;   // 0 = X, 1 = Y, 2 = Z

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        public float height { get => m_Height; set => m_Height = value; }

        internal override bool AsCapsule(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = transform.lossyScale;
            float along = Math.Abs(s[m_Direction]);
            r = m_Radius * Math.Max(Math.Abs(s[(m_Direction + 1) % 3]), Math.Abs(s[(m_Direction + 2) % 3]));
            float half = Math.Max(0f, m_Height * along * 0.5f - r);
            Vector3 axis = Vector3.zero; axis[m_Direction] = 1f;
            Vector3 c = ToWorld(m_Center), w = transform.rotation * axis * half;
            a = c - w; b = c + w;
            return true;
        }

        public override Bounds bounds
        {
            get
            {
                AsCapsule(out Vector3 a, out Vector3 b, out float r);
                Bounds box = new Bounds(a, Vector3.one * (2f * r));
                box.Encapsulate(new Bounds(b, Vector3.one * (2f * r)));
                return box;
            }
        }

        internal override bool Intersect(Ray ray, out float t) => Physics.RayCapsule(this, ray, out t);
    }

    public class Rigidbody : Component
    {
        [SerializeField] private bool m_IsKinematic;
        [SerializeField] private bool m_UseGravity = true;

        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
        public bool useGravity { get => m_UseGravity; set => m_UseGravity = value; }
    }

    // The 2D collider: only its enabled flag is read.
    public class Collider2D : Behaviour { }

    public static class Physics
    {
        private const int DefaultRaycastLayers = ~(1 << 2);   // all but "Ignore Raycast"

        // Pairs of colliders inside each other at the last Step, first by instance id.
        private static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

        static Physics() { PlayerLoop.Resetting += () => s_Touching.Clear(); }

        // The nearest live collider the ray enters (layers other than Ignore Raycast).
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float best = float.PositiveInfinity;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.Usable || (DefaultRaycastLayers & (1 << c.gameObject.layer)) == 0) continue;
                if (c.Intersect(ray, out float t) && t < best)
                {
                    best = t;
                    hitInfo = new RaycastHit { m_Collider = c };
                }
            }
            return hitInfo.collider != null;
        }

        // Called by the player loop once per frame: trigger pairs (at least one trigger, at least one Rigidbody,
        // not on the same Rigidbody) that start or stop overlapping get OnTriggerEnter/OnTriggerExit on both sides.
        internal static void Step()
        {
            var live = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>()) if (c.Usable) live.Add(c);
            var now = new HashSet<(Collider, Collider)>();
            var enters = new List<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra == null && rb == null) continue;
                    if (ra != null && ra == rb) continue;
                    if (!Overlap(a, b)) continue;
                    var key = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    now.Add(key);
                    if (!s_Touching.Contains(key)) enters.Add(key);
                }
            var exits = new List<(Collider, Collider)>();
            foreach (var key in s_Touching)
                if (!now.Contains(key) && key.Item1.Usable && key.Item2.Usable) exits.Add(key);
            s_Touching = now;
            foreach (var (a, b) in enters) Send("OnTriggerEnter", a, b);
            foreach (var (a, b) in exits) Send("OnTriggerExit", a, b);
        }

        private static void Send(string message, Collider a, Collider b)
        {
            if (a != null && b != null) a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
            if (a != null && b != null) b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
        }

        // Sphere/capsule pairs exactly (segment distance); pairs with a box by their world bounds.
        private static bool Overlap(Collider a, Collider b)
        {
            if (a.AsCapsule(out Vector3 a0, out Vector3 a1, out float ar) && b.AsCapsule(out Vector3 b0, out Vector3 b1, out float br))
                return SegmentDistance(a0, a1, b0, b1) <= ar + br;
            return a.bounds.Intersects(b.bounds);
        }

        internal static bool RayCapsule(Collider c, Ray ray, out float t)
        {
            c.AsCapsule(out Vector3 a, out Vector3 b, out float r);
            Vector3 o = ray.origin, d = ray.direction;
            t = float.PositiveInfinity;
            if ((o - ClosestOnSegment(o, a, b)).sqrMagnitude <= r * r) return false;   // starts inside
            RaySphere(o, d, a, r, ref t);
            RaySphere(o, d, b, r, ref t);
            Vector3 ab = b - a;
            float len = ab.magnitude;
            if (len > 1e-6f)
            {
                Vector3 axis = ab / len, m = o - a;
                Vector3 dp = d - axis * Vector3.Dot(d, axis), mp = m - axis * Vector3.Dot(m, axis);
                float qa = Vector3.Dot(dp, dp), qb = 2f * Vector3.Dot(mp, dp), qc = Vector3.Dot(mp, mp) - r * r;
                float disc = qb * qb - 4f * qa * qc;
                if (qa > 1e-12f && disc >= 0f)
                {
                    float tc = (-qb - (float)Math.Sqrt(disc)) / (2f * qa);
                    float along = Vector3.Dot(m + d * tc, axis);
                    if (tc >= 0f && along >= 0f && along <= len && tc < t) t = tc;
                }
            }
            return !float.IsPositiveInfinity(t);
        }

        private static void RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, ref float best)
        {
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r, disc = b * b - cc;
            if (disc < 0f) return;
            float t = -b - (float)Math.Sqrt(disc);
            if (t >= 0f && t < best) best = t;
        }

        private static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float l2 = Vector3.Dot(ab, ab);
            if (l2 < 1e-12f) return a;
            return a + ab * Math.Clamp(Vector3.Dot(p - a, ab) / l2, 0f, 1f);
        }

        // Shortest distance between segments p0-p1 and q0-q1.
        private static float SegmentDistance(Vector3 p0, Vector3 p1, Vector3 q0, Vector3 q1)
        {
            Vector3 d1 = p1 - p0, d2 = q1 - q0, r = p0 - q0;
            float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
            float s, t;
            if (a < 1e-12f && e < 1e-12f) return r.magnitude;
            if (a < 1e-12f) { s = 0f; t = Math.Clamp(f / e, 0f, 1f); }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e < 1e-12f) { t = 0f; s = Math.Clamp(-c / a, 0f, 1f); }
                else
                {
                    float b = Vector3.Dot(d1, d2), den = a * e - b * b;
                    s = den > 1e-12f ? Math.Clamp((b * f - c * e) / den, 0f, 1f) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f) { t = 0f; s = Math.Clamp(-c / a, 0f, 1f); }
                    else if (t > 1f) { t = 1f; s = Math.Clamp((b - c) / a, 0f, 1f); }
                }
            }
            return ((p0 + d1 * s) - (q0 + d2 * t)).magnitude;
        }

        internal static Vector3 Div(Vector3 a, Vector3 b) =>
            new Vector3(b.x != 0f ? a.x / b.x : 0f, b.y != 0f ? a.y / b.y : 0f, b.z != 0f ? a.z / b.z : 0f);
    }

    public static class LayerMask
    {
        // Unity's built-in layers, then the game's own project layers (its layer settings are not in src/),
        // numbered from 8 in the order src/ names them.
        private static readonly string[] s_Names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "March", "Effect", "RealTimeLight",
        };

        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_Names, layerName);

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }

    // Terrain with no height map: flat at its own height.
    public class Terrain : Behaviour
    {
        public static Terrain activeTerrain
        {
            get
            {
                foreach (Terrain t in Object.FindObjectsOfType<Terrain>()) if (t.enabled && t.gameObject.activeInHierarchy) return t;
                return null;
            }
        }

        // Height of the ground at a world position, relative to the terrain's own position.
        public float SampleHeight(Vector3 worldPosition) => 0f;
    }
}
