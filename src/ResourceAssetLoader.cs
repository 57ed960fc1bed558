using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads prefabs from Resources by key and places instances of them under a parent.
/// </summary>
public static class ResourceAssetLoader
{
    /// <summary>
    /// A key and the Resources path of its prefab.
    /// </summary>
    [Serializable]
    public struct sAssetKeyValuePair
    {
        public string key;
        public string value;
    }

    /// <summary>
    /// The list of keyed prefabs of one object (biomes, props, weathers...) and their loading.
    /// </summary>
    public class Loader : MonoBehaviour
    {
        public List<sAssetKeyValuePair> m_AssetPathList = new List<sAssetKeyValuePair>();

        /// <summary>
        /// An instance of the key's prefab under the parent; null, with an error, for an unknown
        /// key or a missing prefab. The instance's local position, rotation and scale are reset
        /// where asked, else kept as in the prefab.
        /// </summary>
        public GameObject LoadAndAssignAssetAsChildren(string key, Transform parent, bool resetLocalPosition = true, bool resetLocalRotation = true, bool resetLocalScale = true)
        {
            string path = GetPath(key);

            if (path == null)
            {
                return null;
            }

            return Assign(Resources.Load<GameObject>(path), key, path, parent, resetLocalPosition, resetLocalRotation, resetLocalScale);
        }

        /// <summary>
        /// Loads the key's prefab over the next frames, places an instance under the parent and
        /// hands it to onDone with the key; nothing is called for an unknown key or a missing
        /// prefab.
        /// </summary>
        public IEnumerator LoadAndAssignAssetAsChildrenAsync(string key, Transform parent, Action<string, GameObject> onDone)
        {
            string path = GetPath(key);

            if (path == null)
            {
                yield break;
            }

            ResourceRequest request = Resources.LoadAsync<GameObject>(path);

            yield return request;

            GameObject instance = Assign(request.asset as GameObject, key, path, parent, true, true, true);

            if (instance != null && onDone != null)
            {
                onDone(key, instance);
            }
        }

        private string GetPath(string key)
        {
            for (int i = 0; i < m_AssetPathList.Count; i++)
            {
                if (m_AssetPathList[i].key == key)
                {
                    return m_AssetPathList[i].value;
                }
            }

            Debug.LogError("ResourceAssetLoader: no asset with key '" + key + "' on " + name);
            return null;
        }

        private static GameObject Assign(GameObject prefab, string key, string path, Transform parent, bool resetLocalPosition, bool resetLocalRotation, bool resetLocalScale)
        {
            if (prefab == null)
            {
                Debug.LogError("ResourceAssetLoader: could not load '" + key + "' from " + path);
                return null;
            }

            GameObject instance = Instantiate(prefab, parent, false);

            if (resetLocalPosition)
            {
                instance.transform.localPosition = Vector3.zero;
            }

            if (resetLocalRotation)
            {
                instance.transform.localRotation = Quaternion.identity;
            }

            if (resetLocalScale)
            {
                instance.transform.localScale = Vector3.one;
            }

            return instance;
        }
    }
}
