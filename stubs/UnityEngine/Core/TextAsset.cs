// Stand-in for Unity's TextAsset (the engine is not rebuilt): the text of a file under Resources.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private string m_Text = "";

        public TextAsset()
        {
        }

        internal TextAsset(byte[] bytes)
        {
            m_Text = new UTF8Encoding(false).GetString(bytes);

            if (m_Text.Length > 0 && m_Text[0] == '\uFEFF')
            {
                m_Text = m_Text.Substring(1);
            }
        }

        public string text
        {
            get { return m_Text; }
        }

        public override string ToString()
        {
            return m_Text;
        }
    }
}
