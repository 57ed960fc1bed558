/*
 * Empty currency type, used as the type argument for ember funds.
 */
using TelraTia.VirtualCurrencies;

public class Embers : ICurrency
{
	public Embers() { }
}
