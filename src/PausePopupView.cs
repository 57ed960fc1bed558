using System.Collections.Generic;
using DraleTro.Common.Runtime;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// UI behaviors for the pause/settings screen that appears when the game is paused.
/// </summary>
public class PausePopupView : InGamePopupView
{
    private const string GO_TO_MAIN_MENU_ACTION = "GO_TO_MAIN_MENU";

	/// <summary>Key for the RideDefinition parameter that must be sent to the popup.</summary>
	public const string PARAM_KEY_RIDE_DEFINITION = "RideDefinition";

    #region Inspector Variables
    /// <summary>Buttons that restarts the current ride.</summary>
    [Header("Reset Button")]
    [SerializeField]
    protected UIButton m_RestartButton = null;

    /// <summary>Button that takes the user back to the main menu.</summary>
    [Header("Main Menu Button")]
    [SerializeField]
    protected UIButton m_MainMenuButton = null;
    #endregion // Inspector Variables

    #region Member Variables
    /// <summary>The ride data for the current ride being played.</summary>
    private RideDefinition m_CurrentRide = null;
    #endregion // Member Variables

    /// <summary>
    /// Put view specific logic for after this view is loaded here.
    /// </summary>
    /// <param name="parameters">Any parameters that are sent along when creating this popup.</param>
    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);
        // The ride is read only when the parameter holds a RideDefinition; with no such parameter
        // m_CurrentRide stays null and the IsFTUX check below throws.
        if (parameters.ContainsKey(PARAM_KEY_RIDE_DEFINITION) && parameters[PARAM_KEY_RIDE_DEFINITION] is RideDefinition)
        {
            m_CurrentRide = (RideDefinition)parameters[PARAM_KEY_RIDE_DEFINITION];
        }

        // During the first-time ride the player cannot leave or restart, so both buttons are
        // disabled.
        if (m_CurrentRide.IsFTUX)
        {
            m_RestartButton.SetEnabled(false);
            m_MainMenuButton.SetEnabled(false);
        }

        // Subscribed on load and removed in OnViewClosed, so each opened popup holds the handler
        // only while it is open.
        CBWrapper.CustomUnPauseAction += OnChartboostResume;
    }

    /// <summary>
    /// Put view specific logic for after this view is finished opening here.
    /// </summary>
    protected override void OnViewOpened()
    {
        base.OnViewOpened();

        BlurTexture();
        // Button handlers are attached on open rather than on load; OnDestroy removes them.
        m_RestartButton.ButtonFiredResponse += OnRestartButtonFired;
        m_MainMenuButton.ButtonFiredResponse += OnMainMenuButtonFired;

        AdvertisementHelper.ShowInterstitial("Pause", 0f, string.Empty);

        ShowMoreApps(LandanoInternetReachability.Instance.IsInternetReachable);
    }

    protected override void OnViewClosed()
    {
        base.OnViewClosed();
        CBWrapper.CustomUnPauseAction -= OnChartboostResume;
    }

    #region Closing
    /// <summary>
    /// Starts the sequence for closing this popup view.
    /// </summary>
    protected override void StartClosingSequence()
    {
        if (m_Blur != null)
        {
            // The base closing sequence runs only after the blur has faded, so the popup is not
            // torn down under a visible blur.
            FadeBlurOut(base.StartClosingSequence);
        }
        else
        {
            base.StartClosingSequence();
        }
    }
    #endregion // Closing

    #region Setup
    protected override void Awake()
    {
        base.Awake();
        NativeApp.SetListener(this);
        // Registered once per instance in Awake and removed in OnDestroy, so connection changes
        // show or hide the button while the popup exists.
        LandanoInternetReachability.Instance.RegisterCallback(ShowMoreApps);
    }

    /// <summary>
    /// Override of the MonoBehaviour OnDestroy. Performs the necessary cleanup.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (m_RestartButton != null)
        {
            m_RestartButton.ButtonFiredResponse -= OnRestartButtonFired;
        }

        if (m_MainMenuButton != null)
        {
            m_MainMenuButton.ButtonFiredResponse -= OnMainMenuButtonFired;
        }

        if (!LandanoInternetReachability.IsInstanceNull)
        {
            LandanoInternetReachability.Instance.UnRegisterCallback(ShowMoreApps);
        }

        if (!MoreAppsManager.IsInstanceNull)
        {
            // Hides the more-apps button when the popup goes away, so it does not linger over
            // gameplay.
            MoreAppsManager.Instance.HideMoreAppsButtonImmediately(true);
        }
    }
    #endregion // Setup

    #region Event Handling
    /// <summary>
    /// Should always be called after a chartboost ad plays.
    /// </summary>
    private void OnChartboostResume()
    {
        // The ad's resume would otherwise let the game run behind the still-open pause popup, so
        // the pause is reapplied.
        PauseManager.Instance.Pause();
    }

    /// <summary>
    /// Shows more apps button, usually if internet is reachable.
    /// </summary>
    /// <param name="isInternetReachable">If internet is reachable or not.</param>
    private void ShowMoreApps(bool isInternetReachable)
    {
        if (isInternetReachable)
        {
            MoreAppsManager.Instance.ShowMoreAppsButton("InGame", "Prefabs/MoreApps/InGame_MoreAppsAnchor");
        }
        else
        {
            MoreAppsManager.Instance.HideMoreAppsButtonImmediately(true);
        }
    }

    /// <summary>
    /// Called when the restart button is pressed.
    /// </summary>
    private void OnRestartButtonFired()
    {
        // Time scale is reset before the scene action so the loaded scene does not start frozen by
        // the pause.
        Time.timeScale = 1;
        Dictionary<string, object> actionParameters = new Dictionary<string, object>();
        // The restart gets a ride built from the current one, with false passed to CreateRide.
        actionParameters.Add(PARAM_KEY_RIDE_DEFINITION, RideDefinition.CreateRide(m_CurrentRide, false));
        FlowManager.Instance.TriggerAction("RESET_GAME_SCENE", actionParameters, null, LoadSceneMode.Additive);
    }

    /// <summary>
    /// Called when the main menu button is pressed.
    /// </summary>
    private void OnMainMenuButtonFired()
    {
        // Time scale must be back to 1 before leaving, or the main menu would load with time
        // stopped.
        Time.timeScale = 1;
        FlowManager.Instance.TriggerAction(GO_TO_MAIN_MENU_ACTION, null, null, LoadSceneMode.Additive);
    }
    #endregion // Event Handling
}
