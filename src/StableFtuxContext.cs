using UnityEngine;

/// <summary>
/// The stable's tutorial: follows the activity on the wheel and runs that activity's tutorial
/// (a StableFtuxState named after the activity) until it is done, else the NONE state. A switch waits
/// while the last voiceover of a tutorial plays.
/// </summary>
public class StableFtuxContext : Context
{
    private const string ACTIVITY_CHANGED = "OnActivityChanged";

    [SerializeField]
    protected StableScrollItemController m_ScrollItemController;

    private bool m_IsInitialized;
    private string m_PendingStateId;

    /// <summary>
    /// True while a tutorial's last voiceover plays.
    /// </summary>
    public bool WaitingForLastVo { get; set; }

    /// <summary>
    /// Starts the tutorial for the activity on the wheel (once the wheel is shown).
    /// </summary>
    public void Initialize()
    {
        if (m_IsInitialized)
        {
            return;
        }

        m_IsInitialized = true;

        foreach (State state in m_States)
        {
            StableFtuxState ftuxState = state as StableFtuxState;
            if (ftuxState != null)
            {
                ftuxState.EndActivityFtux();
            }
        }

        if (m_ScrollItemController != null)
        {
            m_ScrollItemController.RegisterObserver(this);
            RequestState(m_ScrollItemController.CurrentActivity);
        }
        else
        {
            RequestState(ActivityScrollableObject.eActivity.NONE);
        }
    }

    /// <summary>
    /// Ends the tutorial as the stable closes.
    /// </summary>
    public void OnSceneClose()
    {
        if (m_ScrollItemController != null)
        {
            m_ScrollItemController.UnregisterObserver(this);
        }

        m_IsInitialized = false;
        m_PendingStateId = null;
        WaitingForLastVo = false;
        SetCurrentState(null);
    }

    public override void OnNotify(ISubject aSubject, object aArgs)
    {
        base.OnNotify(aSubject, aArgs);

        StableScrollItemController scrollItemController = aSubject as StableScrollItemController;
        if (m_IsInitialized && scrollItemController != null && ACTIVITY_CHANGED.Equals(aArgs))
        {
            RequestState(scrollItemController.CurrentActivity);
        }
    }

    protected override void Update()
    {
        base.Update();

        if (m_PendingStateId != null && !WaitingForLastVo)
        {
            string stateId = m_PendingStateId;
            m_PendingStateId = null;

            if (m_CurrentState == null || m_CurrentState.StateId != stateId)
            {
                SetCurrentState(stateId);
            }
        }
    }

    private void RequestState(ActivityScrollableObject.eActivity activity)
    {
        m_PendingStateId = StableFtuxState.IsFtuxComplete(activity) ? StableFtuxState.NONE_STATE_ID : activity.ToString();
    }
}
