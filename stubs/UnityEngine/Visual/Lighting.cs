// Stand-in for Unity's lens flares, sky and fog (the engine is not rebuilt): plain values, nothing is lit.
namespace UnityEngine
{
    public enum FogMode { Exponential = 2, ExponentialSquared = 3 }

    public sealed class LensFlare : Behaviour
    {
        public float brightness { get; set; } = 1f;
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
    }
}
