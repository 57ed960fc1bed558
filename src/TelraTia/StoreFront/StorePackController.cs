using TelraTia.UnityIAP;
using TelraTia.UnityIAP.Products;
using UnityEngine;

namespace TelraTia.StoreFront
{
    /// <summary>
    /// One pack on sale: shows its price on the buy button below it, buys it, and tells its observers
    /// when the purchase completes.
    /// </summary>
    public class StorePackController : Subject
    {
        public enum eSubjectNotifications
        {
            PURCHASE_COMPLETED
        }

        [SerializeField]
        private string m_PackName = string.Empty;

        [SerializeField]
        private StoreBuyButton m_BuyButton;

        public string PackName
        {
            get { return m_PackName; }
            set { m_PackName = value; }
        }

        protected override void Start()
        {
            base.Start();

            if (m_BuyButton == null)
            {
                m_BuyButton = GetComponentInChildren<StoreBuyButton>();
            }

            Store.Instance.PurchaseSucceeded += OnPurchaseSucceeded;
            UpdatePackVisual();
        }

        protected override void OnDestroy()
        {
            if (!Store.IsInstanceNull)
            {
                Store.Instance.PurchaseSucceeded -= OnPurchaseSucceeded;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Shows the pack's current price (and its sale) on the buy button.
        /// </summary>
        public void UpdatePackVisual()
        {
            StoreProduct product = Store.Instance.GetProduct(m_PackName);

            if (m_BuyButton != null && product != null)
            {
                m_BuyButton.ShowProduct(product);
            }
        }

        /// <summary>
        /// Asks the store to sell this pack.
        /// </summary>
        public void Purchase()
        {
            Store.Instance.Purchase(m_PackName);
        }

        private void OnPurchaseSucceeded(StoreProduct product)
        {
            if (product.StoreSpecificID == m_PackName)
            {
                UpdatePackVisual();
                NotifyObservers(eSubjectNotifications.PURCHASE_COMPLETED);
            }
        }
    }
}
