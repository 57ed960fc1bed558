/// <summary>
/// Base of the controllers that present scroll data; observers hear its eNotifyState changes.
/// </summary>
public class BaseItemController : SubjectObserver
{
    public enum eNotifyState
    {
        SCROLL_STARTED,     // A scroll towards an item began
        ITEM_SNAPPED,       // An item settled in the centre
        SCROLL_FINISHED     // The scroll ended
    }
}
