/// <summary>
/// A tray item owned at most once, like a piece of armour or a decoration, unlike food that is
/// bought by quantity.
/// </summary>
public class UniqueTrayDataItem : StableBaseTrayItem
{
}
