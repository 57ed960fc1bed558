// Stand-in for Unity's lights, sky, fog and quality settings (the engine is not rebuilt): plain values, nothing is lit.
namespace UnityEngine
{
    public enum LightType { Spot = 0, Directional = 1, Point = 2 }
    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
    }

    public sealed class LensFlare : Behaviour
    {
        public float brightness { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
        public float fadeSpeed { get; set; } = 3f;
    }

    public sealed class Skybox : Behaviour
    {
        private Material m_Material;
        private bool m_IsSet;

        // A skybox made in place of scene content gets one blank material, as its scene would have.
        public Material material
        {
            get
            {
                if (!m_IsSet)
                {
                    m_Material = new Material(Shader.Find("Skybox/6 Sided")) { name = "Default-Skybox" };
                    m_IsSet = true;
                }
                return m_Material;
            }
            set { m_Material = value; m_IsSet = true; }
        }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static Material skybox { get; set; }
    }

    public static class QualitySettings
    {
        private static int s_Level;

        public static string[] names { get { return new string[] { "Low", "Medium", "High" }; } }
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }

        public static int GetQualityLevel()
        {
            return s_Level;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            s_Level = Mathf.Clamp(index, 0, names.Length - 1);
        }
    }
}
