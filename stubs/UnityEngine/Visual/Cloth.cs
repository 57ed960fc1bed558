// Stand-in for Unity's Cloth (the engine is not rebuilt): settings are kept, nothing is simulated; vertices are the skinned mesh's.
namespace UnityEngine
{
    public struct ClothSkinningCoefficient
    {
        public float maxDistance;
        public float collisionSphereDistance;
    }

    public struct ClothSphereColliderPair
    {
        public ClothSphereColliderPair(SphereCollider a, SphereCollider b) : this()
        {
            first = a;
            second = b;
        }

        public SphereCollider first { get; set; }
        public SphereCollider second { get; set; }
    }

    public sealed class Cloth : Component
    {
        private CapsuleCollider[] m_CapsuleColliders = new CapsuleCollider[0];
        private ClothSphereColliderPair[] m_SphereColliders = new ClothSphereColliderPair[0];
        private ClothSkinningCoefficient[] m_Coefficients;

        public bool enabled { get; set; } = true;
        public float damping { get; set; }
        public float bendingStiffness { get; set; } = 1f;
        public float stretchingStiffness { get; set; } = 1f;
        public bool useGravity { get; set; } = true;
        public float friction { get; set; } = 0.5f;
        public float collisionMassScale { get; set; }
        public float worldVelocityScale { get; set; } = 0.5f;
        public float worldAccelerationScale { get; set; } = 1f;
        public Vector3 externalAcceleration { get; set; }
        public Vector3 randomAcceleration { get; set; }
        public float useContinuousCollision { get; set; }
        public float useVirtualParticles { get; set; }

        public CapsuleCollider[] capsuleColliders { get { return (CapsuleCollider[])m_CapsuleColliders.Clone(); } set { m_CapsuleColliders = value == null ? new CapsuleCollider[0] : (CapsuleCollider[])value.Clone(); } }
        public ClothSphereColliderPair[] sphereColliders { get { return (ClothSphereColliderPair[])m_SphereColliders.Clone(); } set { m_SphereColliders = value == null ? new ClothSphereColliderPair[0] : (ClothSphereColliderPair[])value.Clone(); } }

        // One coefficient per vertex until set.
        public ClothSkinningCoefficient[] coefficients
        {
            get { return m_Coefficients != null ? (ClothSkinningCoefficient[])m_Coefficients.Clone() : new ClothSkinningCoefficient[SkinnedVertices().Length]; }
            set { m_Coefficients = value == null ? null : (ClothSkinningCoefficient[])value.Clone(); }
        }

        // Unsimulated cloth rests on the skinned mesh: its vertices are the mesh's vertices.
        public Vector3[] vertices { get { return SkinnedVertices(); } }

        /// <summary>
        /// The body is empty because nothing is simulated here; in Unity this stops the transform's
        /// latest movement from affecting the cloth.
        /// </summary>
        public void ClearTransformMotion()
        {
        }

        private Vector3[] SkinnedVertices()
        {
            SkinnedMeshRenderer skin = GetComponent<SkinnedMeshRenderer>();
            return skin != null && skin.sharedMesh != null ? skin.sharedMesh.vertices : new Vector3[0];
        }
    }
}
