// Stand-in for Unity's 3D colliders (the engine is not rebuilt): world bounds from the transform, trigger flag.
namespace UnityEngine
{
    public class Collider : Component
    {
        bool m_Enabled = true;
        bool m_IsTrigger;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        // World axis-aligned bounds; empty when the collider is disabled or its object inactive, as in Unity.
        public Bounds bounds
        {
            get { return m_Enabled && gameObject.activeInHierarchy ? WorldBounds() : new Bounds(); }
        }

        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

        // The Rigidbody on this object or its nearest parent that has one.
        internal Rigidbody AttachedBody()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                Rigidbody body = t.GetComponent<Rigidbody>();
                if (body != null) return body;
            }
            return null;
        }

        internal static Vector3 Abs(Vector3 v) { return new Vector3(System.Math.Abs(v.x), System.Math.Abs(v.y), System.Math.Abs(v.z)); }
    }

    public class BoxCollider : Collider
    {
        Vector3 m_Center;
        Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        // The oriented box mapped to world space, then its axis-aligned hull.
        internal override Bounds WorldBounds()
        {
            Transform t = transform;
            Vector3 half = m_Size * 0.5f;
            Vector3 c = t.TransformPoint(m_Center);
            Vector3 ax = t.TransformPoint(m_Center + new Vector3(half.x, 0f, 0f)) - c;
            Vector3 ay = t.TransformPoint(m_Center + new Vector3(0f, half.y, 0f)) - c;
            Vector3 az = t.TransformPoint(m_Center + new Vector3(0f, 0f, half.z)) - c;
            return new Bounds(c, (Abs(ax) + Abs(ay) + Abs(az)) * 2f);
        }
    }

    public class SphereCollider : Collider
    {
        Vector3 m_Center;
        float m_Radius = 0.5f;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        internal override Bounds WorldBounds()
        {
            Vector3 s = Abs(transform.lossyScale);
            float r = m_Radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z));
            return new Bounds(transform.TransformPoint(m_Center), new Vector3(r, r, r) * 2f);
        }
    }

    public class CapsuleCollider : Collider
    {
        Vector3 m_Center;
        float m_Radius = 0.5f;
        float m_Height = 2f;
        int m_Direction = 1;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        public float height { get { return m_Height; } set { m_Height = value; } }
        public int direction { get { return m_Direction; } set { m_Direction = value; } }

        // Radius scales with the larger of the two cross axes, height with the capsule's own axis.
        internal override Bounds WorldBounds()
        {
            Transform t = transform;
            Vector3 s = Abs(t.lossyScale);
            int d = m_Direction < 0 || m_Direction > 2 ? 1 : m_Direction;
            float r = m_Radius * Mathf.Max(s[(d + 1) % 3], s[(d + 2) % 3]);
            float halfSegment = Mathf.Max(m_Height * s[d] * 0.5f - r, 0f);
            Vector3 axis = Vector3.zero;
            axis[d] = 1f;
            Vector3 reach = Abs(t.rotation * axis) * halfSegment + new Vector3(r, r, r);
            return new Bounds(t.TransformPoint(m_Center), reach * 2f);
        }
    }
}
