// Stand-in for Unity's RaycastHit (the engine is not rebuilt): what Physics.Raycast reports per collider.
namespace UnityEngine
{
    public struct RaycastHit
    {
        float m_Distance;
        Collider m_Collider;

        internal RaycastHit(Collider collider, float distance)
        {
            m_Collider = collider; m_Distance = distance;
        }

        public Collider collider { get { return m_Collider; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
    }
}
