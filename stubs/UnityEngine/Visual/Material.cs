// Stand-in for Unity's Material and Shader (the engine is not rebuilt): shader properties kept in a dictionary.
using System.Collections.Generic;
using System.Collections.Immutable;

namespace UnityEngine
{
    public class Material : Object
    {
        // Every shader the game uses has these two; any other property exists once it has been set.
        private static readonly string[] m_DefaultProperties = { "_Color", "_MainTex" };

        // Immutable, so a MemberwiseClone made by Instantiate never shares later writes.
        private ImmutableDictionary<string, object> m_Properties = ImmutableDictionary<string, object>.Empty;

        private Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public bool HasProperty(string name)
        {
            return m_Properties.ContainsKey(name) || System.Array.IndexOf(m_DefaultProperties, name) >= 0;
        }

        public void SetFloat(string name, float value) { m_Properties = m_Properties.SetItem(name, value); }
        public float GetFloat(string name) { object v; return m_Properties.TryGetValue(name, out v) && v is float f ? f : 0f; }

        public void SetColor(string name, Color value) { m_Properties = m_Properties.SetItem(name, value); }

        public Color GetColor(string name)
        {
            object v;
            if (m_Properties.TryGetValue(name, out v))
            {
                if (v is Color c) return c;
                if (v is Vector4 w) return new Color(w.x, w.y, w.z, w.w);
            }
            return name == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f);
        }

        public void SetVector(string name, Vector4 value) { m_Properties = m_Properties.SetItem(name, value); }

        public void SetTexture(string name, Texture value) { m_Properties = m_Properties.SetItem(name, value); }
        public Texture GetTexture(string name) { object v; return m_Properties.TryGetValue(name, out v) ? v as Texture : null; }

        // Scale and offset live together as "<name>_ST" = (scale.x, scale.y, offset.x, offset.y), as in Unity.
        public void SetTextureOffset(string name, Vector2 value) { Vector4 st = TextureST(name); m_Properties = m_Properties.SetItem(name + "_ST", new Vector4(st.x, st.y, value.x, value.y)); }
        public Vector2 GetTextureOffset(string name) { Vector4 st = TextureST(name); return new Vector2(st.z, st.w); }
        public void SetTextureScale(string name, Vector2 value) { Vector4 st = TextureST(name); m_Properties = m_Properties.SetItem(name + "_ST", new Vector4(value.x, value.y, st.z, st.w)); }
        public Vector2 GetTextureScale(string name) { Vector4 st = TextureST(name); return new Vector2(st.x, st.y); }

        private Vector4 TextureST(string name)
        {
            object v;
            return m_Properties.TryGetValue(name + "_ST", out v) && v is Vector4 st ? st : new Vector4(1f, 1f, 0f, 0f);
        }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            shader = mat.shader;
            renderQueue = mat.renderQueue;
            m_Properties = mat.m_Properties;
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> m_Shaders = new Dictionary<string, Shader>();

        private Shader()
        {
        }

        /// <summary>
        /// Always true in this stub, unlike Unity, where the value depends on whether the running
        /// graphics hardware can use the shader.
        /// </summary>
        public bool isSupported { get { return true; } }

        // Every shader name resolves (the game's shaders are not here); the same name gives the same shader.
        public static Shader Find(string name)
        {
            Shader shader;
            // Unity's Shader.Find returns null for a name it does not know; this stub instead
            // makes, names and caches a new shader for any name, with null sharing the
            // empty-string key.
            if (!m_Shaders.TryGetValue(name ?? "", out shader) || shader == null)
            {
                shader = new Shader();
                shader.name = name;
                m_Shaders[name ?? ""] = shader;
            }
            return shader;
        }
    }
}
