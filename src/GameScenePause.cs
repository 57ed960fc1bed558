/*
 * Handles pausing a running game scene and the countdown back into play. Pause requests come from
 * the pause button, the back button, and the app losing focus or being paused. The button paths
 * also screenshot the scene and open the pause menu additively through FlowManager. Resuming,
 * triggered by the view's focus-gaining sequence or the app regaining focus, starts a three-second
 * countdown timer that this component ticks in Update. When the countdown ends, time scale and
 * PauseManager are restored and the back button is rewired. After a successful insert-coins
 * continue, the player is also set to accelerate with the HUD shown.
 */
using TelraTia.Extensions;

using JalriZa.Extensions;

using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

public class GameScenePause : MonoBehaviour
{
    [Header("Pause")]
    [SerializeField] private UIButton m_PauseButton;
    [SerializeField] private CameraScreenshot m_Screenshot;
    [SerializeField] private PlayerController m_Player;

    [Header("Countdown Elements")]
    [SerializeField] private TextMesh m_CountdownNumber;
    [SerializeField] private Renderer m_CountdownText;

    [Header("SFX")]
    [SerializeField] private AudioClip m_NumberSFX;
    [SerializeField] private AudioClip m_GoSFX;

    [Header("UI")]
    [SerializeField] private PetalMeter m_PetalMeter;
    [SerializeField] private PowerupUI m_PowerUpMeter;
    [SerializeField] private InGameEmberUI m_EmberUI;

    private const string FLOW_ACTION_GO_TO_PAUSE_MENU = "GO_TO_PAUSE_MENU";
    private const float RESUME_TIME = 3f;
    private const float TEXT_FADE_TIME = 0.5f;

    private GameSceneView m_GameSceneView;

    private Timer m_ResumeTimer;

    private int m_PreviousTime;

    private bool m_IsActive = true;
    /// <summary>
    /// When false, a resume skips the countdown and resumes PauseManager at once.
    /// </summary>
    public bool IsActive
    {
        get
        {
            return m_IsActive;
        }
        set
        {
            m_IsActive = value;
        }
    }

    /// <summary>
    /// Time scale restored when the countdown ends. OnResume sets the time scale to 1 just before
    /// storing it, so this always holds 1.
    /// </summary>
    private float m_PreviousTimeScale = 1f;

    protected void Start()
    {
        Initialize();
    }

    protected void Update()
    {
        // The timer advances only through this call, once Start has created it.
        if (m_ResumeTimer != null)
        {
            m_ResumeTimer.Update();
        }
    }

    protected void OnDestroy()
    {
        if (m_GameSceneView != null)
        {
            m_GameSceneView.OnFocusGainingSequence -= OnResume;
        }

        if (m_PauseButton != null)
        {
            m_PauseButton.ButtonFiredResponse -= OnPauseButtonFired;
        }

        if (!FlowManager.IsInstanceNull)
        {
            // Assigning null removes every back-button handler, not only this component's.
            FlowManager.Instance.OnBackButtonPressed = null;
        }

        if (m_ResumeTimer != null)
        {
            m_ResumeTimer.m_OnUpdate -= OnResumeTimerUpdate;
            m_ResumeTimer.m_OnDone -= OnResumeTimerDone;
        }

        if (!PauseManager.IsInstanceNull)
        {
            // Destroying this component always lifts any pause it left in place.
            PauseManager.Instance.Resume();
        }
    }

    protected void OnApplicationFocus(bool hasFocus)
    {
        // Focus and pause events only act while the game view is open.
        if (m_GameSceneView != null && m_GameSceneView.State == View.eStateId.OPENED)
        {
            if (hasFocus)
            {
                OnResume();
            }
            else
            {
                OnPause();
            }
        }
    }

    protected void OnApplicationPause(bool isPaused)
    {
        if (m_GameSceneView != null && m_GameSceneView.State == View.eStateId.OPENED)
        {
            if (isPaused)
            {
                OnPause();
            }
            else
            {
                OnResume();
            }
        }
    }

    /// <summary>
    /// Separate from the private Initialize called in Start. This overload wires the view's
    /// focus-gaining sequence and both buttons.
    /// </summary>
    public void Initialize(GameSceneView gameSceneView)
    {
        this.m_GameSceneView = gameSceneView;

        if (m_GameSceneView != null)
        {
            m_GameSceneView.OnFocusGainingSequence += OnResume;
        }

        if (m_PauseButton != null)
        {
            m_PauseButton.ButtonFiredResponse += OnPauseButtonFired;
        }

        FlowManager.Instance.OnBackButtonPressed += OnPauseButtonFired;
    }

    public void TriggerPauseMenu()
    {
        // Opens the pause menu, then cancels any countdown in progress and hides its visuals.
        OnPauseButtonFired();
        m_CountdownNumber.gameObject.SetActive(false);
        m_CountdownText.gameObject.SetActive(false);
        m_ResumeTimer.Stop();
    }

    private void Initialize()
    {
        m_IsActive = true;

        m_ResumeTimer = new Timer(RESUME_TIME);
        m_ResumeTimer.IsHandlingPauseManager = false;
        m_ResumeTimer.m_OnUpdate += OnResumeTimerUpdate;
        m_ResumeTimer.m_OnDone += OnResumeTimerDone;

        m_CountdownNumber.gameObject.SetActive(false);
        m_CountdownText.gameObject.SetActive(false);

        // The pause button stays hidden until the new first-time experience is complete.
        if (!SaveManager.Instance.HasCompletedNewFtux)
        {
            m_PauseButton.gameObject.SetActive(false);
        }
    }

    private void OnPauseButtonFired()
    {
        // No pause is allowed once the run has ended in failure, game over or success.
        if (m_GameSceneView.PlayerContext.CurrentState.StateId == "FAILEDRUN_STATE"
        || m_GameSceneView.PlayerContext.CurrentState.StateId == "GAME_OVER_STATE"
        || m_GameSceneView.PlayerContext.CurrentState.StateId == "SUCCESSFULRUN_STATE")
        {
            return; // Don't pause when game is over
        }

        OnPause();

        // Clears the back button so it can't fire again while the pause menu is open.
        // OnResumeTimerDone adds the handler back.
        FlowManager.Instance.OnBackButtonPressed = null;

        if (m_Screenshot != null)
        {
            m_Screenshot.TakeScreenshot(OnScreenshotTaken);
        }
        else
        {
            OnScreenshotTaken(null);
        }
    }

    private void OnPause()
    {
        // Both pause and resume are ignored while returning from a failed insert-coins view.
        if (FlowManager.Instance.LastActiveViewKey == "INSERT_COINS" && FlowManager.Instance.LastUsedActionKey == "FAIL")
        {
            return;
        }

        // Pausing during a countdown stops it, so the next resume starts again from 3.
        if (m_ResumeTimer.IsStarted)
        {
            m_ResumeTimer.Stop();
        }

        PauseManager.Instance.VOPausable = true;
        PauseManager.Instance.Pause();
    }

    private void OnResume()
    {
        if(FlowManager.Instance.LastActiveViewKey == "INSERT_COINS" && FlowManager.Instance.LastUsedActionKey == "FAIL")
        {
            return;
        }

        if (!m_IsActive)
        {
            PauseManager.Instance.Resume();
            return;
        }

        m_CountdownText.gameObject.SetActive(false);
        m_CountdownNumber.gameObject.SetActive(true);

        Time.timeScale = 1f;

        m_PreviousTimeScale = Time.timeScale;

        // Shows 3 and plays the tick before the timer starts. m_PreviousTime then takes the
        // ceiling of the time left.
        UpdateNumber(3);
        m_ResumeTimer.Start();

        m_PreviousTime = Mathf.CeilToInt(m_ResumeTimer.TimeLeft);
    }

    private void UpdateNumber(int countdownTime)
    {
        m_CountdownNumber.text = countdownTime.ToString();
        m_PreviousTime = countdownTime;

        AudioManager.Instance.PlayUISFX(m_NumberSFX, true);
    }

    private void OnResumeTimerUpdate()
    {
        // Rounding up keeps the shown number at the whole seconds remaining. With 2.4 s left it
        // still shows 3; at 1.9 s it shows 2 and ticks, so the count reads 3, 2, 1.
        int currentTime = Mathf.CeilToInt(m_ResumeTimer.TimeLeft);

        if (m_PreviousTime != currentTime)
        {
            UpdateNumber(currentTime);
        }
    }

    private void OnResumeTimerDone()
    {
        Time.timeScale = m_PreviousTimeScale;
        m_CountdownNumber.gameObject.SetActive(false);
        m_CountdownText.gameObject.SetActive(true);

        AudioManager.Instance.PlayUISFX(m_GoSFX, true);

        // The go text fades out over half a second. OnCountdownTextFadedOut then hides it and
        // restores its alpha for the next countdown.
        this.StartStoppableCoroutine(m_CountdownText.FadeRenderer(0f, TEXT_FADE_TIME, OnCountdownTextFadedOut));

        PauseManager.Instance.Resume();

        // Removing the handler first keeps it from being added twice.
        FlowManager.Instance.OnBackButtonPressed -= OnPauseButtonFired;
        FlowManager.Instance.OnBackButtonPressed += OnPauseButtonFired;

        // After a successful insert-coins continue, the player regains input and accelerates,
        // unless the run has failed in the meantime. The petal, power-up and ember HUD is shown
        // again.
        if (FlowManager.Instance.LastActiveViewKey == "INSERT_COINS" && FlowManager.Instance.LastUsedActionKey == "SUCCESS")
        {
            if (m_Player.Context.CurrentState.StateId != ePlayerStateId.FAILEDRUN_STATE)
            {
                m_Player.InputDisabled = false;
                m_Player.Context.SetCurrentState(ePlayerStateId.ACCELERATION_STATE);

                m_PetalMeter.Show();
                m_PowerUpMeter.ShowPanel();
                m_EmberUI.Show();
            }
        }
    }

    private void OnCountdownTextFadedOut()
    {
        m_CountdownText.gameObject.SetActive(false);

        //This sets the alpha back to fully opaque
        Color shadowColor = m_CountdownText.material.color;
        shadowColor.a = 1f;
        m_CountdownText.material.color = shadowColor;
    }

    private void OnScreenshotTaken(Texture texture)
    {
        Dictionary<string, object> passData = new Dictionary<string, object>();

        // The screenshot is optional. Without one, the menu opens with only the ride definition.
        if (texture != null)
        {
            passData.Add("Screenshot", texture);
        }

        passData.Add("RideDefinition", m_GameSceneView.PlayerContext.RideDefinition);

        // The pause menu loads additively, so this scene stays loaded underneath it.
        FlowManager.Instance.TriggerAction(FLOW_ACTION_GO_TO_PAUSE_MENU, passData, null, LoadSceneMode.Additive);
    }
}
