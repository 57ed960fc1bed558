using System.Collections.Generic;
using UnityEngine;

namespace JalriZa.Extensions
{
    /// <summary>
    /// Finds transforms below a root whose names contain a given text.
    /// </summary>
    public static class TransformExtensions
    {
        /// <summary>
        /// Sets result to the first transform below root (depth first; only its children unless
        /// recursive) whose name contains name. When none does, result is left as it was.
        /// </summary>
        public static void FindTransformContainingName(this string name, Transform root, ref Transform result, bool recursive, bool includeInactive)
        {
            List<Transform> found = new List<Transform>();
            Collect(name, root, found, recursive, includeInactive, true);

            if (found.Count > 0)
            {
                result = found[0];
            }
        }

        /// <summary>
        /// Adds to results every transform below root (only its children unless recursive) whose
        /// name contains name.
        /// </summary>
        public static void FindAllTransformsContainingName(this string name, Transform root, ref List<Transform> results, bool recursive, bool includeInactive)
        {
            if (results == null)
            {
                results = new List<Transform>();
            }

            Collect(name, root, results, recursive, includeInactive, false);
        }

        private static bool Collect(string name, Transform root, List<Transform> found, bool recursive, bool includeInactive, bool firstOnly)
        {
            if (root == null || string.IsNullOrEmpty(name))
            {
                return false;
            }

            foreach (Transform child in root)
            {
                if (!includeInactive && !child.gameObject.activeInHierarchy)
                {
                    continue;
                }

                if (child.name.Contains(name))
                {
                    found.Add(child);

                    if (firstOnly)
                    {
                        return true;
                    }
                }

                if (recursive && Collect(name, child, found, true, includeInactive, firstOnly))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
