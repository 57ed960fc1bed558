using UnityEngine;

namespace TelraTia.Rendering.ColorRamps
{
    /// <summary>
    /// A colour ramp texture kept as an asset, for shaders that recolour through a ramp.
    /// </summary>
    public class ColorRampResource : ScriptableObject
    {
        [SerializeField]
        private Texture2D m_Texture;

        public Texture2D Texture
        {
            get { return m_Texture; }
        }
    }
}
