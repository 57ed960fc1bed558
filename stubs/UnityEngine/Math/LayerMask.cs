// Stand-in for Unity's LayerMask (the engine is not rebuilt): built-in layers, project layers named on first use.

namespace UnityEngine
{
    public struct LayerMask
    {
        // Unity's built-in layers; the project's own layers (TagManager) are not written here, so an
        // unknown name gets the next free user layer (8..31) the first time it is asked for.
        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
            null, null, null, null, null, null, null, null };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (s_Names)
            {
                for (int i = 0; i < s_Names.Length; i++) if (s_Names[i] == layerName) return i;
                for (int i = 8; i < s_Names.Length; i++)
                {
                    if (s_Names[i] == null) { s_Names[i] = layerName; return i; }
                }
            }
            return -1;
        }

        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= s_Names.Length) return "";
            lock (s_Names) return s_Names[layer] ?? "";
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
