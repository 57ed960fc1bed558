using UnityEngine;

/// <summary>
/// An object the player moves with a finger (a sticker placed in the stable). Its observers hear
/// TouchBegan, TouchMove and TouchEnded; a linked draggable object follows the same drag.
/// </summary>
public class TransformableController : Subject, ITouchable
{
    #region Inspector Variables
    [SerializeField]
    protected bool m_IsDraggable = true;

    [SerializeField]
    protected TransformableController m_DraggableObject;

    [SerializeField]
    protected TouchHandler.Priority m_TouchPriority = TouchHandler.Priority.Medium;
    #endregion

    #region Member Variables
    protected bool m_IsEnabled = true;
    protected Camera m_Camera;
    protected Vector3 m_CurrentTouchedPosition;
    protected Vector3 m_Offset;
    protected TouchableComponent m_TouchableComponent;

    private float m_CurrentScaleRatio = 1f;
    #endregion

    #region Properties
    /// <summary>
    /// The object's size as a ratio of its original size.
    /// </summary>
    public float CurrentScaleRatio
    {
        get { return m_CurrentScaleRatio; }
        set { m_CurrentScaleRatio = value; }
    }

    /// <summary>
    /// Where the finger is, in world space.
    /// </summary>
    public Vector3 CurrentTouchedPosition
    {
        get { return m_CurrentTouchedPosition; }
    }
    #endregion

    #region MonoBehaviour Functions
    protected override void Awake()
    {
        base.Awake();
        m_Camera = TouchManager.GetCameraForLayer(gameObject.layer);
        m_TouchableComponent = null;
    }

    protected override void Start()
    {
        base.Start();
        m_TouchableComponent = new TouchableComponent(this, true);
        m_TouchableComponent.RegisterTouchComponent(m_TouchPriority);
        m_TouchableComponent.getTouchHandler().m_IsEnabled = m_IsEnabled;
    }

    protected override void OnDestroy()
    {
        if (m_TouchableComponent != null)
        {
            m_TouchableComponent.UnregisterTouchComponent();
            m_TouchableComponent = null;
        }

        base.OnDestroy();
    }
    #endregion

    #region Public Functions
    /// <summary>
    /// Turns touches on this object on or off.
    /// </summary>
    public void EnableTouch(bool isEnabled)
    {
        m_IsEnabled = isEnabled;

        if (m_TouchableComponent != null)
        {
            m_TouchableComponent.getTouchHandler().m_IsEnabled = isEnabled;
        }
    }

    public bool IsDraggable()
    {
        return m_IsDraggable && m_IsEnabled;
    }
    #endregion

    #region ITouchable implementation
    public virtual bool OnTouchBegan(TouchEvent evt)
    {
        if (!m_IsEnabled)
        {
            return false;
        }

        // The object may have changed layer (and camera) since the last touch.
        m_Camera = TouchManager.GetCameraForLayer(gameObject.layer);
        m_CurrentTouchedPosition = ToWorld(evt.position);
        // The grab point stays under the finger while the object is dragged.
        m_Offset = transform.position - m_CurrentTouchedPosition;
        m_Offset.z = 0f;

        if (m_DraggableObject != null)
        {
            m_DraggableObject.OnTouchBegan(evt);
        }

        NotifyObservers(TouchStates.TouchBegan);
        return true;
    }

    public virtual void OnTouchMoved(TouchEvent evt)
    {
        if (!m_IsEnabled)
        {
            return;
        }

        m_CurrentTouchedPosition = ToWorld(evt.position);

        if (IsDraggable())
        {
            transform.position = new Vector3(m_CurrentTouchedPosition.x, m_CurrentTouchedPosition.y, transform.position.z) + m_Offset;
        }

        if (m_DraggableObject != null)
        {
            m_DraggableObject.OnTouchMoved(evt);
        }

        NotifyObservers(TouchStates.TouchMove);
    }

    public virtual void OnTouchEnded(TouchEvent evt)
    {
        m_CurrentTouchedPosition = ToWorld(evt.position);

        if (m_DraggableObject != null)
        {
            m_DraggableObject.OnTouchEnded(evt);
        }

        NotifyObservers(TouchStates.TouchEnded);
    }
    #endregion

    #region Private Functions
    private Vector3 ToWorld(Vector2 screenPosition)
    {
        if (m_Camera == null)
        {
            return new Vector3(screenPosition.x, screenPosition.y, transform.position.z);
        }

        float depth = m_Camera.WorldToScreenPoint(transform.position).z;
        return m_Camera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, depth));
    }
    #endregion
}
