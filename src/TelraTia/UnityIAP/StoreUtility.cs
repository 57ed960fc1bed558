using TelraTia.UnityIAP.Products;

namespace TelraTia.UnityIAP
{
    /// <summary>
    /// Questions about the player's purchases as a whole.
    /// </summary>
    public static class StoreUtility
    {
        /// <summary>
        /// True once the player owns a non-consumable or has bought anything this session.
        /// </summary>
        public static bool IsAnyProductPurchased()
        {
            foreach (StoreProduct product in Store.Instance.Products)
            {
                if (product.IsPurchased || product.PurchaseCount > 0)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
