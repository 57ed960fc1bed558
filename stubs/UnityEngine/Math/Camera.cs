// Stand-in for Unity's Camera (the engine is not rebuilt): projection settings and world/viewport/screen mappings; Render is inert.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        bool m_Orthographic;
        float m_OrthographicSize = 5f;
        float m_FieldOfView = 60f;
        float m_NearClipPlane = 0.3f;
        float m_FarClipPlane = 1000f;
        float m_Aspect = 1f;
        bool m_AspectSet;
        RenderTexture m_TargetTexture;

        // First active and enabled camera tagged "MainCamera", else null (as in Unity).
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                {
                    if (c != null && c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }

        // Size of the render target: the target texture when set, else the screen.
        public int pixelWidth { get { return m_TargetTexture != null ? m_TargetTexture.width : Screen.width; } }
        public int pixelHeight { get { return m_TargetTexture != null ? m_TargetTexture.height : Screen.height; } }

        // Width over height of the target unless set explicitly.
        public float aspect
        {
            get
            {
                if (m_AspectSet) return m_Aspect;
                int h = pixelHeight;
                return h > 0 ? (float)pixelWidth / h : 1f;
            }
            set { m_Aspect = value; m_AspectSet = true; }
        }

        public void Render() { }

        // Viewport: (0,0) bottom-left to (1,1) top-right; z is the depth in world units along the camera's forward.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float halfHeight, halfWidth;
            HalfExtents(local.z, out halfWidth, out halfHeight);
            if (halfHeight == 0f || halfWidth == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(local.x / halfWidth * 0.5f + 0.5f, local.y / halfHeight * 0.5f + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Transform t = transform;
            float halfHeight, halfWidth;
            HalfExtents(position.z, out halfWidth, out halfHeight);
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z);
            return t.position + t.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
        }

        // Starts on the near plane; perspective rays leave the camera position, orthographic ones run along forward.
        public Ray ViewportPointToRay(Vector3 pos)
        {
            Transform t = transform;
            Vector3 origin = ViewportToWorldPoint(new Vector3(pos.x, pos.y, m_NearClipPlane));
            Vector3 direction = m_Orthographic ? t.rotation * Vector3.forward : origin - t.position;
            return new Ray(origin, direction);
        }

        public Ray ScreenPointToRay(Vector3 pos) { return ViewportPointToRay(ScreenToViewportPoint(pos)); }

        // Half the visible width and height at the given depth.
        void HalfExtents(float depth, out float halfWidth, out float halfHeight)
        {
            halfHeight = m_Orthographic ? m_OrthographicSize : depth * Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            halfWidth = halfHeight * aspect;
        }
    }
}
