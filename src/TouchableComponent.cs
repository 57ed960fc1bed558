/// <summary>
/// Connects a touchable to TouchManager through its own TouchHandler.
/// </summary>
public class TouchableComponent
{
    private readonly TouchHandler m_TouchHandler;

    public TouchableComponent(ITouchable touchable, bool swallowsTouches)
    {
        m_TouchHandler = new TouchHandler(touchable, swallowsTouches);
    }

    public TouchHandler getTouchHandler()
    {
        return m_TouchHandler;
    }

    public void RegisterTouchComponent(TouchHandler.Priority priority)
    {
        m_TouchHandler.priority = priority;
        TouchManager.Instance.RegisterTouchHandler(m_TouchHandler);
    }

    /// <summary>
    /// Cancels the touches the handler holds and stops it hearing new ones.
    /// </summary>
    public void UnregisterTouchComponent()
    {
        if (!TouchManager.IsInstanceNull)
        {
            TouchManager.Instance.CancelTouches(m_TouchHandler);
            TouchManager.Instance.UnregisterTouchHandler(m_TouchHandler);
        }
    }
}
