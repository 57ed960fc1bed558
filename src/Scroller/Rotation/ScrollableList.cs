/*
 * Gives a looped list of ScrollableObject a name, so indices wrap around.
 */
namespace Scroller.Rotation
{
	[System.Serializable]
	public class ScrollableList : LoopedList<ScrollableObject>
	{
	}
}
