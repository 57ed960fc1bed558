using UnityEngine;

/// <summary>
/// Ride intro state that moves the widescreen bars in before the enhancements are shown, or out
/// after them, which ends the intro.
/// </summary>
public class RideIntroBlackBarsState : State
{
    [Header("State")]
    [SerializeField] private bool m_IsShowing = true;

    private RideIntroContext m_IntroContext;
    private Timer m_MoveTimer = new Timer(0f);

    protected override void Awake()
    {
        base.Awake();

        // Set in Awake so the intro can find this state by id.
        StateId = m_IsShowing ? eRideIntroStateId.SHOW_BLACK_BARS : eRideIntroStateId.HIDE_BLACK_BARS;
        m_MoveTimer.m_OnDone = OnBarsMoved;
    }

    public override void AssignContext(Context context)
    {
        base.AssignContext(context);

        m_IntroContext = context as RideIntroContext;
    }

    public override void OnBegin()
    {
        base.OnBegin();

        if (m_IsShowing)
        {
            m_IntroContext.WideScreenBars.MoveBarsIn();
        }
        else
        {
            m_IntroContext.WideScreenBars.MoveBarsOut();
        }

        m_MoveTimer.Start(WidescreenBars.BAR_MOVE_TIME);
    }

    public override void UpdateState()
    {
        base.UpdateState();

        if (!PauseManager.Instance.IsPaused)
        {
            m_MoveTimer.Update();
        }
    }

    public override void OnEnd()
    {
        m_MoveTimer.Stop();

        base.OnEnd();
    }

    /// <summary>
    /// Once the bars are in, the first enhancement to show; once they are out, none, which ends
    /// the intro.
    /// </summary>
    public override string GetNextStateId()
    {
        return m_IsShowing ? m_IntroContext.GetNextStateId() : null;
    }

    private void OnBarsMoved()
    {
        m_IsDone = true;
    }
}
