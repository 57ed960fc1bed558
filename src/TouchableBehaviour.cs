/*
 * Base for components that hear touches: Start wraps the component in a TouchableComponent, using
 * the subclass's SwallowsTouches and registering at its TouchPriority, and OnDestroy unregisters
 * that component and drops it.
 */
using UnityEngine;

/// <summary>
/// A component that hears touches through its own TouchableComponent, from Start until it is
/// destroyed.
/// </summary>
public abstract class TouchableBehaviour : MonoBehaviour, ITouchable
{
    private TouchableComponent m_TouchableComponent;

    protected abstract TouchHandler.Priority TouchPriority { get; }

    /// <summary>
    /// Read only once, in Start.
    /// </summary>
    protected virtual bool SwallowsTouches
    {
        get { return true; }
    }

    protected virtual void Awake()
    {
        m_TouchableComponent = null;
    }

    protected void Start()
    {
        m_TouchableComponent = new TouchableComponent(this, SwallowsTouches);
        m_TouchableComponent.RegisterTouchComponent(TouchPriority);
    }

    protected void OnDestroy()
    {
        // Null when Start never ran, so an object destroyed before Start has nothing to
        // unregister.
        if (m_TouchableComponent != null)
        {
            m_TouchableComponent.UnregisterTouchComponent();
            m_TouchableComponent = null;
        }
    }

    public abstract bool OnTouchBegan(TouchEvent evt);

    public abstract void OnTouchMoved(TouchEvent evt);

    public abstract void OnTouchEnded(TouchEvent evt);
}
