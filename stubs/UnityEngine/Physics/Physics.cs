// Stand-in for Unity's Physics (the engine is not rebuilt): raycasts against collider bounds, trigger-enter dispatch.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        static HashSet<Pair> m_Touching = new HashSet<Pair>();

        // Every enabled collider on an active object whose bounds the ray enters within maxDistance, nearest first.
        // As with Unity's convex colliders, a ray starting inside a collider does not hit it.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!Live(c) || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float near, far;
                int axis;
                if (!c.bounds.Slabs(ray, out near, out far, out axis) || axis < 0 || near > maxDistance) continue;
                hits.Add(new RaycastHit(c, near));
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        // Called by the player loop once per frame: OnTriggerEnter(other) to both sides of every pair that
        // started overlapping since the last step, where at least one of the two colliders is a trigger.
        internal static void Step()
        {
            List<Collider> live = new List<Collider>();
            List<Bounds> boxes = new List<Bounds>();
            List<Rigidbody> bodies = new List<Rigidbody>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!Live(c)) continue;
                Rigidbody body = c.AttachedBody();
                if (body != null && !body.detectCollisions) continue;
                live.Add(c);
                boxes.Add(c.bounds);
                bodies.Add(body);
            }
            HashSet<Pair> touching = new HashSet<Pair>();
            List<Pair> entered = new List<Pair>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (ReferenceEquals(a.gameObject, b.gameObject)) continue;
                    if (bodies[i] != null && ReferenceEquals(bodies[i], bodies[j])) continue;
                    if (!boxes[i].Intersects(boxes[j])) continue;
                    Pair p = new Pair(a, b);
                    touching.Add(p);
                    if (!m_Touching.Contains(p)) entered.Add(p);
                }
            }
            m_Touching = touching;
            foreach (Pair p in entered)
            {
                if (Live(p.A) && Live(p.B)) Enter(p.A, p.B);
                if (Live(p.A) && Live(p.B)) Enter(p.B, p.A);
            }
        }

        // OnTriggerEnter(other) to the collider's object and, as in Unity, to its Rigidbody's object.
        static void Enter(Collider self, Collider other)
        {
            self.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
            Rigidbody body = self.AttachedBody();
            if (body != null && !ReferenceEquals(body.gameObject, self.gameObject) && Live(self) && Live(other))
            {
                body.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
            }
        }

        static bool Live(Collider c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }

        // Unordered pair of colliders compared by reference.
        struct Pair : System.IEquatable<Pair>
        {
            public readonly Collider A, B;

            public Pair(Collider a, Collider b) { A = a; B = b; }

            public bool Equals(Pair o)
            {
                return (ReferenceEquals(A, o.A) && ReferenceEquals(B, o.B)) || (ReferenceEquals(A, o.B) && ReferenceEquals(B, o.A));
            }

            public override bool Equals(object o) { return o is Pair p && Equals(p); }
            public override int GetHashCode() { return RuntimeHelpers.GetHashCode(A) ^ RuntimeHelpers.GetHashCode(B); }
        }
    }
}
