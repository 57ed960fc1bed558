namespace TelraTia.StoreFront
{
    /// <summary>
    /// How currency was bought, as reported with a currency purchase.
    /// </summary>
    public enum PurchaseType
    {
        Standard
    }
}
