using UnityEngine;

/// <summary>
/// A button on a collider: a touch that begins on it presses it, and the press fires the button
/// when the touch ends on it, or is cancelled when the touch leaves it. Listeners hear the
/// responses, and observers are notified of each eButtonState.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class UIButton : Subject, IButton, ITouchable
{
    #region Public Enums
    public enum eButtonState
    {
        DOWN,
        UP,
        FIRED,
        CANCELLED
    }
    #endregion

    #region Inspector Variables
    /// <summary>
    /// Flow action of the button; what it means is up to the button's user.
    /// </summary>
    public string m_ActionKey = string.Empty;

    /// <summary>
    /// A disabled button takes no presses and does not fire.
    /// </summary>
    public bool m_IsEnabled = true;

    [SerializeField] protected LandanoSprite m_IconSprite;
    [SerializeField] protected TouchHandler.Priority m_TouchPriority = TouchHandler.Priority.High;
    #endregion

    #region Events
    public event UIButtonResponse ButtonDownResponse;
    public event UIButtonResponse ButtonUpResponse;
    public event UIButtonResponse ButtonFiredResponse;
    public event UIButtonResponse ButtonCancelResponse;
    #endregion

    #region Member Variables
    private TouchableComponent m_TouchableComponent;
    private bool m_IsActive = true;
    private bool m_IsPressed;
    #endregion

    #region MonoBehaviour Functions
    protected override void Start()
    {
        base.Start();
        RefreshVisualStartState();
    }

    protected virtual void OnEnable()
    {
        if (m_TouchableComponent == null)
        {
            m_TouchableComponent = new TouchableComponent(this, true);
            m_TouchableComponent.RegisterTouchComponent(m_TouchPriority);
        }
    }

    protected virtual void OnDisable()
    {
        if (m_TouchableComponent != null)
        {
            m_TouchableComponent.UnregisterTouchComponent();
            m_TouchableComponent = null;
        }

        m_IsPressed = false;
    }
    #endregion

    #region Public Functions
    /// <summary>
    /// Whether the button takes presses: set active, and its object and component enabled.
    /// </summary>
    public bool IsActive()
    {
        return m_IsActive && isActiveAndEnabled;
    }

    public void SetActive(bool isActive)
    {
        m_IsActive = isActive;

        if (!isActive)
        {
            CancelButton();
        }
    }

    public void SetEnabled(bool isEnabled)
    {
        m_IsEnabled = isEnabled;
        RefreshVisualStartState();
    }

    /// <summary>
    /// Cancels the press in progress, if any, so the touch does not fire the button.
    /// </summary>
    public void CancelButton()
    {
        if (m_IsPressed)
        {
            OnButtonCancel();
        }
    }

    /// <summary>
    /// True when args is the notification of this button firing.
    /// </summary>
    public bool IsFired(ISubject subject, object args)
    {
        return ReferenceEquals(subject, this) && args is eButtonState && (eButtonState)args == eButtonState.FIRED;
    }

    /// <summary>
    /// Shows the visuals of the button's current state.
    /// </summary>
    public virtual void RefreshVisualStartState()
    {
    }

    public virtual bool OnButtonDown()
    {
        if (!IsActive() || !m_IsEnabled)
        {
            return false;
        }

        m_IsPressed = true;

        if (ButtonDownResponse != null)
        {
            ButtonDownResponse();
        }

        NotifyObservers(eButtonState.DOWN);
        return true;
    }

    public virtual void OnButtonUp()
    {
        m_IsPressed = false;

        if (ButtonUpResponse != null)
        {
            ButtonUpResponse();
        }

        NotifyObservers(eButtonState.UP);
    }

    public virtual void OnButtonFire()
    {
        if (ButtonFiredResponse != null)
        {
            ButtonFiredResponse();
        }

        NotifyObservers(eButtonState.FIRED);
    }

    public virtual void OnButtonCancel()
    {
        m_IsPressed = false;

        if (ButtonCancelResponse != null)
        {
            ButtonCancelResponse();
        }

        NotifyObservers(eButtonState.CANCELLED);
    }
    #endregion

    #region ITouchable implementation
    public bool OnTouchBegan(TouchEvent evt)
    {
        return OnButtonDown();
    }

    public void OnTouchMoved(TouchEvent evt)
    {
        if (m_IsPressed && !evt.IsOver(gameObject))
        {
            OnButtonCancel();
        }
    }

    public void OnTouchEnded(TouchEvent evt)
    {
        if (!m_IsPressed)
        {
            return;
        }

        if (evt.IsOver(gameObject) && IsActive() && m_IsEnabled)
        {
            OnButtonUp();
            OnButtonFire();
        }
        else
        {
            OnButtonCancel();
        }
    }
    #endregion

    #region Protected Functions
    protected void SwitchIconSprite(string spriteName)
    {
        if (m_IconSprite != null && !string.IsNullOrEmpty(spriteName))
        {
            m_IconSprite.SwitchSprite(spriteName);
        }
    }
    #endregion
}
