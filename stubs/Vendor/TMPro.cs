// Stand-in for TextMesh Pro (TMPro): text components keep their text, colour and material; nothing is drawn.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";

        public virtual string text { get { return m_text; } set { m_text = value; } }

        public void SetText(string text) { this.text = text; }

        // One material instance stands for both the font material and the rendered material.
        public virtual Material fontMaterial { get { return material; } set { material = value; } }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMeshPro : TMP_Text
    {
        public Renderer renderer
        {
            get
            {
                Renderer found = GetComponent<Renderer>();
                return found != null ? found : gameObject.AddComponent<MeshRenderer>();
            }
        }
    }
}
