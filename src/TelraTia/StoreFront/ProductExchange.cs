/*
 * Answers how much of each virtual currency a store product is worth. On the first GetValue call
 * the text asset is parsed into a table from product id to (currency name → amount), and that
 * table is cached. GetValue looks the currency up by the simple name of T and wraps the amount in
 * a ProductValue<T>, so the currency travels in the type.
 */
using System.Collections.Generic;
using System.Globalization;
using TelraTia.VirtualCurrencies;
using UnityEngine;

namespace TelraTia.StoreFront
{
    /// <summary>
    /// An amount of currency T that a product is worth.
    /// </summary>
    public class ProductValue<T> where T : ICurrency
    {
        private readonly float m_Amount;

        /// <summary>
        /// Internal, so only this assembly builds values, through GetValue.
        /// </summary>
        internal ProductValue(float amount)
        {
            m_Amount = amount;
        }

        public float GetAmount()
        {
            return m_Amount;
        }
    }

    /// <summary>
    /// What each product gives, read from Resources/Store/ProductExchange: "ID=Currency:Amount[,Currency:Amount]",
    /// the currency named after its type (Embers).
    /// </summary>
    public static class ProductExchange
    {
        private const string EXCHANGE_PATH = "Store/ProductExchange";

        private static Dictionary<string, Dictionary<string, float>> m_Values;

        /// <summary>
        /// The amount of currency T the product gives; 0 for a product that gives none.
        /// </summary>
        public static ProductValue<T> GetValue<T>(string productId) where T : ICurrency
        {
            Dictionary<string, float> values;
            float amount = 0f;

            // A null id, an unknown product or an absent currency all leave amount at 0, since
            // TryGetValue writes 0 on a miss.
            if (productId != null && Values.TryGetValue(productId, out values))
            {
                values.TryGetValue(typeof(T).Name, out amount);
            }

            return new ProductValue<T>(amount);
        }

        private static Dictionary<string, Dictionary<string, float>> Values
        {
            get
            {
                // A missing asset still caches an empty table, so the load is never retried and
                // every value is 0.
                if (m_Values == null)
                {
                    m_Values = Load();
                }

                return m_Values;
            }
        }

        private static Dictionary<string, Dictionary<string, float>> Load()
        {
            Dictionary<string, Dictionary<string, float>> result = new Dictionary<string, Dictionary<string, float>>();
            TextAsset exchange = Resources.Load<TextAsset>(EXCHANGE_PATH);

            if (exchange == null)
            {
                Debug.LogError("ProductExchange: no values at Resources/" + EXCHANGE_PATH);
                return result;
            }

            foreach (string rawLine in exchange.text.Split('\n'))
            {
                string line = rawLine.Trim();
                int separator = line.IndexOf('=');

                if (line.StartsWith("#") || separator <= 0)
                {
                    continue;
                }

                Dictionary<string, float> values = new Dictionary<string, float>();

                // Each entry needs exactly one ':' and an invariant float with a '.' decimal
                // point; any other entry is dropped silently. E.g. "Gems = Embers:100, Bad" keeps
                // only Embers 100.
                foreach (string entry in line.Substring(separator + 1).Split(','))
                {
                    string[] pair = entry.Split(':');
                    float amount;

                    if (pair.Length == 2 && float.TryParse(pair[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out amount))
                    {
                        // A currency repeated within one line keeps its last amount.
                        values[pair[0].Trim()] = amount;
                    }
                }

                // A product id repeated on a later line replaces the earlier line's values.
                result[line.Substring(0, separator).Trim()] = values;
            }

            return result;
        }
    }
}
