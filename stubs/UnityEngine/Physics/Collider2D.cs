// Stand-in for Unity's 2D colliders (the engine is not rebuilt): offset/size boxes with world bounds.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        Vector2 m_Offset;

        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }

        // World axis-aligned bounds; empty when the collider is not active and enabled.
        public Bounds bounds { get { return isActiveAndEnabled ? WorldBounds() : new Bounds(); } }

        internal virtual Bounds WorldBounds() { return new Bounds(transform.TransformPoint(m_Offset), Vector3.zero); }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        Vector2 m_Size = Vector2.one;

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        internal override Bounds WorldBounds()
        {
            Transform t = transform;
            Vector3 local = new Vector3(offset.x, offset.y, 0f);
            Vector3 c = t.TransformPoint(local);
            Vector3 ax = t.TransformPoint(local + new Vector3(m_Size.x * 0.5f, 0f, 0f)) - c;
            Vector3 ay = t.TransformPoint(local + new Vector3(0f, m_Size.y * 0.5f, 0f)) - c;
            return new Bounds(c, (Collider.Abs(ax) + Collider.Abs(ay)) * 2f);
        }
    }
}
