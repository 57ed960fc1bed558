// Stand-in for the platform app store behind Unity IAP: no payment can be made here, so every purchase answers unpaid; only a test's own MarkBought call records a product as bought.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public static class AppStore
    {
        private static readonly HashSet<string> m_Owned = new HashSet<string>();

        /// <summary>
        /// Raised when a product is recorded as bought (only MarkBought does that).
        /// </summary>
        public static event Action<string> ProductBought;

        /// <summary>
        /// The storefront's country.
        /// </summary>
        public static string CountryCode
        {
            get { return "US"; }
        }

        /// <summary>
        /// Asks the store to charge the player for a product: the answer is always unpaid (false).
        /// </summary>
        public static bool Purchase(string productId)
        {
            return false;
        }

        public static bool IsOwned(string productId)
        {
            return productId != null && m_Owned.Contains(productId);
        }

        /// <summary>
        /// Forgets a bought consumable once the game has delivered it.
        /// </summary>
        public static void Consume(string productId)
        {
            m_Owned.Remove(productId);
        }

        /// <summary>
        /// For tests: records the product as bought, as an approved payment would, and reports it.
        /// </summary>
        public static void MarkBought(string productId)
        {
            m_Owned.Add(productId);

            if (ProductBought != null)
            {
                ProductBought(productId);
            }
        }

        /// <summary>
        /// For tests: forgets every bought product and every listener, as a new process has it.
        /// </summary>
        public static void Reset()
        {
            m_Owned.Clear();
            ProductBought = null;
        }
    }
}
