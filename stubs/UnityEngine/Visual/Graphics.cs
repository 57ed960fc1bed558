// Stand-in for Unity's Graphics, immediate-mode GUI, Gizmos, TextMesh and Font (the engine is not rebuilt): inert, except that TextMesh keeps its text and colour and a GUI button can be pressed by its label.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void BlitMultiTap(Texture source, RenderTexture dest, Material mat, params Vector2[] offsets)
        {
        }
    }

    public static class GUI
    {
        // Drawn during the frame's OnGUI pass; true once, when the host pressed it (see StandIn.GuiButtons).
        public static bool Button(Rect position, string text)
        {
            return StandIn.GuiButtons.Draw(text);
        }
    }

    public sealed class GUILayoutOption
    {
        private GUILayoutOption()
        {
        }
    }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options)
        {
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public sealed class Font : Object
    {
        public Font()
        {
        }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public Font font { get; set; }
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
        public float lineSpacing { get; set; } = 1f;
    }
}

namespace UnityEngine.StandIn
{
    // The immediate-mode GUI buttons (GUI.Button) the OnGUI pass draws, and the host's press of
    // one by its label (line breaks read as spaces): the press is heard during the next frame only.
    public static class GuiButtons
    {
        private static readonly System.Collections.Generic.List<string> m_Drawn = new System.Collections.Generic.List<string>();
        private static readonly System.Collections.Generic.List<string> m_Drawing = new System.Collections.Generic.List<string>();
        private static string m_Pressed;
        private static int m_Frame = -1;

        // The labels of the buttons drawn in the last frame.
        public static System.Collections.Generic.IReadOnlyList<string> Drawn
        {
            get { return m_Drawn; }
        }

        public static void Press(string label)
        {
            m_Pressed = label;
            m_Frame = Time.frameCount + 1;
        }

        internal static void BeginPass()
        {
            m_Drawing.Clear();
        }

        internal static void EndPass()
        {
            m_Drawn.Clear();
            m_Drawn.AddRange(m_Drawing);
        }

        internal static bool Draw(string text)
        {
            string label = (text ?? string.Empty).Replace('\n', ' ');
            m_Drawing.Add(label);

            if (m_Pressed == label && Time.frameCount == m_Frame)
            {
                m_Pressed = null;
                return true;
            }

            return false;
        }

        internal static void Reset()
        {
            m_Drawn.Clear();
            m_Drawing.Clear();
            m_Pressed = null;
            m_Frame = -1;
        }
    }
}
