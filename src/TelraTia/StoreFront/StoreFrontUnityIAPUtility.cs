using System;
using TelraTia.UnityIAP;
using TelraTia.UnityIAP.Products;

namespace TelraTia.StoreFront
{
    /// <summary>
    /// The store front's link to the in-app store: completed purchases by product id, and prices.
    /// </summary>
    public class StoreFrontUnityIAPUtility
    {
        private static StoreFrontUnityIAPUtility m_Instance;

        private Action<string> m_PurchaseSucceeded;

        public static StoreFrontUnityIAPUtility Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new StoreFrontUnityIAPUtility();
                }

                return m_Instance;
            }
        }

        /// <summary>
        /// Raised with the product id of each completed purchase.
        /// </summary>
        public event Action<string> PurchaseSucceeded
        {
            add { m_PurchaseSucceeded += value; }
            remove { m_PurchaseSucceeded -= value; }
        }

        private StoreFrontUnityIAPUtility()
        {
            Store.Instance.PurchaseSucceeded += OnPurchaseSucceeded;
        }

        /// <summary>
        /// The product's price; 0 for a product the store does not sell.
        /// </summary>
        public decimal GetPrice(string productId)
        {
            StoreProduct product = Store.Instance.GetProduct(productId);
            return product != null ? product.Price : 0m;
        }

        private void OnPurchaseSucceeded(StoreProduct product)
        {
            if (m_PurchaseSucceeded != null)
            {
                m_PurchaseSucceeded(product.StoreSpecificID);
            }
        }
    }
}
