using UnityEngine;

namespace TelraTia.Extensions
{
    /// <summary>
    /// Helpers on game objects and transforms.
    /// </summary>
    public static class UnityExtensions
    {
        /// <summary>
        /// Puts the object and everything below it on the layer.
        /// </summary>
        public static void ChangeLayersRecursively(this GameObject gameObject, int layer)
        {
            gameObject.layer = layer;

            foreach (Transform child in gameObject.transform)
            {
                child.gameObject.ChangeLayersRecursively(layer);
            }
        }

        public static void ChangeLayersRecursively(this GameObject gameObject, string layerName)
        {
            int layer = LayerMask.NameToLayer(layerName);

            if (layer < 0)
            {
                Debug.LogError("There is no layer named " + layerName + ".");
                return;
            }

            gameObject.ChangeLayersRecursively(layer);
        }

        /// <summary>
        /// Sets the local scale that gives the transform this world scale under its parent.
        /// </summary>
        public static void SetLossyScale(this Transform transform, Vector3 scale)
        {
            Vector3 parentScale = transform.parent != null ? transform.parent.lossyScale : Vector3.one;
            transform.localScale = new Vector3(Divide(scale.x, parentScale.x), Divide(scale.y, parentScale.y), Divide(scale.z, parentScale.z));
        }

        private static float Divide(float value, float divisor)
        {
            return Mathf.Approximately(divisor, 0f) ? value : value / divisor;
        }
    }
}
