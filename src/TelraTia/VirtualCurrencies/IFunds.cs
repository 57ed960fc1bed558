using System;

namespace TelraTia.VirtualCurrencies
{
    /// <summary>
    /// A player's balance of one virtual currency, kept in the save file.
    /// </summary>
    public interface IFunds
    {
        /// <summary>
        /// Raised after every change of the balance, with the funds themselves.
        /// </summary>
        event Action<IFunds> AmountChanged;

        float GetAmount();

        void SetAmount(float amount);

        /// <summary>
        /// Adds currency given for free (rewards, bonuses); source names where it came from.
        /// </summary>
        void GiveCurrency(string source, float amount);

        /// <summary>
        /// Takes the price of quantity items; refused when the balance is short.
        /// </summary>
        void SpendCurrency(string itemId, float amount, int quantity, int discount);

        /// <summary>
        /// Adds currency bought with real money: amount plus bonusAmount, for price.
        /// </summary>
        void BuyCurrency(string productId, int amount, decimal price, int purchaseType, int bonusAmount);
    }
}
