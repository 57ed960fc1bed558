/// <summary>
/// Failed run popup view.
/// </summary>

using TelraTia.Extensions;
using JalriZa.Data;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Failed run popup.
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class FailedRunPopupView : InGamePopupView
{
    /// <summary>
    /// Event that gets fired when this popup shows.
    /// </summary>
    public const string EVENT_RUN_FAILED = "EventRunFailed";
    /// <summary>
    /// Key for char name for VO.
    /// </summary>    
    public const string FAILED_RUN_CHARACTER = "FAILED_RUN_CHARACTER";

    /// <summary>
    /// Event that gets fired when this popup shows in endless run.
    /// </summary>
    public const string EVENT_ENDLESS_RUN_FAIL = "EventEndlessRunFail";
    
    /// <summary>
    /// Key in the voiceover parameters that carries whether the endless run set a new high score.
    /// </summary>
    public const string NEW_ENDLESS_HIGH_SCORE = "NEW_ENDLESS_HIGH_SCORE";
    /// <summary>
    /// Flow parameter for the main menu action, added only for endless payoff runs; it carries the
    /// new-high-score flag.
    /// </summary>
    public const string PARAMETER_ENDLESS_MODE = "PARAMETER_ENDLESS_MODE";

	private const string TELEMETRY_MAIN_MENU = "main_menu";    
	private const string TELEMETRY_STABLE = "stable";
	private const string TELEMETRY_RETRY = "retry";

    private const float FAIRY_GUIDE_SPEED = 175.0f;
    private static readonly Vector3 FAIRY_GUIDE_SCALE = new Vector3(100.0f, 100.0f, 100.0f);

    private const string GO_TO_MAIN_MENU_ACTION = "GO_TO_MAIN_MENU";    
    private const string GO_TO_STABLE_ACTION = "GO_TO_STABLE";

	/// <summary>
	/// Seconds, counted on m_Timer from the moment the blur has faded in, before the trophies are
	/// moved on screen.
	/// </summary>
	private const float TROPHY_MOVE_DELAY   = 1.0f;  
	private const float TROPHY_REWRAD_DELAY = 1.0f;
    public const float EMBER_REWARD_TIME = 0.75f;
    /// <summary>
    /// A failed run counts as repeated once PayoffController.RetryCounter reaches this value,
    /// unless a new high score was set.
    /// </summary>
    private const int RETRY_THRESHOLD = 2;

    [Header("Buttons")]
    [SerializeField] private UIButton m_MainMenuButton;
    [SerializeField] private UIButton m_StableButton;
    [SerializeField] private FailedRunNotification m_Notification;
    [SerializeField] private UIButton m_RestartButton;
    [SerializeField] private UIButton m_RestartButtonNoEnergy;

    [Header("Panel")]
    [SerializeField] private UIPanel m_Panel;

    [Header("Controllers")]
    [SerializeField] private RideEndTrophyController m_TrophyController;
    [SerializeField] private int m_NumTrophyPanels = 2;
    [SerializeField] private FailedRunEmberBonus m_EmberBonus;
    [SerializeField] private EmberUIController m_EmberUI;
	
	[Header("Text")]
    [SerializeField] private sDoubleOutlineText m_TryAgainTitleText;
	[SerializeField] private sDoubleOutlineText m_HighscoreTitleText;    
	[SerializeField] private sDoubleOutlineText m_HighscoreNumberText;

    [Header("Fairy")]
    [SerializeField] private FairyGuideContext m_Fairy;
    [SerializeField] private Transform m_OffscreenTransform;
    [SerializeField] private Transform m_IdleTransform;

    [Header("Particles")]
    [SerializeField] private ParticleSystem m_PetalParticles;
    
    [Header("New High Score Jingle")]
    [SerializeField] private AudioClip m_HighScoreJingle;

    /// <summary>
    /// Advances only in unpaused frames and is used once, to delay MoveTrophies.
    /// </summary>
    private Timer m_Timer = new Timer(0f);

    /// <summary>
    /// Running ember total shown by the counter; it starts at the run's starting embers and grows
    /// with each bonus step.
    /// </summary>
    private int m_CurrentEmberCount;
    /// <summary>
    /// Gates for the ember bonus: each flag is set by its own animation callback, and the bonus
    /// sequence starts only when both are true, so whichever finishes second triggers it.
    /// </summary>
    private bool m_EmberUIPanelIn;
    private bool m_BasePanelIn;

    /// <summary>
    /// Outcome flags of the run; on the payoff path OnViewLoaded overwrites them from
    /// PayoffController, otherwise the serialized values are used as they are.
    /// </summary>
    [SerializeField] private bool m_IsEndless;
    [SerializeField] private int m_HighScore;
    [SerializeField] private bool m_IsNewHighscore;
    [SerializeField] private bool m_HasMultipleFails;

#pragma warning disable 108, 114
    /// <summary>
    /// Character and ember values read only when no payoff is in progress; the payoff path replaces
    /// the character fields.
    /// </summary>
    [Header("DEBUGGING")]
    [TypeSafeEnum(typeof(eCharacterId))][SerializeField] private string m_CharacterId = eCharacterId.THORN;
    [SerializeField] private CharacterData m_CharacterData = new CharacterData();
    [SerializeField] private int m_StartingEmberCount;
    [SerializeField] private int m_CollectedEmberCount;
    private bool m_HasLowEnergy;
#pragma warning restore 108, 114

    /// <summary>
    /// Collects the run's outcome, sets up texts, fairy and ember counters through Initialize, and
    /// wires the exit buttons; the flags must be set before Initialize runs, since its branches
    /// read them.
    /// </summary>
    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);

        if (PayoffController.IsInPayoff)
        {
            m_CharacterId = PayoffController.PayoffCharacter;
            m_CharacterData = PayoffController.PayoffCharacterData;
            m_HasLowEnergy = StableDataManager.Instance.RatioLessThanMinShowingMeterValue(m_CharacterId);
            m_IsEndless = PayoffController.IsEndless;
            m_HighScore = AchievementManager.Instance.GetHighScore(m_CharacterId);
            // Only endless runs can set a new high score, and it must beat the previous one
            // strictly: 1200 against a previous 1200 is not new.
            m_IsNewHighscore = m_IsEndless && m_HighScore > PayoffController.PreviousHighScore;
            // Example: RetryCounter 1 gives false, RetryCounter 2 or more gives true; a new high
            // score always forces false.
            m_HasMultipleFails = !m_IsNewHighscore && !(PayoffController.RetryCounter < RETRY_THRESHOLD);
            if (m_IsEndless)
            {
                SaveManager.Instance.CharacterUpsellCount++;
            }
            Initialize(PayoffController.StartEmberAmount, PayoffController.EmbersCollected);
            m_TrophyController.Initialize(m_NumTrophyPanels);
        }
        else
        {
            // Outside a payoff, low energy comes from the serialized character data's happiness.
            m_HasLowEnergy = m_CharacterData.Happiness < 0.1f;
            Initialize(m_StartingEmberCount, m_CollectedEmberCount);
        }

        m_MainMenuButton.ButtonFiredResponse += OnMainMenuButtonFired;
        m_StableButton.ButtonFiredResponse += OnStableButtonFired;
        FlowManager.Instance.OnBackButtonPressed += OnMainMenuButtonFired;

        // With low energy the normal restart button is hidden and gets no handler; the no-energy
        // variant stays visible but no handler is attached to it here.
        if (m_HasLowEnergy)
        {
            m_RestartButton.gameObject.SetActive(false);
        }
        else
        {
            m_RestartButtonNoEnergy.gameObject.SetActive(false);
            m_RestartButton.ButtonFiredResponse += OnRestartButtonFired;
        }
    }

    /// <summary>
    /// Starts the base blur chain, which ends in OnBlurFadeIn, then sends voiceover, plays the
    /// jingle and requests an interstitial ad.
    /// </summary>
    protected override void OnViewOpened()
    {
        base.OnViewOpened();

        BlurTexture();

		Dictionary<string, object> parameters = new Dictionary<string, object>();

        // Endless runs always send the endless event with the high-score flag; other runs send the
        // failed-run event only when the notification has nothing to show.
        if (m_IsEndless)
        {
            parameters.Add(NEW_ENDLESS_HIGH_SCORE, m_IsNewHighscore);
            NotifyObservers(VoiceoverEventHandler.BuildParameters(EVENT_ENDLESS_RUN_FAIL, parameters, null, null));
        }
        else if (!m_Notification.HasNotification)
        {
            parameters.Add(FAILED_RUN_CHARACTER, m_CharacterId);
            NotifyObservers(VoiceoverEventHandler.BuildParameters(EVENT_RUN_FAILED, parameters, null, null));
        }

        if (m_IsNewHighscore)
        {
            AudioManager.Instance.StopInGameMusic();
            AudioManager.Instance.PlayJingle(m_HighScoreJingle);
        }        

        AdvertisementHelper.ShowInterstitial("Fail", 0.0f, string.Empty);
    }

    private void Update()
    {
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }
        m_Timer.Update();
    }

    /// <summary>
    /// Runs once the blurred backdrop has faded in, or straight away when the base has no blur
    /// component; the base call first hides the screenshot renderer.
    /// </summary>
    protected override void OnBlurFadeIn()
    {
        base.OnBlurFadeIn();

        m_Panel.Show(slideIn: true);
        // Both the panel slide and the ember UI report completion through callbacks that feed
        // StartEmberIntroSequence.
        m_EmberUI.Show(OnEmberUIMoveIn);
        m_Timer.m_OnDone = MoveTrophies;
        m_Timer.Start(TROPHY_MOVE_DELAY);

        if (m_IsNewHighscore)
        {
            // The fairy was parked off screen in Initialize and flies in only for a new high
            // score.
            m_Fairy.MoveToPosition(m_IdleTransform.position, eFairyGuideStateId.TAP_ME_STATE);
            m_PetalParticles.Play();
        }
    }

    private void Initialize(int startingEmbers, int embersCollected)
    {
		if (m_IsNewHighscore)
        {
            m_TryAgainTitleText.Disable();
			m_HighscoreNumberText.TextMesh.text = m_HighScore.ToString();

            m_HighscoreTitleText.Initialize();
            m_HighscoreNumberText.Initialize();
            
            m_Fairy.ResizeFairyGuide(FAIRY_GUIDE_SCALE);
            m_Fairy.FlightSpeed = FAIRY_GUIDE_SPEED;
            m_Fairy.IdleAt(m_OffscreenTransform.position, true);
            m_Fairy.gameObject.ChangeLayersRecursively("Fairy");
        }
        else
        {
            m_HighscoreTitleText.Disable();
            m_HighscoreNumberText.Disable();

            m_Fairy.gameObject.SetActive(false);
            
            m_TryAgainTitleText.Initialize();            
        }

        m_Panel.PanelAnimationComplete = OnPanelAnimationComplete;

        m_EmberBonus.Initialize(embersCollected);
        m_CurrentEmberCount = startingEmbers;
        m_EmberUI.UpdateEmberCounter(startingEmbers, 0.0f, false);
        // The notification receives the total after collection, for example 40 starting plus 25
        // collected gives 65.
        m_Notification.Initialize(m_HasLowEnergy, m_CharacterId, startingEmbers + embersCollected, m_CharacterData.EquippedArmours, m_HasMultipleFails);
    }

    /// <summary>
    /// The three exit handlers share a pattern: send the fairy off screen if it came on, detach
    /// every button through DisableButtons so a second tap or back press does nothing, then report
    /// telemetry and trigger the flow.
    /// </summary>
    private void OnMainMenuButtonFired()
    {
        if (m_IsNewHighscore)
        {
            m_Fairy.MoveToPosition(m_OffscreenTransform.position, eFairyGuideStateId.TAP_ME_STATE);
        }
        DisableButtons();
		Telemetry.Run_Lost(TELEMETRY_MAIN_MENU);
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        if (PayoffController.IsInPayoff && PayoffController.IsEndless)
        {
            parameters.Add(PARAMETER_ENDLESS_MODE, m_IsNewHighscore);
        }
        FlowManager.Instance.TriggerAction(GO_TO_MAIN_MENU_ACTION, parameters, null, UnityEngine.SceneManagement.LoadSceneMode.Additive);
    }

    /// <summary>
    /// Triggers no flow action itself; only during a payoff does it resume the payoff run.
    /// </summary>
    private void OnRestartButtonFired()
    {
        if (m_IsNewHighscore)
        {
            m_Fairy.MoveToPosition(m_OffscreenTransform.position, eFairyGuideStateId.TAP_ME_STATE);
        }
        DisableButtons();
        if (PayoffController.IsInPayoff)
        {
            PayoffController.ResumePayoff();
        }

		Telemetry.Run_Lost(TELEMETRY_RETRY);        
    }

    private void OnStableButtonFired()
    {
        if (m_IsNewHighscore)
        {
            m_Fairy.MoveToPosition(m_OffscreenTransform.position, eFairyGuideStateId.TAP_ME_STATE);
        }
        DisableButtons();

        Dictionary<string, object> parameters = new Dictionary<string, object>();        
        // The ride is built from fresh CharacterData for the id, not from m_CharacterData.
        CharacterData characterData = new CharacterData(m_CharacterId);
        parameters.Add("RideDefinition", RideDefinition.CreateRide(m_CharacterId, characterData));

        FlowManager.Instance.TriggerAction(GO_TO_STABLE_ACTION, parameters, null, UnityEngine.SceneManagement.LoadSceneMode.Additive);        

		Telemetry.Run_Lost(TELEMETRY_STABLE);
    }

    /// <summary>
    /// Callback for each bonus step: adds the step to the running total and animates the counter
    /// over EMBER_REWARD_TIME, for example 50 plus 20 animates to 70 in 0.75 s.
    /// </summary>
    private void UpdateEmberUI(int numEmbers)
    {
        m_CurrentEmberCount += numEmbers; 
        m_EmberUI.UpdateEmberCounter(m_CurrentEmberCount, EMBER_REWARD_TIME, false);
    }

    /// <summary>
    /// The isHidden flag is ignored; any panel completion marks the panel as in and shows the
    /// notification.
    /// </summary>
    private void OnPanelAnimationComplete(bool isHidden)
    {
        m_BasePanelIn = true;
        m_Notification.Show();
        StartEmberIntroSequence();
    }

    private void StartEmberIntroSequence()
    {
        if (m_BasePanelIn && m_EmberUIPanelIn)
        {
            m_EmberBonus.IntroSequence(UpdateEmberUI);
        }
    }

	private void MoveTrophies()
	{
		m_TrophyController.MoveTrophiesOnScreen();
    }

    private void OnEmberUIMoveIn()
    {
        m_EmberUIPanelIn = true;
        StartEmberIntroSequence();
    }
    
    private void DisableButtons()
    {
		m_MainMenuButton.ButtonFiredResponse -= OnMainMenuButtonFired;
		m_StableButton.ButtonFiredResponse -= OnStableButtonFired;
		m_RestartButton.ButtonFiredResponse -= OnRestartButtonFired;
		FlowManager.Instance.OnBackButtonPressed -= OnMainMenuButtonFired;
    }

    /// <summary>
    /// Serialized pair of outlines around one text mesh; Disable hides only the text object, while
    /// Initialize builds both outlines and leaves the text active.
    /// </summary>
    [System.Serializable]
    private struct sDoubleOutlineText
    {
        [SerializeField] private TextMesh m_Text;
        public TextMesh TextMesh { get { return m_Text; } }

        [SerializeField] private TextOutline m_FirstOutline;
        [SerializeField] private TextOutline m_SecondOutline;

        public void Disable()
        {
            m_Text.gameObject.SetActive(false);
        }

        public void Initialize()
        {
            m_FirstOutline.TakeOutline();
            m_SecondOutline.TakeOutline();
        }
    }
}
