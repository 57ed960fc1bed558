using System;
using System.Collections.Generic;

namespace TelraTia.Extensions
{
    /// <summary>
    /// Helpers on lists and sequences.
    /// </summary>
    public static class CollectionExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items)
            {
                action(item);
            }
        }

        /// <summary>
        /// Puts the list in a random order, in place (Fisher-Yates, with Unity's random numbers).
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; --i)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T swapped = list[i];
                list[i] = list[j];
                list[j] = swapped;
            }
        }
    }
}
