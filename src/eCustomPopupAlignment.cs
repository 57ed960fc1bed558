/// <summary>
/// Three bottom-edge alignments, numbered 0, 1 and 2 by declaration order.
/// </summary>
public enum eCustomPopupAlignment
{
	BOTTOM_LEFT, BOTTOM_CENTER, BOTTOM_RIGHT
}
