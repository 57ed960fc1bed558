using System.Globalization;
using UnityEngine.Purchasing;

namespace TelraTia.UnityIAP.Products
{
    public enum eProductType
    {
        Consumable,
        NonConsumable
    }

    /// <summary>
    /// The storefront a product's price belongs to.
    /// </summary>
    public class ProductLocale
    {
        public string CountryCode
        {
            get { return AppStore.CountryCode; }
        }
    }

    /// <summary>
    /// One product of the store catalogue: its type, its price (a plain value) and what the app store
    /// knows of its purchases.
    /// </summary>
    public class StoreProduct
    {
        private readonly decimal m_OriginalPrice;
        private readonly ProductLocale m_Locale = new ProductLocale();

        internal StoreProduct(string storeSpecificId, eProductType type, decimal price, decimal originalPrice)
        {
            StoreSpecificID = storeSpecificId;
            Type = type;
            Price = price;
            m_OriginalPrice = originalPrice > price ? originalPrice : price;
        }

        public string StoreSpecificID { get; private set; }

        public eProductType Type { get; private set; }

        public decimal Price { get; private set; }

        public string PriceString
        {
            get { return Price.ToString("0.00", CultureInfo.InvariantCulture); }
        }

        public string OriginalPriceString
        {
            get { return m_OriginalPrice.ToString("0.00", CultureInfo.InvariantCulture); }
        }

        public bool IsOnSale
        {
            get { return m_OriginalPrice > Price; }
        }

        /// <summary>
        /// The sale's reduction in whole percent, e.g. 25 for 2.99 instead of 3.99; 0 when not on sale.
        /// </summary>
        public int DiscountPercentage
        {
            get { return IsOnSale ? (int)decimal.Round((1m - Price / m_OriginalPrice) * 100m) : 0; }
        }

        public bool ShouldDisplayDiscounts
        {
            get { return IsOnSale && DiscountPercentage > 0; }
        }

        public ProductLocale Locale
        {
            get { return m_Locale; }
        }

        /// <summary>
        /// A non-consumable is purchased once the app store holds it; a consumable never stays purchased.
        /// </summary>
        public bool IsPurchased
        {
            get { return Type == eProductType.NonConsumable && AppStore.IsOwned(StoreSpecificID); }
        }

        public bool IsPurchasable
        {
            get { return !IsPurchased; }
        }

        /// <summary>
        /// Purchases completed in this session.
        /// </summary>
        public int PurchaseCount { get; private set; }

        internal void RecordPurchase()
        {
            PurchaseCount++;
        }
    }
}
