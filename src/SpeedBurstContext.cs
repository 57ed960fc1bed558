using System;
using UnityEngine;

/// <summary>
/// A well-groomed rider starts the ride with a speed burst: top speed at once for a while, with
/// the speed burst camera and voiceover.
/// </summary>
public class SpeedBurstContext : Subject
{
    public const string EVENT_SPEED_BURST = "SpeedBurst";
    public const string CONFIG_CLEANLINESS = "SpeedBurstCleanliness";

    /// <summary>
    /// Without config only a spotless rider gets the burst.
    /// </summary>
    private const float DEFAULT_CLEANLINESS = 1f;

    [SerializeField] private RideCamera m_Camera;
    [SerializeField] private float m_Duration = 3f;

    private CharacterData m_CharacterData;
    private bool m_ActivateSpeedBurst;
    private bool m_PlayedVo;
    private bool m_IsRunning;
    private Action m_OnComplete;
    private Timer m_BurstTimer = new Timer(0f);

    public bool ActivateSpeedBurst
    {
        get { return m_ActivateSpeedBurst; }
    }

    /// <summary>
    /// Whether the burst played its voiceover this ride.
    /// </summary>
    public bool PlayedVo
    {
        get { return m_PlayedVo; }
    }

    protected override void Awake()
    {
        base.Awake();

        m_BurstTimer.m_OnDone = OnBurstDone;
    }

    private void Update()
    {
        if (!m_IsRunning || PauseManager.Instance.IsPaused)
        {
            return;
        }

        // Held at top speed for the whole burst.
        FrameUpdateVariables.SetSpeed(1f);
        m_BurstTimer.Update();
    }

    public void Initialize(CharacterData characterData)
    {
        m_CharacterData = characterData;
        m_ActivateSpeedBurst = characterData.Cleanliness >= ConfigurationManager.Instance.GetFloatValue(CONFIG_CLEANLINESS, DEFAULT_CLEANLINESS);
        m_PlayedVo = false;
    }

    /// <summary>
    /// Runs the burst and calls onDone when it ends; without a burst, onDone runs at once.
    /// </summary>
    public void StartSequence(Action onDone)
    {
        if (!m_ActivateSpeedBurst)
        {
            if (onDone != null)
            {
                onDone();
            }

            return;
        }

        m_OnComplete = onDone;
        m_IsRunning = true;

        NotifyObservers(VoiceoverEventHandler.BuildParameters(EVENT_SPEED_BURST));
        m_PlayedVo = true;
        GameEvents.Fire(GameEvent.OnSpeedBurstTriggered, this, m_CharacterData.BrushId);

        FrameUpdateVariables.SetSpeed(1f);

        if (m_Camera != null)
        {
            m_Camera.SetCurrentState(eCameraStateId.SPEED_BURST_STATE);
        }

        m_BurstTimer.Start(m_Duration);
    }

    /// <summary>
    /// Ends a running burst early; the camera is left to whatever stopped it.
    /// </summary>
    public void StopSequence()
    {
        if (m_IsRunning)
        {
            m_BurstTimer.Stop();
            Complete();
        }
    }

    private void OnBurstDone()
    {
        if (m_Camera != null && m_Camera.CurrentState != null && m_Camera.CurrentState.StateId == (string)eCameraStateId.SPEED_BURST_STATE)
        {
            m_Camera.SetCurrentState(eCameraStateId.BASE_STATE);
        }

        Complete();
    }

    private void Complete()
    {
        m_IsRunning = false;

        if (m_OnComplete != null)
        {
            Action onComplete = m_OnComplete;
            m_OnComplete = null;
            onComplete();
        }
    }
}
