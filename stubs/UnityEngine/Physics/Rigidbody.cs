// Stand-in for Unity's Rigidbody (the engine is not rebuilt): no simulation; detectCollisions gates triggers.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        bool m_DetectCollisions = true;

        public bool detectCollisions { get { return m_DetectCollisions; } set { m_DetectCollisions = value; } }
    }
}
