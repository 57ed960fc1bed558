/// <summary>
/// Plain value type grouping four unsigned 32-bit integers named A, B, C, D.
/// </summary>
internal struct SwrveABCDStruct
{
	public uint A;
	public uint B;
	public uint C;
	public uint D;
}
