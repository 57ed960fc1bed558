/*
 * Keeps one player balance of currency T as a float, persisted through SaveManager under the save
 * key joined with the type's simple name, e.g. "Wallet.Embers". Every change goes through
 * ChangeAmount, which clamps to [MinAmount, MaxAmount], saves and then raises AmountChanged.
 * GetAmount also clamps on read, so bounds set later apply at once.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace TelraTia.VirtualCurrencies
{
    /// <summary>
    /// The balance of currency T, clamped to [MinAmount, MaxAmount] and saved under "{saveKey}.{T}".
    /// </summary>
    public class Funds<T> : IFunds where T : ICurrency
    {
        private readonly string m_SaveKey;
        private float m_Amount;
        private Action<IFunds> m_AmountChanged;

        public int MinAmount { get; set; }

        public int MaxAmount { get; set; } = int.MaxValue;

        public event Action<IFunds> AmountChanged
        {
            add { m_AmountChanged += value; }
            remove { m_AmountChanged -= value; }
        }

        public Funds(string saveKey)
        {
            m_SaveKey = string.Format("{0}.{1}", saveKey, typeof(T).Name);
            m_Amount = SaveManager.Instance.Load(m_SaveKey, 0f);
        }

        public float GetAmount()
        {
            // Clamps without saving, so a loaded value outside bounds set after loading is
            // reported clamped but stored unchanged until the next change.
            return Mathf.Clamp(m_Amount, MinAmount, MaxAmount);
        }

        public void SetAmount(float amount)
        {
            ChangeAmount(amount);
        }

        public void GiveCurrency(string source, float amount)
        {
            // Zero and negative gifts are ignored, with no save and no event.
            if (amount <= 0f)
            {
                return;
            }

            ChangeAmount(GetAmount() + amount);
            Debug.Log(string.Format(CultureInfo.InvariantCulture, "{0}: {1} given by {2}, balance {3}", typeof(T).Name, amount, source, GetAmount()));
        }

        public void SpendCurrency(string itemId, float amount, int quantity, int discount)
        {
            // Compares with the clamped balance. E.g. with a balance of 30, spending 40 logs a
            // warning and changes nothing.
            if (amount > GetAmount())
            {
                Debug.LogWarning(string.Format(CultureInfo.InvariantCulture, "{0}: cannot spend {1} on {2}, balance is {3}", typeof(T).Name, amount, itemId, GetAmount()));
                return;
            }

            ChangeAmount(GetAmount() - amount);
            Debug.Log(string.Format(CultureInfo.InvariantCulture, "{0}: {1} spent on {2} x{3} (discount {4}), balance {5}", typeof(T).Name, amount, itemId, quantity, discount, GetAmount()));
        }

        public void BuyCurrency(string productId, int amount, decimal price, int purchaseType, int bonusAmount)
        {
            // The bonus is added on top, and price and purchaseType are only logged.
            ChangeAmount(GetAmount() + amount + bonusAmount);
            Debug.Log(string.Format(CultureInfo.InvariantCulture, "{0}: {1} (+{2} bonus) bought with {3} for {4}, balance {5}", typeof(T).Name, amount, bonusAmount, productId, price, GetAmount()));
        }

        private void ChangeAmount(float amount)
        {
            // E.g. with MaxAmount 100 and a balance of 90, GiveCurrency 25 makes 115, which is
            // clamped to 100. The event fires even when the clamped value equals the old one.
            m_Amount = Mathf.Clamp(amount, MinAmount, MaxAmount);
            SaveManager.Instance.Save(m_SaveKey, m_Amount);

            if (m_AmountChanged != null)
            {
                m_AmountChanged(this);
            }
        }
    }
}
