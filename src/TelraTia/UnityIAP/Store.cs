using System;
using System.Collections.Generic;
using System.Globalization;
using TelraTia.UnityIAP.Products;
using TelraTia.UnityIAP.UI.Dialogs;
using UnityEngine;
using UnityEngine.Purchasing;

namespace TelraTia.UnityIAP
{
    /// <summary>
    /// The in-app store: the product catalogue (Resources/Store/Catalogue, "ID=Type:Price[:OriginalPrice]")
    /// and the purchases made through the app store. Observers are notified with the product after
    /// each completed purchase; a purchase the app store has not been paid for shows the pending dialog,
    /// and one without an internet connection the internet unreachable dialog.
    /// </summary>
    public class Store : ISubject
    {
        #region Constants
        private const string CATALOGUE_PATH = "Store/Catalogue";
        #endregion

        #region Variables
        private static Store m_Instance;

        private readonly Dictionary<string, StoreProduct> m_Products = new Dictionary<string, StoreProduct>();
        private readonly BaseSubject m_Subject;
        private Action<StoreProduct> m_PurchaseSucceeded;
        private Action m_PurchaseRestoreSucceeded;
        #endregion

        #region Properties
        public static Store Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new Store();
                }

                return m_Instance;
            }
        }

        public static bool IsInstanceNull
        {
            get { return m_Instance == null; }
        }

        public event Action<StoreProduct> PurchaseSucceeded
        {
            add { m_PurchaseSucceeded += value; }
            remove { m_PurchaseSucceeded -= value; }
        }

        public event Action PurchaseRestoreSucceeded
        {
            add { m_PurchaseRestoreSucceeded += value; }
            remove { m_PurchaseRestoreSucceeded -= value; }
        }

        public IEnumerable<StoreProduct> Products
        {
            get { return m_Products.Values; }
        }
        #endregion

        #region Constructors
        private Store()
        {
            m_Subject = new BaseSubject(this);
            LoadCatalogue();
            AppStore.ProductBought += OnProductBought;
        }
        #endregion

        #region Methods
        /// <summary>
        /// The catalogue product with this id, or null.
        /// </summary>
        public StoreProduct GetProduct(string productId)
        {
            StoreProduct product = null;

            if (productId != null)
            {
                m_Products.TryGetValue(productId, out product);
            }

            return product;
        }

        /// <summary>
        /// Asks the app store to sell the product; the purchase completes when the app store reports it
        /// bought.
        /// </summary>
        public void Purchase(string productId)
        {
            StoreProduct product = GetProduct(productId);

            if (product == null)
            {
                Debug.LogWarning("Store: no product " + productId);
            }
            else if (!product.IsPurchasable)
            {
                Debug.LogWarning("Store: " + productId + " is already purchased");
            }
            else if (!LandanoInternetReachability.Instance.IsInternetReachable)
            {
                // The connection check failed: the app store is not asked.
                new InternetUnreachableDialog().Show();
            }
            else if (AppStore.Purchase(productId))
            {
                OnProductBought(productId);
            }
            else
            {
                // Not paid yet: the purchase completes if the app store later reports it bought.
                Debug.Log("Store: the purchase of " + productId + " was not paid");
                new PurchasePendingDialog().Show();
            }
        }

        public void RegisterObserver(IObserver aObserver)
        {
            m_Subject.RegisterObserver(aObserver);
        }

        public void UnregisterObserver(IObserver aObserver)
        {
            m_Subject.UnregisterObserver(aObserver);
        }

        public void NotifyObservers(object args = null)
        {
            m_Subject.NotifyObservers(args);
        }

        private void OnProductBought(string productId)
        {
            StoreProduct product = GetProduct(productId);

            if (product == null)
            {
                return;
            }

            product.RecordPurchase();

            // A consumable is used up as soon as it is delivered.
            if (product.Type == eProductType.Consumable)
            {
                AppStore.Consume(productId);
            }

            if (m_PurchaseSucceeded != null)
            {
                m_PurchaseSucceeded(product);
            }

            NotifyObservers(product);
        }

        private void LoadCatalogue()
        {
            TextAsset catalogue = Resources.Load<TextAsset>(CATALOGUE_PATH);

            if (catalogue == null)
            {
                Debug.LogError("Store: no catalogue at Resources/" + CATALOGUE_PATH);
                return;
            }

            foreach (string rawLine in catalogue.text.Split('\n'))
            {
                string line = rawLine.Trim();
                int separator = line.IndexOf('=');

                if (line.StartsWith("#") || separator <= 0)
                {
                    continue;
                }

                string id = line.Substring(0, separator).Trim();
                string[] fields = line.Substring(separator + 1).Split(':');
                eProductType type;
                decimal price;
                decimal originalPrice = 0m;

                if (fields.Length < 2
                    || !Enum.TryParse(fields[0].Trim(), out type)
                    || !decimal.TryParse(fields[1].Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out price)
                    || (fields.Length > 2 && !decimal.TryParse(fields[2].Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out originalPrice)))
                {
                    Debug.LogWarning("Store: bad catalogue line \"" + line + "\"");
                    continue;
                }

                m_Products[id] = new StoreProduct(id, type, price, originalPrice);
            }
        }
        #endregion
    }
}
