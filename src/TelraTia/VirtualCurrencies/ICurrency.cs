namespace TelraTia.VirtualCurrencies
{
    /// <summary>
    /// Marks a type as a virtual currency: Funds&lt;T&gt; and the product exchange use the type as its key.
    /// </summary>
    public interface ICurrency
    {
    }
}
