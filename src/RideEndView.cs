/*
 * Runs the victory screen after a ride. When loaded during a payoff, it builds a ride-end
 * character from the main-menu prefab, prepares the petal path and the fairy, starts the payoff
 * music and shows the starting ember count; without a payoff it sends the flow back to the main
 * menu. StartVictoryPoseSequence moves the character and the ember UI in together, and only once
 * both report completion does the bonus chain start: collected embers, then the run-complete bonus
 * unless the run is endless, then the fairy's move. Each panel adds to m_CurrentEmberCount through
 * UpdateEmberUI, and a FAIRY_TIME timer finally marks the reward revealed and resumes the payoff.
 */
using TelraTia;
using TelraTia.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Victory screen at the end of a ride.
/// </summary>
public class RideEndView : View
{
    #region Constants
    private static readonly Vector3 FAIRY_GUIDE_SCALE = new Vector3(1.0f, 1.0f, 1.0f);
    /// <summary>
    /// Duration passed to UpdateEmberCounter for each bonus increment.
    /// </summary>
    public static float EMBER_REWARD_TIME = 2.0f;
    private static readonly Vector3 CHARACTER_ROTATION = new Vector3(-12.0f, 149.0f, 0.0f);
    public const string RUN_COMPLETE_BONUS_KEY = "RunCompleteBonus";
    private const string RUN_COMPLETE_TITLE_KEY = "RUN_COMPLETE";
    private const float MOVE_TO_SHOWCASE_TIME = 1.5f;
    private const float REARING_TIME = 1.5f;
    private const float FAIRY_TIME = 4.0f;
    private const float PETAL_DELAY = 0.25f;
    #endregion

    #region Serialized Members
    [Header("Controllers")]
    [SerializeField]
    private EmberUIController m_EmberUI;
    /// <summary>
    /// Running total shown on the ember UI. It starts at PayoffController.StartEmberAmount and
    /// grows with each bonus panel callback.
    /// </summary>
    private int m_CurrentEmberCount;

    [Header("Fairy")]
    [SerializeField]
    private FairyGuideContext m_Fairy;
    [SerializeField]
    private BezierPath m_EmberPath;
    [SerializeField]
    private BezierPath m_TrophyPath;

    [Header("Anchors")]
    [SerializeField]
    private GameObject m_CharacterAnchor;
    [SerializeField]
    private Transform m_StartAnchor;
    [SerializeField]
    private Transform m_EndAnchor;

    [Header("Petals")]
    [SerializeField]
    private RideEndPetalPath m_PetalPath;

    [Header("Audio")]
    [SerializeField]
    private AudioClip m_PayoffMusic;

    [Header("Bonuses")]
    [SerializeField]
    private BonusEmberPanel m_BonusEmberPanel;
    #endregion

    #region Members
    private RideEndCharacterBehaviour m_Character;
    /// <summary>
    /// Set by the two move-in callbacks. Collected embers appear only once both are true, triggered
    /// by whichever callback finishes last.
    /// </summary>
    private bool m_EmberUIMoveIn = false;
    private bool m_CharacterMoveIn = false;
    private Timer m_Timer = new Timer(0);
    private Timer m_FairyTimer = new Timer(0);
    #endregion

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);
        // Turns off global touch handling while the victory sequence plays.
        SingletonComponent<TouchManager>.Instance.IsHandlingTouches = false;
        if (PayoffController.IsInPayoff)
        {
            PayoffController.ResumePayoff();

            // Produces a Resources path of the form Prefabs/Characters/MainMenu/<asset>MainMenu,
            // with "MainMenu" filling {0} twice.
            string path = string.Format("Prefabs/Characters/{0}/{1}{0}", "MainMenu", EnumExtensions.EnumToAssetName(PayoffController.PayoffCharacter.ToString()));
            MainMenuCharacterBehaviour characterPrefab = Instantiate(Resources.Load<MainMenuCharacterBehaviour>(path));
            if (characterPrefab != null)
            {
                // Adds a RideEndCharacterBehaviour that copies the prefab behaviour's components.
                // Destroy below then removes only the MainMenuCharacterBehaviour component, not
                // the GameObject.
                this.m_Character = characterPrefab.gameObject.AddComponent<RideEndCharacterBehaviour>();
                this.m_Character.gameObject.ChangeLayersRecursively("Character");
                if (this.m_Character != null)
                {
                    this.m_Character.CopyCharacterComponents(characterPrefab);
                    this.m_Character.Initialize(PayoffController.PayoffCharacter, PayoffController.PayoffCharacterData);
                }
                Destroy(characterPrefab);
            }

            m_PetalPath.Initialize();
            InitFairy();

            AudioManager.Instance.SetMusicAsLooping(false);
            AudioManager.Instance.PlayMusic(m_PayoffMusic);

            // The counter is shown at StartEmberAmount with time 0, and every later increment
            // builds on this value.
            m_CurrentEmberCount = (int)PayoffController.StartEmberAmount;
            m_EmberUI.UpdateEmberCounter((int)PayoffController.StartEmberAmount, 0f, false);
        }
        else
        {
            Debug.LogWarning("In RideEnd without a payoff. Moving to MainMenu.");
            FlowManager.Instance.TriggerAction("GO_TO_MAIN_MENU", null, null, LoadSceneMode.Additive);
        }
    }

    protected override void Start()
    {
        base.Start();
    }

    private void Update()
    {
        //Ignore updates if we're paused.
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }

        m_FairyTimer.Update();
        m_Timer.Update();
    }

    /// <summary>
    /// Start the animations of the character and UI.
    /// </summary>
    public void StartVictoryPoseSequence()
    {
        // Character, petals and ember UI start together; the ember UI reports back through
        // OnEmberUIMoveIn.
        MoveCharacter();
        m_PetalPath.StartMoving(PETAL_DELAY);
        m_EmberUI.Show(OnEmberUIMoveIn);
    }

    #region Fairy
    private void InitFairy()
    {
        // Both paths are precalculated before PathWorldPoints[0] is read as the fairy's idle spot.
        m_EmberPath.PreCalculatePoints();
        m_TrophyPath.PreCalculatePoints();

        m_Fairy.ResizeFairyGuide(FAIRY_GUIDE_SCALE);
        m_Fairy.IdleAt(m_TrophyPath.PathWorldPoints[0], true);
        m_Fairy.gameObject.ChangeLayersRecursively("Fairy");
    }
    #endregion

    #region Character
    private void MoveCharacter()
    {
        // Resets the anchor to the start and parents the character at its origin with a fixed
        // rotation, so the tween below moves only the anchor.
        m_CharacterAnchor.transform.position = m_StartAnchor.transform.position;
        this.m_Character.transform.parent = m_CharacterAnchor.transform;
        this.m_Character.transform.localPosition = Vector3.zero;
        this.m_Character.transform.localEulerAngles = CHARACTER_ROTATION;
        Hashtable moveParams = new Hashtable();
        moveParams.Add("time", MOVE_TO_SHOWCASE_TIME);
        moveParams.Add("position", m_EndAnchor.transform.position);
        moveParams.Add("easetype", iTween.EaseType.linear);
        // iTween's oncomplete takes a method name that is sent to oncompletetarget. Taking the
        // name from a delegate keeps it in step with OnCharacterMoveIn.
        Action onCharacterMoveIn = OnCharacterMoveIn;
        moveParams.Add("oncomplete", onCharacterMoveIn.Method.Name);
        moveParams.Add("oncompletetarget", this.gameObject);
        iTween.MoveTo(m_CharacterAnchor, moveParams);
        m_Character.MoveForward();
    }
    #endregion

    #region Reward Panels
    private void ShowCollectedEmbers()
    {
        m_Character.Stop();
        // UpdateEmberUI receives the panel's amount, and ShowRunCompleteBonus is passed as the
        // next step of the chain.
        m_BonusEmberPanel.Initialize(PayoffController.EmbersCollected, UpdateEmberUI, ShowRunCompleteBonus, FtuxConstants.EMBER_COLLECTING_TITLE_KEY);
        m_BonusEmberPanel.MoveToCenter();
    }

    private void ShowRunCompleteBonus()
    {
        // Endless runs skip the run-complete bonus and go straight to the fairy.
        if (!PayoffController.IsEndless)
        {
            int runCompleteBonus;
            if (PayoffController.IsFtuxPayoff)
            {
                runCompleteBonus = PayoffController.FtuxRunBonusAmount;
            }
            else
            {
                // Runs outside the FTUX read the bonus from configuration, with 50 passed as the
                // fallback.
                runCompleteBonus = ConfigurationManager.Instance.GetIntValue(RUN_COMPLETE_BONUS_KEY, 50);
            }
            m_BonusEmberPanel.Initialize(runCompleteBonus, UpdateEmberUI, MoveFairyToEnd, RUN_COMPLETE_TITLE_KEY);
            m_BonusEmberPanel.MoveToCenter();
        }
        else
        {
            MoveFairyToEnd();
        }
    }
    #endregion

    #region Fairy End Dance
    private void MoveFairyToEnd()
    {
        m_Fairy.MoveToPosition(m_TrophyPath.PathWorldPoints[0], eFairyGuideStateId.IDLE_STATE, null);
        m_PetalPath.MoveFairy();
        // The callback is set before Start so that EndSequence runs when the timer, advanced only
        // in unpaused Update calls, finishes FAIRY_TIME.
        m_Timer.m_OnDone = new Timer.OnDone(EndSequence);
        m_Timer.Start(FAIRY_TIME);
    }
    #endregion

    private void EndSequence()
    {
        // Set before ResumePayoff is called, so the resumed payoff sees the reward as revealed.
        PayoffController.IsRewardRevealed = true;
        ToggleVisibilityOfMoreApps(true);
        PayoffController.ResumePayoff();
    }

    private void ToggleVisibilityOfMoreApps(bool state)
    {
        //Specialized code for marketing
        Renderer rendComp = MoreAppsManager.Instance.gameObject.GetComponentInChildren<Renderer>();
        // Only the first Renderer found under MoreAppsManager is toggled.
        if (rendComp != null)
        {
            rendComp.enabled = state;
        }
    }

    #region Callbacks
    private void UpdateEmberUI(int emberCount)
    {
        // Adds rather than sets. Example: starting at 100, collected embers of 30 and a run bonus
        // of 50 give 130 and then 180, each animated over EMBER_REWARD_TIME.
        m_CurrentEmberCount += emberCount;
        m_EmberUI.UpdateEmberCounter(m_CurrentEmberCount, EMBER_REWARD_TIME, true);
    }

    private void OnEmberUIMoveIn()
    {
        this.m_EmberUIMoveIn = true;

        CheckToShowCollectedEmbers();
    }

    private void OnCharacterMoveIn()
    {
        this.m_CharacterMoveIn = true;

        CheckToShowCollectedEmbers();
    }

    private void CheckToShowCollectedEmbers()
    {
        if (m_EmberUIMoveIn && m_CharacterMoveIn)
        {
            ShowCollectedEmbers();
        }
    }
    #endregion
}
