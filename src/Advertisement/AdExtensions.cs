using System;

using UnityEngine;

namespace Advertisement {
    public static class AdExtensions {
        /// <summary>
        /// Converts a Double into a Truncated Double (integral part, digits after the decimal point dropped)
        /// </summary>
        /// <param name="value">Double Value</param>
        /// <returns></returns>
        public static double TruncateDouble(this double value) {
            // Rounds toward zero, so 2.7 gives 2 and -2.7 gives -2; NaN and infinities pass
            // through unchanged.
            return Math.Truncate(value);
        }
    }
}
