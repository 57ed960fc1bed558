/*
 * Runs the treetop screen. When the view loads, it sets up the treetop evolution and controller,
 * fades out a white screen when arriving from an intro-type view, and starts either an ambient
 * loop or the final payoff zoom. When the view opens, it wires the main-menu button and the back
 * button, then resumes or prepares a payoff (through a blurred screenshot when a blur component
 * exists), or sends the player to the daily bonus. Pressing the button leads, after a short delay,
 * to a transition: the fairy flies off while the treetop pauses gradually. Only when both finish
 * is a screenshot taken and passed to the main-menu action. A timed lock tracks the daily reward
 * and copies its readiness into TimeHelper.
 */
using TelraTia.Extensions;
using JalriZa.Extensions;
using System;
using System.Collections.Generic;
using UnityEngine;

public class TreetopView : MainMenuTransitionView
{
   
   //////////////////////// CONSTANTS ////////////////////////////

   private static readonly List<string> INTRO_VIDEO_VIEWS = new List<string>()
   {
      "CHARTBOOST_INTRO_VIDEO",
      "INTRO",
      "NATIVE_MOVIE_PLAYER",
      "SPLASH"
   };
   
   /// <summary>
   /// These keys name the two ambient loops, both when they start and when OnDestroy stops them.
   /// </summary>
   private const string AMBIENT_BLEAK_KEY                   = "Bleak";
   private const string AMBIENT_SUNNY_KEY                   = "Sunny";
   private const string GO_TO_MAIN_MENU_ACTION              = "GO_TO_MAIN_MENU";
   private const float FAIRY_DELAY_TIME                     = 0.25f;
   private const string DAILY_BONUS_VIEW                    = "DAILY_BONUS";
   private const string DAILY_BONUS_ACTION                  = "GO_TO_DAILY_BONUS";
   private const string BUD_BLOOM_VIEW                      = "BUD_BLOOM";
   private const string DAILY_BONUS_VIEW_NAME               = "DailyBonusPopup";
   private const string TRANSITION_PREFAB_PATH              = "Prefabs/MainMenu/Transition/TransitionController";
   private const int RENDER_TEXTURE_WIDTH                   = 1024;
   private const int RENDER_TEXTURE_HEIGHT                  = 512;

   [Header("Treetop")]
   [SerializeField] protected TreetopEvolution        m_TreetopEvolution            = null;
   [SerializeField] protected TreetopController       m_TreetopController           = null;


   [Header("Fairy Paths")]
   [SerializeField] protected BezierPath              m_RightFairyPath              = null;
   [SerializeField] protected BezierPath              m_LeftFairyPath               = null;

   [Header("Buttons")]
   [SerializeField] private UIButton                  m_MainMenuButton              = null;

   [Header("SFX")]
   [SerializeField] private AudioClip                 m_FairyOut                    = null;
   [SerializeField] private AudioClip                 m_BranchPayoffJingle          = null;
   [SerializeField] private AudioClip                 m_GameCompleteJingle          = null;
   [SerializeField] private AudioClip                 m_FireworksSFX                = null;
   [SerializeField] private AudioClip                 m_Clap                        = null;

   // Ambient Sound Management
   [Header("Ambient SFX")]
   [SerializeField] private AudioClip                 m_BleakStart                  = null;
   [SerializeField] private AudioClip                 m_BleakLoop                   = null;
   [SerializeField] private AudioClip                 m_BleakEnd                    = null;
   [SerializeField] private AudioClip                 m_SunnyStart                  = null;
   [SerializeField] private AudioClip                 m_SunnyLoop                   = null;
   [SerializeField] private AudioClip                 m_SunnyEnd                    = null;

   // Transforms
   [Header("Final Payoff")]
   [SerializeField] private ZoomParallaxController    m_PayoffZoomController        = null;
   [SerializeField] private List<ParticleSystem>      m_FinalPayoffParticles        = null;
   [SerializeField] private Transform                 m_FairyGuidePayoffIdlePosition = null;

   // Transform used for smooth transition from Intros
   [Header("Intro Transition")]
   [SerializeField] private Renderer                  m_WhiteoutScreen              = null;

   // Blur Screen
   [Header("Blur Effect")]
   [SerializeField] private CameraScreenshot          m_BlurredScreenshot           = null;
   /// <summary>
   /// Looked up on the blurred-screenshot object only during a payoff that has an achievement. It
   /// stays null otherwise, which OnDestroy and OnBlurScreenshotTaken allow for.
   /// </summary>
   private RuntimeBlurChanger                         m_Blur                        = null;
   /// <summary>
   /// Holds the screenshot taken while the view is blurred, exposed through BlurTexture.
   /// </summary>
   private Texture                                    m_BlurTexture                 = null;

   /// <summary>
   /// One flag for each half of the outro. GoToMainMenu takes the screenshot only once both are
   /// true.
   /// </summary>
   private bool m_TreetopTransitionReady                        = false;
   private bool m_FairyTransitionReady                          = false;

   /// <summary>
   /// Drives the fade from the white screen when arriving from an intro-type view.
   /// </summary>
   private Timer m_IntroScreenTimer                             = new Timer(0.0f);
   /// <summary>
   /// Delays the transition by FAIRY_DELAY_TIME after the main-menu button is pressed.
   /// </summary>
   private Timer m_FairyOutroTimer                              = new Timer(0.0f);

   /// <summary>
   /// Sent with the main-menu action. It carries the outro screenshot under the LOADING_SCREEN_SHOT
   /// key.
   /// </summary>
   private Dictionary<string, object> m_MainMenuParameters      = new Dictionary<string, object>();

   // Daily Reward Reminder
   [Header("Daily Reward Timer")]
   [SerializeField] private CustomTimedLock m_TimedLock         = null;

   /// <summary>
   /// Set by SetRewardReady and cleared by Refresh.
   /// </summary>
   private bool m_RewardReady                                   = false;
   private string m_CurrentTimeRemaining                        = null;

   /// <summary>
   /// Stricter than the per-frame check in Update, which looks only at the lock. The reward also
   /// counts as ready only after the save manager has received internet time.
   /// </summary>
   public bool IsRewardReady { get { return m_TimedLock.IsUnlocked && SaveManager.Instance.HasReceivedInternetTime; } }

   public TreetopEvolution TreetopEvolution { get { return m_TreetopEvolution; } }
   public TreetopController TreetopController { get { return m_TreetopController; } }

   public Texture BlurTexture { get { return m_BlurTexture; } }

   protected override void Awake()
   {
      base.Awake();
      // Refresh runs first, so the reward state is known before anything else. The white screen
      // then starts fully transparent.
      Refresh();

      m_WhiteoutScreen.material.color = Color.clear;

      // Coming back here from the main menu by any action other than the treetop bonus starts an
      // upward transition from the prefab path, after first changing the UI display.
      if (!FlowManager.IsInstanceNull &&
           FlowManager.Instance.LastActiveViewKey == "MAIN_MENU" &&
           FlowManager.Instance.LastUsedActionKey != "GO_TO_TREETOP_BONUS")
      {
         DisplayUI(false, true, true);
         InitializeTransitionController(TRANSITION_PREFAB_PATH, BaseTransitionController.eTransitionDirection.UP);
      }
   }

   protected override void Start()
   {
      base.Start();
   }

   protected void Update()
   {
      // The time remaining is read before the pause check, so it stays current even while paused.
      // The timers and the reward check only run while unpaused.
      m_CurrentTimeRemaining = m_TimedLock.CurrentTimeRemaining;

      if (PauseManager.Instance.IsPaused)
      {
         return;
      }

      // Update the timers
      m_FairyOutroTimer.Update();
      m_IntroScreenTimer.Update();

      // Check if the Reward can be obtained
      if (m_TimedLock.IsUnlocked)
      {
         SetRewardReady();
      }
      else
      {
         TimeHelper.DailyRewardReady = false;
      }
   }

   protected override void OnDestroy()
   {
      base.OnDestroy();

      if (m_IntroScreenTimer != null)
      {
         // Unsubscribes the intro-timer handlers added in OnViewLoaded. Removing handlers that
         // were never added is harmless.
         m_IntroScreenTimer.m_OnUpdate -= OnScreenTimerUpdate;
         m_IntroScreenTimer.m_OnDone -= OnScreenTimerDone;
      }

      if (m_Blur != null)
      {
         m_Blur.enabled = false;
      }

      // The audio manager is only used if an instance still exists. Each ambient loop is stopped
      // only if it is playing.
      if (!AudioManager.IsInstanceNull)
      {
         if (AudioManager.Instance.IsLoopingSFXPlaying(AMBIENT_BLEAK_KEY))
         {
            AudioManager.Instance.StopLoopingSFX(AMBIENT_BLEAK_KEY, true);
         }

         if (AudioManager.Instance.IsLoopingSFXPlaying(AMBIENT_SUNNY_KEY))
         {
            AudioManager.Instance.StopLoopingSFX(AMBIENT_SUNNY_KEY, true);
         }
      }
   }

   public override void OnViewLoaded(Dictionary<string, object> parameters)
   {
      base.OnViewLoaded(parameters);

      // The evolution is initialized first, because the controller is built from its
      // ProgressionState.
      m_TreetopEvolution.Initialize();

      m_TreetopController.Initialize(m_TreetopEvolution.ProgressionState, false);

      // If the player has come from the Splash or Intro, there's a fade to the scene. 
      // We need to do something for the Fairy while this is happenening.
      if (INTRO_VIDEO_VIEWS.Contains(FlowManager.Instance.LastActiveViewKey))
      {
         // For arrivals from intro-type views, the white screen is shown fully opaque. The timer's
         // update and done handlers then fade it out over 1.25 seconds and hide it.
         m_IntroScreenTimer.m_OnUpdate += OnScreenTimerUpdate;
         m_IntroScreenTimer.m_OnDone += OnScreenTimerDone;

         m_WhiteoutScreen.material.color = Color.white;
         m_WhiteoutScreen.gameObject.SetActive(true);

         m_IntroScreenTimer.Start(1.25f);
      }

      // Outside a payoff, the menu music starts along with one ambient loop. A progression state
      // of 2 selects the sunny loop set, and any other value selects the bleak one.
      if (!PayoffController.IsInPayoff)
      {
         AudioManager.Instance.PlayMainMenuMusic();

         if (TreetopEvolution.ProgressionState != 2)
         {
            AudioManager.Instance.PlayLoopingSFX(AMBIENT_BLEAK_KEY, m_BleakStart, m_BleakLoop, m_BleakEnd, 1.0f, true);

         }
         else
         {
            AudioManager.Instance.PlayLoopingSFX(AMBIENT_SUNNY_KEY, m_SunnyStart, m_SunnyLoop, m_SunnyEnd, 1.0f, true);
         }
      }
      else if (AchievementManager.Instance.AreAllAchievementsEarned())
      {
         // During a payoff with every achievement earned, only the zoom controller is prepared; no
         // music or ambient loop starts here.
         m_PayoffZoomController.Initialize();
      }


   }

   protected override void OnViewOpened()
   {
      base.OnViewOpened();
      StoreExtensions.UpdateLockedItemCache();

      Refresh();

      m_FairyGuide.Initialize();

      // The button and the back button share one handler. The button subscription is removed when
      // the handler leaves the screen, and TriggerTransition clears all back-button handlers.
      m_MainMenuButton.ButtonFiredResponse += OnMainMenuButtonFired;
      FlowManager.Instance.OnBackButtonPressed += OnMainMenuButtonFired;

      // If still in Payoff
      if (PayoffController.IsInPayoff)
      {
         // For a payoff with an achievement, the fairy idles at the treetop's payoff position but
         // keeps its own z. The payoff then resumes either after blur, screenshot and unblur, or
         // at once when there is no blur component.
         if (PayoffController.PayoffAchievement != null)
         {
            ((TreetopFairyGuideBehaviour)m_FairyGuide).IdleAtPosition(m_TreetopController.GetFairyPayoffPosition() + new Vector3(0.0f, 0.0f, m_FairyGuide.transform.position.z), false);

            m_Blur = m_BlurredScreenshot.GetComponent<RuntimeBlurChanger>();

            if (m_Blur != null)
            {
               // The callback is assigned before Blur starts, so OnBlurComplete is already in
               // place when the blur finishes.
               m_Blur.m_BlurComplete = OnBlurComplete;
               m_Blur.Blur(0.0f);
            }
            else
            {
               ResumePayoff();
            }
         }
      }
      else
      {
         ((TreetopFairyGuideBehaviour)m_FairyGuide).MoveToNextIdle(false);
         // With no payoff running, the fairy moves to its next idle spot and the treetop is
         // unpaused.
         m_TreetopController.Pause(false);
      }

      DisplayUI(true, false, true);


      // A payoff without an achievement resumes right away. This skips both the daily bonus and
      // the marketing.
      if (PayoffController.IsInPayoff && PayoffController.PayoffAchievement == null)
      {
         ((TreetopFairyGuideBehaviour)m_FairyGuide).MoveToNextIdle(false);
         PayoffController.ResumePayoff();

      }
      else
      {
         // The daily bonus is only offered when coming from a splash screen
         // or from the treetop payoff, which does not trigger the Nav Out transition
         if (INTRO_VIDEO_VIEWS.Contains(FlowManager.Instance.LastActiveViewKey) ||
             FlowManager.Instance.LastUsedActionKey == "GO_TO_TREETOP_BONUS")
         {
            // Only Completed New Ftux
            if (SaveManager.Instance.HasCompletedNewFtux && IsRewardReady)
            {
               // The config value defaults to false when it is absent. When true, an interstitial
               // is preloaded before the daily bonus opens.
               if (ConfigurationManager.Instance.GetBoolValue("DailyBonusShowIncentivized", false))
               {
                  AdvertisementHelper.PreLoadInterstitial("Reward");
               }

               // Going to the daily bonus sends the fairy offscreen, and the return skips the
               // marketing below.
               FlowManager.Instance.TriggerAction(DAILY_BONUS_ACTION);

               ((TreetopFairyGuideBehaviour)m_FairyGuide).MoveOffscreen();
               return;
            }
         }

         // Reached only when the daily bonus was not triggered.
         m_MainMenuMarketing.ShowMainMenuMarketing();
      }
   }

   protected override void OnFocusGain()
   {
      base.OnFocusGain();

      // Refresh runs on every focus gain, so the reward state is current after a popup closes.
      Refresh();
      // We need to go back to where we were!
      if (FlowManager.Instance.LastActiveViewKey == BUD_BLOOM_VIEW && PayoffController.IsInPayoff)
      {
         PayoffController.ResumePayoff();
         m_TreetopController.Pause(false);
         m_TreetopController.PlayBirdParticle();
      }
      else if (FlowManager.Instance.LastActiveViewKey == DAILY_BONUS_VIEW)
      {
         ((TreetopFairyGuideBehaviour)m_FairyGuide).MoveToNextIdle(true);
      }
   }

   public void Refresh()
   {
      // Everything is cleared first. If the lock is missing, the reward therefore stays not ready.
      m_CurrentTimeRemaining = string.Empty;
      m_RewardReady = false;
      TimeHelper.DailyRewardReady = false;

      if (m_TimedLock != null)
      {
         m_TimedLock.Initialize(SaveManager.Instance.NextDailyRewardTime);
         m_CurrentTimeRemaining = m_TimedLock.CurrentTimeRemaining;

         // Readiness also requires a non-empty time string. An open lock that reports no
         // remaining-time text does not set the reward ready here.
         if (!string.IsNullOrEmpty(m_CurrentTimeRemaining) && m_TimedLock.IsUnlocked)
         {
            SetRewardReady();
         }
      }
   }

   public void TriggerEvolution()
   {
      // A pending evolution runs first and gets TriggerTransition as its completion callback. That
      // way the transition starts only when the evolution ends, and the fairy-out sound plays at
      // its start.
      if (m_TreetopEvolution != null && m_TreetopEvolution.HasEvolution)
      {
         m_TreetopEvolution.StartEvolution(TriggerTransition);
         AudioManager.Instance.PlaySFX(m_FairyOut);
      }
      else
      {
         TriggerTransition();
      }
   }

   public void StartBranchCompletePayoff()
   {
      // The jingle depends on the reward count. For example, 5 of 6 rewards plays the branch
      // jingle, while 6 of 6 plays the game-complete jingle.
      if (AchievementManager.Instance.GetNbRewardsEarned() < AchievementManager.Instance.GetTotalNbRewards())
      {
         AudioManager.Instance.PlayJingle(m_BranchPayoffJingle);
      }
      else
      {
         AudioManager.Instance.PlayJingle(m_GameCompleteJingle);
      }
      m_TreetopController.StartBranchCompletePayoff();
   }

   public void StartFinalPayoff()
   {
      // Start the alternative payoff sequence
      m_PayoffZoomController.StartSequence();

      AudioManager.Instance.PlaySFX(m_FireworksSFX);

      // Every particle system in the list plays, so the list must be assigned.
      foreach (ParticleSystem particle in m_FinalPayoffParticles)
      {
         particle.Play();
      }

      ((TreetopFairyGuideBehaviour)m_FairyGuide).IdleAtPosition(m_FairyGuidePayoffIdlePosition.position, false);
   }

   public void MoveFairyBackOnScreen()
   {
      ((TreetopFairyGuideBehaviour)m_FairyGuide).MoveToNextIdle(true);
   }

   #region Private Methods
   /// <summary>
   /// The base handling runs first. A null texture still triggers the main-menu action, just
   /// without the screenshot parameter.
   /// </summary>
   protected override void OnScreenshotTaken(Texture texture)
   {
      base.OnScreenshotTaken(texture);

      if (texture != null)
      {
         m_MainMenuParameters.Add("LOADING_SCREEN_SHOT", texture);
      }

      FlowManager.Instance.TriggerAction(GO_TO_MAIN_MENU_ACTION, m_MainMenuParameters);
   }

   private void SetRewardReady()
   {
      m_RewardReady = true;
      TimeHelper.DailyRewardReady = true;
   }

   private void TriggerTransition()
   {
      // Clearing the back-button handlers stops a back press from starting the outro a second
      // time.
      FlowManager.Instance.OnBackButtonPressed = null;

      ((TreetopFairyGuideBehaviour)m_FairyGuide).MoveOffscreen(OnFairyTransitionReady);

      // The fairy's flight and a 0.5-second gradual treetop pause run side by side. Each one
      // reports to its own ready callback, and the screenshot waits for both.
      DisplayUI(false, false, true);

      this.StartStoppableCoroutine(m_TreetopController.GradualPause(0.5f, OnTreetopTransitionReady), true);
   }

   private void OnMainMenuButtonFired()
   {
      // During a payoff, or while the daily bonus popup is the current view, a press does not
      // leave the screen. It only resumes the payoff, and only when every achievement has been
      // earned.
      if (PayoffController.IsInPayoff || FlowManager.Instance.CurrentView.name == DAILY_BONUS_VIEW_NAME)
      {
         if (AchievementManager.Instance.AreAllAchievementsEarned())
         {
            ResumePayoff();
         }

         return;
      }

      Refresh();

      // The button handler is unsubscribed before anything else, so further button presses cannot
      // trigger the outro again.
      m_MainMenuButton.ButtonFiredResponse -= OnMainMenuButtonFired;
      AudioManager.Instance.PlaySFX(m_Clap);

      // Hide the MM Button
      m_MainMenuButton.SetActive(false);

      if (m_IntroScreenTimer != null && m_IntroScreenTimer.IsStarted)
      {
         // A white-screen fade that is still running is stopped so it does not overlap the outro.
         m_IntroScreenTimer.Stop();
      }

      FairyGuideTouchHint movingTouch = GetComponentInChildren<FairyGuideTouchHint>();

      if (movingTouch != null)
      {
         movingTouch.PlayTouchRipple();
      }

      if (m_FairyOutroTimer != null)
      {
         // Assigning the handler instead of adding it leaves exactly one handler on the timer. The
         // transition then starts 0.25 seconds later.
         m_FairyOutroTimer.m_OnDone = TriggerTransition;
         m_FairyOutroTimer.Start(FAIRY_DELAY_TIME);
      }
      else
      {
         TriggerTransition();
      }
   }

   private void OnBlurComplete()
   {
      // Called when the blur finishes. It captures the blurred view before it is unblurred.
      m_BlurredScreenshot.TakeScreenshot(OnBlurScreenshotTaken);
   }

   private void OnBlurScreenshotTaken(Texture texture)
   {
      // The blurred texture is stored before unblurring, so BlurTexture keeps the blurred image
      // afterwards.
      m_BlurTexture = texture;

      if (m_Blur != null)
      {
         m_Blur.UnBlur(0.0f);
      }

      ResumePayoff();
   }

   private void ResumePayoff()
   {
      // Touch handling is switched off before the payoff resumes.
      TouchManager.Instance.IsHandlingTouches = false;
      PayoffController.ResumePayoff();
   }

   private void OnTreetopTransitionReady()
   {
      m_TreetopTransitionReady = true;
      GoToMainMenu();
   }

   private void OnFairyTransitionReady()
   {
      m_FairyTransitionReady = true;
      GoToMainMenu();
   }

   private void GoToMainMenu()
   {
      // For example, if the fairy reports first, its flag is true and the treetop's is false, so
      // nothing happens. When the treetop then reports, both are true and the screenshot is taken
      // once.
      if (m_TreetopTransitionReady && m_FairyTransitionReady)
      {
         TakeScreenshot();
      }
   }

   // White screen to Normal
   private void OnScreenTimerUpdate()
   {
      // The eased value is driven by the inverted timer ratio, which runs from 1 at the start of
      // the timer to 0 at the end. Only the alpha of the white _Color changes.
      float alpha = InterpolateValue.CircOut(1.0f - m_IntroScreenTimer.Ratio, 1.0f, 0.0f);
      m_WhiteoutScreen.material.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, alpha));
   }

   private void OnScreenTimerDone()
   {
      // One last update applies the final alpha before the white screen is hidden.
      OnScreenTimerUpdate();
      m_WhiteoutScreen.gameObject.SetActive(false);
   }
   #endregion
}
