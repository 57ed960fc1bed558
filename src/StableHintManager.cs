using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Replays an activity's hint (through its ActivityHintManager) when the player has done nothing in
/// that activity for its inactivity time, once the activity's tutorial is done; also starts the
/// thought bubbles. It and the bubbles hear the wheel (eActivity) and the "User_Active..."/
/// "User_Inactive..." news of the subjects it lists.
/// </summary>
public class StableHintManager : SubjectObserver
{
    #region Consts
    private const string USER_ACTIVE = "User_Active";
    private const string USER_INACTIVE = "User_Inactive";
    #endregion

    #region Inspector Variables
    [SerializeField]
    protected List<ActivityHintManager> m_ActivityHintManagers = new List<ActivityHintManager>();

    [SerializeField]
    protected StableBubbleHintManager m_BubbleHintManager;
    #endregion

    #region Member Variables
    private readonly Timer m_InactivityTimer = new Timer(0f);
    private ActivityScrollableObject.eActivity m_CurrentActivity = ActivityScrollableObject.eActivity.NONE;
    private bool m_IsActive;
    #endregion

    #region Properties
    /// <summary>
    /// While false no hint plays.
    /// </summary>
    public bool IsActive
    {
        get { return m_IsActive; }
        set
        {
            m_IsActive = value;

            if (!m_IsActive)
            {
                m_InactivityTimer.Stop();
            }
        }
    }

    private ActivityHintManager CurrentHintManager
    {
        get { return m_ActivityHintManagers.Find(hint => hint != null && hint.ActivityName == m_CurrentActivity); }
    }
    #endregion

    #region Unity Methods
    protected override void Awake()
    {
        base.Awake();
        RegisterSubjectsList();

        foreach (Subject subject in m_Subjects)
        {
            if (subject != null && m_BubbleHintManager != null)
            {
                subject.RegisterObserver(m_BubbleHintManager);
            }
        }

        m_InactivityTimer.IsHandlingPauseManager = true;
        m_InactivityTimer.m_OnDone += OnPlayerInactive;
    }

    protected override void Start()
    {
        base.Start();

        if (m_BubbleHintManager != null)
        {
            m_BubbleHintManager.StartBubbleHints();
        }
    }

    protected override void OnDestroy()
    {
        m_InactivityTimer.m_OnDone -= OnPlayerInactive;
        base.OnDestroy();
    }

    protected void Update()
    {
        m_InactivityTimer.Update();
    }
    #endregion

    #region Main
    /// <summary>
    /// Turns the hints on for the stable's character (the hints are the same for every character).
    /// </summary>
    public void Initialize(string characterId)
    {
        IsActive = true;
        RestartTimer();
    }
    #endregion

    #region Events
    public override void OnNotify(ISubject aSubject, object aArgs)
    {
        base.OnNotify(aSubject, aArgs);

        if (aArgs is ActivityScrollableObject.eActivity)
        {
            m_CurrentActivity = (ActivityScrollableObject.eActivity)aArgs;
            OnPlayerActive();
        }
        else if (aArgs is string)
        {
            string news = (string)aArgs;

            if (news.StartsWith(USER_ACTIVE))
            {
                OnPlayerActive();
            }
            else if (news.StartsWith(USER_INACTIVE))
            {
                RestartTimer();
            }
        }
        else if (aArgs == (object)eStableFtuxStateId.DRAGGING_ITEM)
        {
            OnPlayerActive();
        }
    }
    #endregion

    #region Helpers
    /// <summary>
    /// The player acts: a hint on show is taken away and the wait starts again.
    /// </summary>
    private void OnPlayerActive()
    {
        ActivityHintManager hint = CurrentHintManager;

        if (hint != null && hint.CurrentState() != null && StableFtuxState.IsFtuxComplete(m_CurrentActivity))
        {
            hint.ChangeStateToNone();
        }

        RestartTimer();
    }

    private void RestartTimer()
    {
        ActivityHintManager hint = CurrentHintManager;

        if (!m_IsActive || hint == null)
        {
            m_InactivityTimer.Stop();
            return;
        }

        m_InactivityTimer.Start(hint.InactivityWaitTime);
    }

    private void OnPlayerInactive()
    {
        ActivityHintManager hint = CurrentHintManager;

        // Until the activity's tutorial is done, the tutorial itself guides the player.
        if (m_IsActive && hint != null && StableFtuxState.IsFtuxComplete(m_CurrentActivity) && hint.CanPlayCorrectHint())
        {
            hint.PlayCorrectHint();
        }
    }
    #endregion
}
