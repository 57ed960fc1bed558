using UnityEngine;

/// <summary>
/// Ride intro state that shows what one armour enhancement gives for a moment, then lets the
/// intro go on to the next enhancement.
/// </summary>
public class RideIntroEnhancementState : State
{
    [Header("State")]
    [SerializeField] private string m_IntroStateId;
    [SerializeField] private eArmourId.eEnhancement m_Enhancement;

    [Header("Display")]
    [SerializeField] private GameObject m_EnhancementDisplay;
    [SerializeField] private float m_DisplayTime = 1.5f;

    private RideIntroContext m_IntroContext;
    private Timer m_DisplayTimer = new Timer(0f);

    public eArmourId.eEnhancement Enhancement
    {
        get { return m_Enhancement; }
    }

    protected override void Awake()
    {
        base.Awake();

        // Set in Awake so the intro can find this state by id.
        StateId = m_IntroStateId;
        m_DisplayTimer.m_OnDone = OnDisplayDone;

        if (m_EnhancementDisplay != null)
        {
            m_EnhancementDisplay.SetActive(false);
        }
    }

    public override void AssignContext(Context context)
    {
        base.AssignContext(context);

        m_IntroContext = context as RideIntroContext;
    }

    public override void OnBegin()
    {
        base.OnBegin();

        if (m_EnhancementDisplay != null)
        {
            m_EnhancementDisplay.SetActive(true);
        }

        m_DisplayTimer.Start(m_DisplayTime);
    }

    public override void UpdateState()
    {
        base.UpdateState();

        if (!PauseManager.Instance.IsPaused)
        {
            m_DisplayTimer.Update();
        }
    }

    public override void OnEnd()
    {
        m_DisplayTimer.Stop();

        if (m_EnhancementDisplay != null)
        {
            m_EnhancementDisplay.SetActive(false);
        }

        base.OnEnd();
    }

    /// <summary>
    /// The next enhancement to show, or the end of the intro.
    /// </summary>
    public override string GetNextStateId()
    {
        return m_IntroContext != null ? m_IntroContext.GetNextStateId() : base.GetNextStateId();
    }

    private void OnDisplayDone()
    {
        m_IsDone = true;
    }
}
