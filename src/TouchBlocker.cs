using UnityEngine;

/// <summary>
/// While active, takes every touch that no handler of a higher priority took first, so nothing
/// beneath it can be touched.
/// </summary>
public class TouchBlocker : MonoBehaviour, ITouchable
{
    public TouchHandler.Priority m_Priority = TouchHandler.Priority.Urgent;

    public TouchableComponent blockingComponent { get; private set; }

    private void OnEnable()
    {
        blockingComponent = new TouchableComponent(this, true);
        blockingComponent.getTouchHandler().m_IsFullScreen = true;
        blockingComponent.RegisterTouchComponent(m_Priority);
    }

    private void OnDisable()
    {
        if (blockingComponent != null)
        {
            blockingComponent.UnregisterTouchComponent();
            blockingComponent = null;
        }
    }

    public bool OnTouchBegan(TouchEvent evt)
    {
        return true;
    }

    public void OnTouchMoved(TouchEvent evt)
    {
    }

    public void OnTouchEnded(TouchEvent evt)
    {
    }
}
