using UnityEngine;

/// <summary>
/// Base of the stable's hands-on activities (brushing, feeding): a tray item put into play becomes an
/// item the player drags over the character with a finger. Touch positions are screen positions.
/// Observers hear TEACH_ACTIVITY when an item comes into play and ITEM_IN_TRAY when none is left.
/// </summary>
public class StableTouchableGameController : Subject, ITouchable
{
    #region Constants
    private const float RETURN_TIME = 0.3f;
    #endregion

    #region Inspector Variables
    [Header("Scene")]
    [SerializeField]
    protected Camera m_CharacterCamera;

    [SerializeField]
    protected StableHappinessMeterController m_HappinessMeter;

    [SerializeField]
    protected EmberMiniGameController m_EmberMiniGameController;

    [Header("Item")]
    [SerializeField]
    protected Transform m_ItemAnchor;

    [SerializeField]
    protected Collider m_Collider;

    [Header("Reveal Sequence")]
    [SerializeField]
    protected ParticleSystem m_RevealSmokeCloud;

    [Header("SFX")]
    [SerializeField]
    protected AudioClip m_ItemInSFX;

    [Header("Touch")]
    [SerializeField]
    protected TouchHandler.Priority m_TouchPriority = TouchHandler.Priority.High;
    #endregion

    #region Member Variables
    protected eCharacterId m_CharacterId;
    protected GameObject m_CurrentItem;
    protected StableBaseTrayItem m_StableBaseTrayItem;

    /// <summary>
    /// How far (in screen pixels) the item moved on the last drag step.
    /// </summary>
    protected float m_DeltaDrag;

    protected TouchableComponent m_TouchableComponent;

    private Vector3 m_LastTouchPosition;
    #endregion

    #region Properties
    public bool HasItem
    {
        get { return m_CurrentItem != null; }
    }

    /// <summary>
    /// The id of the tray item in play, or null.
    /// </summary>
    public string CurrentItemId
    {
        get { return m_StableBaseTrayItem != null ? m_StableBaseTrayItem.ItemId : null; }
    }

    /// <summary>
    /// The ember mini-game a finished activity starts, when the scene did not set one.
    /// </summary>
    public EmberMiniGameController EmberMiniGameController
    {
        set
        {
            if (m_EmberMiniGameController == null)
            {
                m_EmberMiniGameController = value;
            }
        }
    }

    private Vector3 ItemHome
    {
        get { return m_ItemAnchor != null ? m_ItemAnchor.position : transform.position; }
    }
    #endregion

    #region MonoBehaviour Functions
    protected override void Awake()
    {
        base.Awake();
        m_TouchableComponent = new TouchableComponent(this, true);
        m_TouchableComponent.RegisterTouchComponent(m_TouchPriority);
    }

    protected override void OnDestroy()
    {
        if (m_TouchableComponent != null)
        {
            m_TouchableComponent.UnregisterTouchComponent();
        }

        base.OnDestroy();
    }
    #endregion

    #region Public Functions
    public virtual void Initialize(eCharacterId character)
    {
        m_CharacterId = character;
    }

    /// <summary>
    /// Puts a copy of the tray item's object into play at the item anchor, in place of any item in play.
    /// </summary>
    public virtual void NewItem(GameObject item, StableBaseTrayItem trayItem, bool draggedFromTray = false)
    {
        if (m_CurrentItem != null)
        {
            RemoveCurrentItem();
        }

        if (item == null || trayItem == null)
        {
            return;
        }

        m_StableBaseTrayItem = trayItem;
        m_CurrentItem = Instantiate(item, transform);
        m_CurrentItem.SetActive(true);
        m_CurrentItem.transform.position = ItemHome;
        m_DeltaDrag = 0f;

        NotifyObservers(eStableFtuxStateId.TEACH_ACTIVITY);
    }

    /// <summary>
    /// Takes the item out of play.
    /// </summary>
    public virtual void RemoveCurrentItem()
    {
        if (m_CurrentItem != null)
        {
            iTween.Stop(m_CurrentItem);
            Destroy(m_CurrentItem);
        }

        m_CurrentItem = null;
        m_StableBaseTrayItem = null;
        m_DeltaDrag = 0f;
    }

    /// <summary>
    /// Gives the item back to the tray.
    /// </summary>
    public virtual void ReturnToTray()
    {
        RemoveCurrentItem();
    }

    /// <summary>
    /// Tells the observers that no item is in play: the tutorial goes back to the tray.
    /// </summary>
    public void NotifyNoCurrentItem()
    {
        NotifyObservers(eStableFtuxStateId.ITEM_IN_TRAY);
    }

    /// <summary>
    /// The finger takes the item in play; false when there is none.
    /// </summary>
    public virtual bool OnItemTouchBegin(Vector3 touchPosition)
    {
        if (!HasItem)
        {
            return false;
        }

        iTween.Stop(m_CurrentItem);
        m_LastTouchPosition = touchPosition;
        m_DeltaDrag = 0f;

        // The item's own collider must not hide the character from the raycasts under the finger.
        if (m_Collider != null)
        {
            m_Collider.enabled = false;
        }

        MoveItemTo(touchPosition);
        NotifyIfStillInGame();
        return true;
    }

    public virtual void OnItemTouchMoved(Vector3 touchPosition)
    {
        if (!HasItem)
        {
            return;
        }

        m_DeltaDrag = Vector3.Distance(touchPosition, m_LastTouchPosition);
        m_LastTouchPosition = touchPosition;
        MoveItemTo(touchPosition);
        NotifyIfStillInGame();
    }

    /// <summary>
    /// The finger lets go: the item goes back to the item anchor.
    /// </summary>
    public virtual void OnItemTouchEnded(Vector3 touchPosition, bool draggedFromTray = false)
    {
        m_DeltaDrag = 0f;

        if (m_Collider != null)
        {
            m_Collider.enabled = true;
        }

        if (HasItem)
        {
            iTween.MoveTo(m_CurrentItem, iTween.Hash("position", ItemHome, "time", RETURN_TIME, "easetype", iTween.EaseType.easeOutQuad));
        }
    }
    #endregion

    #region ITouchable implementation
    public bool OnTouchBegan(TouchEvent evt)
    {
        return evt.IsOver(m_CurrentItem) && OnItemTouchBegin(evt.position);
    }

    public void OnTouchMoved(TouchEvent evt)
    {
        OnItemTouchMoved(evt.position);
    }

    public void OnTouchEnded(TouchEvent evt)
    {
        OnItemTouchEnded(evt.position);
    }
    #endregion

    #region Protected Functions
    /// <summary>
    /// Tells the observers the player is busy with the activity (hints and bubbles wait).
    /// </summary>
    protected virtual void NotifyIfStillInGame()
    {
        NotifyObservers("User_Active_Drag");
    }

    /// <summary>
    /// The parameters of an inactivity voiceover: the activity, whether the player is acting in it
    /// (true) or has stopped (false), and the character.
    /// </summary>
    protected object[] BuildInactivityVoParameters(bool isActive, ActivityScrollableObject.eActivity activity)
    {
        return new object[] { activity, isActive, m_CharacterId };
    }
    #endregion

    #region Private Functions
    private void MoveItemTo(Vector3 screenPosition)
    {
        Camera touchCamera = TouchManager.GetCameraForLayer(m_CurrentItem.layer);

        if (touchCamera == null)
        {
            return;
        }

        Vector3 itemPosition = m_CurrentItem.transform.position;
        float depth = touchCamera.WorldToScreenPoint(itemPosition).z;
        Vector3 world = touchCamera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, depth));
        m_CurrentItem.transform.position = new Vector3(world.x, world.y, itemPosition.z);
    }
    #endregion
}
