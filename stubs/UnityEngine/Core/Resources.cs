// Stand-in for Unity's Resources (the engine is not rebuilt): text files from Player.ResourcesPath, placeholder prefabs and assets otherwise.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Resources
    {
        // Loaded assets per "kind|path", so repeated loads give the same object as in Unity.
        private static readonly Dictionary<string, Object> m_Cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string normalized = (path ?? "").Replace('\\', '/').Trim('/');
            Type type = systemTypeInstance ?? typeof(Object);

            // A path ending in '/' names a folder, which is no asset.
            if (path != null && (path.EndsWith("/") || path.EndsWith("\\")))
            {
                return null;
            }

            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                string file = FindFile(normalized);

                if (file != null)
                {
                    return Cached("text|" + normalized, () => new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) });
                }

                if (type == typeof(TextAsset))
                {
                    return null;
                }

                // An untyped load of something that is not a file: most Resources content is prefabs.
                type = typeof(GameObject);
            }

            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = (GameObject)Cached("prefab|" + normalized, () =>
                {
                    string prefabFile = FindFile(normalized, true);
                    // A prefab with no file becomes a generated placeholder named after the last
                    // path segment, where Unity's Load returns null for a path it cannot find.
                    return prefabFile != null ? Prefabs.Read(prefabFile, LastSegment(normalized)) : Placeholders.CreatePrefab(LastSegment(normalized));
                });

                if (type == typeof(GameObject))
                {
                    return prefab;
                }

                // A component the prefab lacks is added to it here, whereas Unity's Load gives
                // null when the prefab has no component of that type.
                return prefab.GetComponent(type) ?? Placeholders.AddToPrefab(prefab, type);
            }

            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type))
            {
                return null;
            }

            // Any other asset that is not found is created blank here rather than giving null as
            // Unity does.
            return Cached(type.FullName + "|" + normalized, () => Placeholders.CreateAsset(type, LastSegment(normalized)));
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest request = new ResourceRequest();
            // The asset is loaded at once, so the request is already complete, while Unity loads
            // it in the background.
            request.m_Asset = Load(path, type);
            return request;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            if (assetToUnload is GameObject || assetToUnload is Component)
            {
                Debug.LogError("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components or AssetBundles");
                return;
            }

            foreach (KeyValuePair<string, Object> entry in new List<KeyValuePair<string, Object>>(m_Cache))
            {
                if (ReferenceEquals(entry.Value, assetToUnload))
                {
                    m_Cache.Remove(entry.Key);
                }
            }
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded in this stub, unlike Unity, which frees assets that are no
            // longer referenced.
            return new AsyncOperation();
        }

        internal static void Clear()
        {
            m_Cache.Clear();
        }

        private static Object Cached(string key, Func<Object> create)
        {
            Object asset;

            if (!m_Cache.TryGetValue(key, out asset) || asset == null)
            {
                asset = create();
                m_Cache[key] = asset;
            }

            return asset;
        }

        private static string LastSegment(string path)
        {
            int slash = path.LastIndexOf('/');
            return slash < 0 ? path : path.Substring(slash + 1);
        }

        // <ResourcesPath>/<path>.<any extension>, ignoring Unity .meta files, or <path>.prefab for a prefab; case-insensitive like Unity.
        private static string FindFile(string path, bool prefab = false)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            string[] parts = path.Split('/');
            string directory = Player.ResourcesPath;

            for (int i = 0; i < parts.Length - 1 && directory != null; i++)
            {
                directory = Match(Directory.Exists(directory) ? Directory.GetDirectories(directory) : new string[0], parts[i], Path.GetFileName);
            }

            if (directory == null || !Directory.Exists(directory))
            {
                return null;
            }

            List<string> files = new List<string>();

            foreach (string file in Directory.GetFiles(directory))
            {
                if (!file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase) && file.EndsWith(Prefabs.Extension, StringComparison.OrdinalIgnoreCase) == prefab)
                {
                    files.Add(file);
                }
            }

            return Match(files.ToArray(), parts[parts.Length - 1], Path.GetFileNameWithoutExtension);
        }

        private static string Match(string[] candidates, string name, Func<string, string> key)
        {
            Array.Sort(candidates, StringComparer.Ordinal);
            string loose = null;

            foreach (string candidate in candidates)
            {
                if (key(candidate) == name)
                {
                    return candidate;
                }

                if (loose == null && string.Equals(key(candidate), name, StringComparison.OrdinalIgnoreCase))
                {
                    loose = candidate;
                }
            }

            return loose;
        }
    }
}
