// Stand-in for Unity's LayerMask (the engine is not rebuilt): built-in layers, project layers named on first use.

namespace UnityEngine
{
    public struct LayerMask
    {
        // Unity's built-in layers; the project's own layers (TagManager) are not written here, so an
        // unknown name gets the next free user layer (8..31) the first time it is asked for.
        static readonly string[] m_Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
            null, null, null, null, null, null, null, null };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (m_Names)
            {
                for (int i = 0; i < m_Names.Length; i++) if (m_Names[i] == layerName) return i;
                for (int i = 8; i < m_Names.Length; i++)
                {
                    if (m_Names[i] == null) { m_Names[i] = layerName; return i; }
                }
            }
            return -1;
        }

        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= m_Names.Length) return "";
            lock (m_Names) return m_Names[layer] ?? "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
