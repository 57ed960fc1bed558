using TelraTia.AgeGates;
using TelraTia.UnityIAP.Products;
using TMPro;
using UnityEngine;

namespace TelraTia.StoreFront
{
    /// <summary>
    /// The buy button of the pack above it: shows the price and, behind the parental age gate when that
    /// is enabled, buys the pack.
    /// </summary>
    public class StoreBuyButton : MonoBehaviour
    {
        [SerializeField]
        protected UIButton m_Button;

        [SerializeField]
        protected TextMeshPro m_PriceText;

        [SerializeField]
        protected TextMeshPro m_OriginalPriceText;

        private StorePackController m_PackController;

        /// <summary>
        /// Whether the age gate stands between the press and the purchase; on by default.
        /// </summary>
        protected bool IsAgeGateEnabled { get; set; }

        protected virtual void Awake()
        {
            IsAgeGateEnabled = true;
            m_PackController = GetComponentInParent<StorePackController>();

            if (m_Button == null)
            {
                m_Button = GetComponent<UIButton>();
            }

            if (m_Button != null)
            {
                m_Button.ButtonFiredResponse += ShowPrompt;
            }
        }

        protected virtual void OnDestroy()
        {
            if (m_Button != null)
            {
                m_Button.ButtonFiredResponse -= ShowPrompt;
            }
        }

        /// <summary>
        /// Shows the product's price, with the price before the sale and the discount when it is on sale.
        /// </summary>
        public void ShowProduct(StoreProduct product)
        {
            UpdateBuyText(product.PriceString, product.OriginalPriceString, product.ShouldDisplayDiscounts ? product.DiscountPercentage : 0);
        }

        protected virtual void UpdateBuyText(string text, string originalPrice, int discount)
        {
            if (m_PriceText != null)
            {
                m_PriceText.text = text;
            }

            if (m_OriginalPriceText != null)
            {
                m_OriginalPriceText.text = originalPrice;
                m_OriginalPriceText.gameObject.SetActive(discount > 0);
            }
        }

        private void ShowPrompt()
        {
            if (IsAgeGateEnabled)
            {
                AgeGateBuilder ageGate = new AgeGateBuilder();
                ageGate.Succeeded += Purchase;
                ageGate.ShowAgeGate();
            }
            else
            {
                Purchase();
            }
        }

        private void Purchase()
        {
            if (m_PackController != null)
            {
                m_PackController.Purchase();
            }
        }
    }
}
