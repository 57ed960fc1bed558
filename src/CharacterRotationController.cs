/*
 * Lets the player spin a character around its vertical axis by dragging, and eases it back to a
 * resting angle when dragging is turned off. Start records the anchor's starting angles and
 * registers for touches. OnTouchMoved adds horizontal drag to the yaw. Update, only while
 * IsEnabled is false, moves the yaw toward either the original angles or the brush angles chosen
 * through BrushRotate. Only the y angle is ever changed; x and z stay as recorded at Start.
 */
using UnityEngine;

public class CharacterRotationController : Subject, ITouchable
{
    private const float ROTATION_SPEED  = 0.3f;
    private const float SNAP_BACK_SPEED = 8f;

    // Rotation Values
    [Header("Rotation Values")]
    [SerializeField]
    private Transform       m_RotationAnchor    = null;
    [SerializeField]
    private bool            m_IsEnabled         = false;
    private bool            m_RotatingForBrush  = false;
    [SerializeField]
    private Vector3         m_BrushRotation     = Vector3.zero;
    private Vector3         m_OriginalRotation  = Vector3.zero;
    private Vector3         m_CurrentRotation   = Vector3.zero;
    private Vector3         m_RotatingTo        = Vector3.zero;

    // Touch functionality
    [Header("Touch Functionality")]
    [SerializeField]
    private TouchHandler.Priority   m_TouchPriority = TouchHandler.Priority.Medium;
    [SerializeField]
    private bool                    m_HandleMultipleTouches = true;
    [SerializeField]
    private bool                    m_SwallowsTouches = false;
    private TouchableComponent      m_TouchableComponent;

    public bool IsEnabled
    {
        get { return m_IsEnabled; }
        set { m_IsEnabled = value; }
    }
    public bool BrushRotate
    {
        get { return m_RotatingForBrush; }
        set
        {
            if (value)
            {
                // A new target only takes effect in Update once IsEnabled is false.
                m_RotatingTo = m_BrushRotation;
            }
            else
            {
                m_RotatingTo = m_OriginalRotation;
            }
            m_RotatingForBrush = value;
        }
    }

    #region Monobehaviour methods
    protected void Start()
    {
        if (m_RotationAnchor != null)
        {
            RegisterTouchComponent();
            // The brush target is a serialized value, while the original angles are captured here.
            // When no anchor is set, nothing is recorded and both stay zero.
            m_OriginalRotation = m_CurrentRotation = m_RotationAnchor.transform.localEulerAngles;
            m_RotatingTo = m_RotatingForBrush ? m_BrushRotation : m_OriginalRotation;
        }
    }

    protected void Update()
    {
        // Exact float inequality is the stop test; MoveTowardsAngle lands exactly on the target,
        // which ends the easing.
        if (m_RotationAnchor != null && !m_IsEnabled && m_CurrentRotation.y != m_RotatingTo.y)
        {
            // Speed scales with the remaining angle, so the motion slows as it closes in. With 40
            // degrees left the speed is 320 degrees per second, about 5.3 degrees in a 60 fps
            // frame.
            float angleSpeed = Mathf.Abs(Quaternion.Angle(Quaternion.Euler(m_RotatingTo), m_RotationAnchor.localRotation)) * SNAP_BACK_SPEED;
            m_CurrentRotation.y = Mathf.MoveTowardsAngle(m_CurrentRotation.y, m_RotatingTo.y, Time.deltaTime * angleSpeed);
            m_RotationAnchor.transform.localEulerAngles = m_CurrentRotation;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Does nothing if Start never registered a touch component.
        UnregisterTouchComponent();
    }
    #endregion

    private void RegisterTouchComponent()
    {
        if (m_TouchableComponent == null)
        {
            m_TouchableComponent = new TouchableComponent(this, true);
            m_TouchableComponent.RegisterTouchComponent(m_TouchPriority);
            // Handler flags are copied from the inspector once, at registration; later changes to
            // the fields are not applied.
            m_TouchableComponent.getTouchHandler().m_HandleMultipleTouch = m_HandleMultipleTouches;
            m_TouchableComponent.getTouchHandler().m_swallowsTouches = m_SwallowsTouches;
        }
    }

    private void UnregisterTouchComponent()
    {
        if (m_TouchableComponent != null)
        {
            m_TouchableComponent.UnregisterTouchComponent();
            m_TouchableComponent = null;
        }
    }

    #region ITouchable implemntation
    public bool OnTouchBegan(TouchEvent evt)
    {
        // Returns true only when dragging is enabled and an anchor is assigned; OnTouchMoved
        // checks neither condition itself.
        return m_IsEnabled && m_RotationAnchor != null;
    }

    public void OnTouchMoved(TouchEvent evt)
    {
        // Turns 0.3 degrees per unit of horizontal drag, so a 100-unit swipe turns the character
        // 30 degrees; vertical drag is ignored.
        m_CurrentRotation.y += evt.deltaPosition.x * ROTATION_SPEED;
        m_RotationAnchor.transform.localEulerAngles = m_CurrentRotation;
    }

    public void OnTouchEnded(TouchEvent evt)
    {

    }
    #endregion
}
