using UnityEngine;
using TelraTia.Animation;
using TelraTia.Events;
using TelraTia.Extensions;
using TelraTia.Random;
using TelraTia.Voiceovers;
using ChartboostSDK;
using JalriZa.Extensions;
using System.Collections.Generic;

/// <summary>
/// Drives one ride: owns the current biome and its level components, advances them each frame, and
/// hands control to the payoff after a breakaway. Biomes are swapped through the transitionner,
/// which destroys the old one and re-runs Initialize for the next.
/// </summary>
public class GameSceneView : View, ITieredOptimization
{
  private const string CONFIG_KEY_MAX_DISTANCE_TO_COVER_FORMAT = "DistanceToCoverPerBiome_{0}";              // Base key used to get the particular biome max distance
  private const float DEFAULT_MAX_DISTANCE_TO_COVER = 2500.0f;                                               // Default

  public const string PARAM_KEY_RIDE_DEFINITION = "RideDefinition";                                   // Param Keys
  private const float BREAKAWAY_TIME = 0.5f;                                                          // Time it takes for the player to complete the last segment
  private const float PAYOFF_FADE_WEATHER_TIME = 0.25f;                                               // Time to finish weather for payoff
  private const float CHARACTER_BIO_START_DELAY = 2.0f;                                               // Time to wait before playing the first Bio if speedburst or lowenergy

  public const string EVENT_RUN_START = "EventRunStart";

  // Assets
  [SerializeField]
  private ResourceAssetLoader.Loader m_BiomeLoader;

  [Header("Level Components")]
  [SerializeField]
  private TerrainGenerator m_Terrain;
  private Biome m_CurrentBiome;
  private BiomeSegmentManager m_SegmentManager;
  [SerializeField]
  private SegmentSequencerContext m_Sequencer;
  [SerializeField]
  private PathGenerator m_Path;
  [SerializeField]
  private PlayerController m_Player;
  [SerializeField]
  private WeatherController m_Weather;
  [SerializeField]
  private AmbienceController m_Ambience;
  [SerializeField]
  private RideCamera m_Camera;
  [SerializeField]
  private BiomeTransitionner m_Transitionner;
  [SerializeField]
  private InGameTrophyController m_TrophyController;
  [SerializeField]
  private ExtraGuardianSpawner m_ExtraGuardianSpawner;
  [SerializeField]
  private Renderer m_PathDebris;
  [Header("Dust Particles")]
  [SerializeField]
  private List<ParticleSystem> m_PathDusts = new List<ParticleSystem>();

  [Header("Scene Limits")]
  [SerializeField]
  private Transform m_RepoolingLimit;               // Local X where the Paths, Batching Anchors at left are allowed to be repooled/destroyed

  [Header("Pause")]
  [SerializeField]
  private GameScenePause m_GameScenePause;

  [Header("Ride Intro")]
  [SerializeField] private RideIntroContext m_RideIntro;

  [Header("SpeedBurst")]
  [SerializeField] private SpeedBurstContext m_SpeedBurst;

  [SerializeField] private LowEnergySequence m_LowEnergy;

  [SerializeField] private WidescreenBars m_WideScreenBars;

  /// <summary>
  /// -1 means the intro biome has not been served yet; NextBiome turns it into 0 and returns the
  /// starting biome instead of indexing the ride's order.
  /// </summary>
  private int m_BiomeEncounterCount = -1;
  private RideDefinition m_CurrentRide;

  private Dictionary<eBiomeId, int> m_EncounterCountByBiome = new Dictionary<eBiomeId, int>();
  private Dictionary<string, float> m_DistanceToCoverByBiome;

  // Runtime
  private bool m_IsWaitingForRespawn;

  private Timer m_BreakawayTimer = new Timer(0.0f);
  private bool m_IsBreakaway;

  private System.Action m_OnFocusGainingSequence;

  //Character bio timer
  private Timer m_CharacterBioStartTimer = new Timer(CHARACTER_BIO_START_DELAY);

  #region Accessors
  public Biome Biome { get { return m_CurrentBiome; } }
  public TerrainGenerator Terrain { get { return m_Terrain; } }
  public SegmentSequencerContext SegmentSequencer { get { return m_Sequencer; } }
  public WeatherController Weather { get { return m_Weather; } }
  public PlayerController Player { get { return m_Player; } }
  public PlayerContext PlayerContext { get { return m_Player.Context; } }
  public eCharacterId CharacterId { get { return m_CurrentRide.CharacterId; } }
  public InGameTrophyController TrophyController { get { return m_TrophyController; } }
  public System.Action OnFocusGainingSequence { get { return m_OnFocusGainingSequence; } set { m_OnFocusGainingSequence = value; } }
  /// <summary>
  /// Read after NextBiome has incremented the count, so the first ordered biome reads 0. While the
  /// intro biome is loaded this gives -1.
  /// </summary>
  public int ZeroIndexedNbBiomesEncountered { get { return m_BiomeEncounterCount - 1; } }
  #endregion

  protected override void Awake() {
    base.Awake();

    // Set the MainCamera initially off, so the UI Camera is used for initialization purposes
    CameraManager.Instance.MainCamera.enabled = false;

    // Subscribed once here and removed in OnViewClosed; the timer fires the run-start voiceover
    // after the speedburst or low-energy sequence.
    m_CharacterBioStartTimer.m_OnDone += PlayBioVo;
  }

  protected void Update() {
    if(PauseManager.Instance.IsPaused) {
      return;
    }

    // Ticks before the biome check so the delayed bio voiceover still fires while no biome is
    // loaded.
    m_CharacterBioStartTimer.Update();

    if(m_CurrentBiome == null) {
      return;
    }

    // Per-frame shared values are cleared before any movement so listeners never read the previous
    // frame.
    FrameUpdateVariables.FrameClear();

    // During respawn the level is frozen, but the camera and movement listeners keep running so
    // the view stays responsive.
    if(m_IsWaitingForRespawn) {
      // Level has stopped moving, only update Camera
      m_Camera.UpdateCamera();
      FrameUpdateVariables.UpdateMovementListeners();
    }
    else {
      // Speeds and path progress are computed first in every moving frame; breakaway and normal
      // play both depend on them.
      CreateMovement();

      if(m_IsBreakaway) {
        BreakawayUpdate();
        m_BreakawayTimer.Update();
      }
      else {
        PlayUpdate();
      }
    }
  }

  protected override void OnDestroy() {
    base.OnDestroy();

    m_Weather.Clean();
    m_Sequencer.Clean();
    // Runs after the weather and sequencer are cleaned, so biome components are destroyed last.
    DestroyBiome();
  }

  #region View

  public override void OnViewLoaded(Dictionary<string, object> parameters) {
    base.OnViewLoaded(parameters);
    // Applied before any initialization so low-end tiers remove dust and debris before the first
    // biome sets their colors and materials.
    this.Optimize();

    // Assign the ride definition in param or the first listed
    if(parameters.ContainsKey(PARAM_KEY_RIDE_DEFINITION) && parameters[PARAM_KEY_RIDE_DEFINITION] is RideDefinition) {
      m_CurrentRide = (RideDefinition)parameters[PARAM_KEY_RIDE_DEFINITION];
      // A ride passed in while a payoff is running is the return path from the payoff, so the
      // payoff resumes instead of a fresh start.
      if(PayoffController.IsInPayoff) {
        PayoffController.ResumePayoff();
      }
    }
    else if(!SaveManager.Instance.HasCompletedNewFtux) {
      m_CurrentRide = GetFtuxRideDefinition( );
    }
    else {
      m_CurrentRide = RideDefinition.CreateRide(eCharacterId.LILY, new CharacterData(eCharacterId.LILY), null);
    }

    // Both must be set before Initialize, which builds path and scenery that repool against this
    // limit.
    PathItem.RepoolingLimit = m_RepoolingLimit;
    BaseSceneryManager<BatchingAnchor, PropBatchController>.RepoolingLimit = m_RepoolingLimit;

    GameEvents.Register(GameEvent.OnRespawnRequired, this);
    GameEvents.Register(GameEvent.OnRespawned, this);
    GameEvents.Register(GameEvent.OnBreakAwayInitiated, this);

    // On first level, spawn biome at position 0
    m_BiomeEncounterCount = m_CurrentRide.ShowIntroBiome ? -1 : 0;

    // Create biome segment manager
    m_SegmentManager = new BiomeSegmentManager(m_Weather);

    // Initialize the components that will be kept between each level
    Initialize(OnFirstTimeInitialization);
  }

  protected override void OnViewOpened() {
    base.OnViewOpened();

    Chartboost.didDisplayInterstitial += OnChartboostDisplayInterstitial;
    Telemetry.Run_Started();

    m_GameScenePause.Initialize(this);
    m_RideIntro.StartIntro(m_CurrentRide.IsFTUX, OnRideIntroComplete);
  }

  protected override void OnFocusGain() {
    base.OnFocusGain();

    // Removed before adding so repeated focus gains never register the handler twice.
    Chartboost.didDisplayInterstitial -= OnChartboostDisplayInterstitial;
    Chartboost.didDisplayInterstitial += OnChartboostDisplayInterstitial;
  }

  protected override void OnFocusLost() {
    base.OnFocusLost();

    Chartboost.didDisplayInterstitial -= OnChartboostDisplayInterstitial;
  }

  protected override void OnViewClosed() {
    base.OnViewClosed();

    FrameUpdateVariables.Clear();

    // Kill listeners if the view does not get destroyed properly
    if(m_Transitionner != null) {
      m_Transitionner.EndCurrentBiome -= DestroyBiome;
      m_Transitionner.StartNextBiome -= Initialize;
    }

    GameEvents.Unregister(GameEvent.OnRespawnRequired, this);
    GameEvents.Unregister(GameEvent.OnRespawned, this);
    GameEvents.Unregister(GameEvent.OnBreakAwayInitiated, this);

    // The camera may already be gone during scene teardown, so both the singleton and the camera
    // are checked.
    if(!CameraManager.IsInstanceNull && CameraManager.Instance.MainCamera != null) {
      CameraManager.Instance.MainCamera.enabled = true;
    }
    Chartboost.didDisplayInterstitial -= OnChartboostDisplayInterstitial;

    //Remove the character bio timer listener
    m_CharacterBioStartTimer.m_OnDone -= PlayBioVo;

    //Music Clean up
    if(!AudioManager.IsInstanceNull) {
      AudioManager.Instance.StopInGameMusic();
    }

    VoiceoverManager.Instance.Stop();
  }

  protected override void StartFocusGainingSequence() {
    base.StartFocusGainingSequence();

    if(PayoffController.IsInPayoff) {
      PayoffController.ResumePayoff();
    }
    else if(m_OnFocusGainingSequence != null) {
      m_OnFocusGainingSequence.Invoke();
    }
  }
  #endregion

  #region Biomes and Initialize

  /// <summary>
  /// Initialize the current level
  /// </summary>
  protected void Initialize() {
    // Parameterless overload so it can be subscribed to the transitionner's StartNextBiome.
    Initialize(null);
  }

  /// <summary>
  /// Initialize the current level differentiating the first time initialization
  /// </summary>
  protected void Initialize(System.Action onFirstTimeInitialize) {
    // Reset Frame Variables
    FrameUpdateVariables.Initialize();

    // Load biome
    LoadBiome(NextBiome());

    // Will break after load biome if there's no biome
    if(m_CurrentBiome == null) {
      // A biome prefab without a Biome component leaves m_CurrentBiome null; everything below
      // dereferences it.
      return;
    }

    float nextSegmentDistanceToCover = GetBiomeLength(m_CurrentBiome.Id.ToString());

    // Initialize Terrain, Sequencer, Path, Player and MPB
    m_Terrain.Initialize(m_CurrentBiome.Topography, m_CurrentBiome.TerrainMaterial, m_CurrentBiome.MaxHeightPerChannel, m_CurrentBiome.MaxDepthPerChannel);
    m_Sequencer.Initialize(m_CurrentRide, m_Path, m_Player.Context ,m_SegmentManager, m_CurrentBiome.Id.ToString(), nextSegmentDistanceToCover);
    // The path needs the initialized terrain, and the player is placed on the position the path
    // returns, so this order is fixed.
    Vector3 pathAposPosition = m_Path.Initialize(m_Terrain, m_CurrentBiome.DeviationValues);
    m_Player.Initialize(m_CurrentRide, pathAposPosition);
    m_CurrentBiome.InitializeComponents(m_Terrain);
    m_Camera.Initialize(m_Player);
    if(m_ExtraGuardianSpawner != null) {
      m_ExtraGuardianSpawner.Initialize(m_CurrentRide.CharacterId);
    }
    SetDustColorToPath();

    m_Weather.Initialize(m_CurrentBiome.WeatherValues, nextSegmentDistanceToCover);
    m_Ambience.Initialize(m_CurrentBiome.Id.ToString(), m_Weather);

    // Extra Initializes for First Time
    if(onFirstTimeInitialize != null) {
      // Only on the very first level; its transitionner subscriptions must not be added again on
      // later biomes.
      onFirstTimeInitialize.Invoke();
    }

    // Run components' first time post initialize (mostly for scenery generation)
    m_Path.PostInitialize();
    m_Terrain.PostInitialize();

    //Music
    AudioManager.Instance.PlayInGameMusic();
  }

  /// <summary>
  /// First time initializations... Most stuff that only happens inside the app
  /// </summary>
  protected void OnFirstTimeInitialization() {
    m_Weather.StartWeather(immediate: true);

    // Initialize Transitionner
    m_Transitionner.Initialize(m_Weather);
    m_Transitionner.EndCurrentBiome += DestroyBiome;
    m_Transitionner.StartNextBiome += Initialize;

    // Initialize happiness change
    m_TrophyController.Initialize();

    // Initialize ride intro

    m_RideIntro.Initialize(m_CurrentRide.CharacterData);
    m_SpeedBurst.Initialize(m_CurrentRide.CharacterData);
    m_LowEnergy.Initialize(m_CurrentRide.CharacterId, m_CurrentRide.CharacterData);
    m_WideScreenBars.Initialize(m_CurrentRide.IsFTUX);

    FrameUpdateVariables.FirstTimeInitialize();
  }

  /// <summary>
  /// Sets the color of the dust to the path.
  /// </summary>
  private void SetDustColorToPath() {
    for(int i = 0; i < m_PathDusts.Count; i++) {
      var main = m_PathDusts[i].main;
      main.startColor = m_CurrentBiome.PathDustColor;
    }

    if(m_PathDebris != null) {
      // Each biome gets its own material copy; DestroyBiome destroys it, so the shared biome asset
      // is never destroyed.
      m_PathDebris.sharedMaterial = Object.Instantiate(m_CurrentBiome.PathDebrisMaterial);
    }
  }

  /// <summary>
  /// Destroy all the assets relevant to the current biome
  /// </summary>
  private void DestroyBiome() {
    m_Terrain.CleanMaterial();

    // Debris may have been removed by the low-end optimization, hence the null checks.
    if(m_PathDebris != null && m_PathDebris.sharedMaterial != null) {
      Destroy(m_PathDebris.sharedMaterial);
      m_PathDebris.sharedMaterial = null;
    }

    if(m_CurrentBiome != null) {
      m_CurrentBiome.DestroyComponents();
      Destroy(m_CurrentBiome.gameObject);
      m_CurrentBiome = null;
    }
  }

  /// <summary>
  /// Loads the current biome
  /// </summary>
  private void LoadBiome(eBiomeId biomeId) {
    GameObject biomeObject = m_BiomeLoader.LoadAndAssignAssetAsChildren(biomeId.ToString().EnumToAssetName(), m_BiomeLoader.transform);
    m_CurrentBiome = biomeObject.GetComponent<Biome>();

    if(m_CurrentBiome == null) {
      Destroy(biomeObject);
      return;
    }

    FrameUpdateVariables.CurrentBiomeId = m_CurrentBiome.Id;

    // Counts how many times each biome was visited; the first visit passes 1 to Biome.Initialize.
    if(!m_EncounterCountByBiome.ContainsKey(biomeId)) {
      m_EncounterCountByBiome.Add(biomeId, 0);
    }

    m_EncounterCountByBiome[biomeId]++;
    m_CurrentBiome.Initialize(m_EncounterCountByBiome[biomeId]);

    m_SegmentManager.Initialize(m_CurrentBiome, GetBiomeSegmentFrequencies(), m_ExtraGuardianSpawner);
  }

  /// <summary>
  /// Returns the next biome id using the Ride Definition
  /// </summary>
  /// <returns>The next biome.</returns>
  private eBiomeId NextBiome() {
    // Only the first call after an intro-enabled load takes this branch.
    if(m_BiomeEncounterCount < 0) {
      m_BiomeEncounterCount = 0;
      return RideDefinition.STARTING_BIOME;
    }

    // Cycles the ride's order. With 3 entries, counts 0,1,2,3 give indices 0,1,2,0. An empty order
    // would divide by zero.
    int nextBiomeOrderIndex = m_BiomeEncounterCount % m_CurrentRide.BiomeEncounterOrder.Count;
    m_BiomeEncounterCount++;

    return m_CurrentRide.BiomeEncounterOrder[nextBiomeOrderIndex];
  }

  /// <summary>
  /// Gets the biome segment frequencies depending on the character biome encounters
  /// </summary>
  /// <returns>The biome segment frequencies.</returns>
  private SegmentFrequencies GetBiomeSegmentFrequencies() {
    SegmentFrequencies biomeSegFreq = SegmentSequencerManager.Instance.GetSegmentFrequencies(CharacterId,  ZeroIndexedNbBiomesEncountered);

    return biomeSegFreq;
  }

  /// <summary>
  /// Returns the distance to cover for the received biome.
  /// </summary>
  /// <returns>The biome length.</returns>
  /// <param name="currentBiomeId">Biome identifier.</param>
  private float GetBiomeLength(string currentBiomeId) {
    // Built lazily once per view: one config lookup per biome, falling back to 2500 when the key
    // is absent.
    if(m_DistanceToCoverByBiome == null) {
      m_DistanceToCoverByBiome = new Dictionary<string, float>();
      foreach(eBiomeId biome in eBiomeId.ALL) {
        if(!m_DistanceToCoverByBiome.ContainsKey(biome.ToString())) {
          float value = ConfigurationManager.Instance.GetFloatValue(string.Format(CONFIG_KEY_MAX_DISTANCE_TO_COVER_FORMAT, biome.ToString()), DEFAULT_MAX_DISTANCE_TO_COVER);
          m_DistanceToCoverByBiome.Add(biome.ToString(), value);
        }
      }
    }

    if(m_DistanceToCoverByBiome.ContainsKey(currentBiomeId)) {
      return m_DistanceToCoverByBiome[currentBiomeId];
    }

    // Ids not in the enum still get the default length.
    return DEFAULT_MAX_DISTANCE_TO_COVER;
  }
  #endregion

  #region Movements
  /// <summary>
  /// Centralize all movements (move player, path)
  /// </summary>
  private void CreateMovement() {
    // First stuff to be updated, before any position is calculated
    m_Player.UpdateSpeed();
    if(m_ExtraGuardianSpawner != null) {
      m_ExtraGuardianSpawner.UpdateSpeed();
    }
    m_Path.MoveAlongPath();
  }

  private void PlayUpdate() {
    // Move all Scene's components
    MoveLevel();

    // Update Player position after everything is set
    FrameUpdateVariables.UpdateMovementListeners();

    // Spawn scenery after everything had been moved and repooled
    SpawnNextLevelPortion();

    m_TrophyController.UpdateTrophyProgress(); 
  }

  /// <summary>
  /// Moves all the level components
  /// </summary>
  private void MoveLevel() {
    m_Weather.UpdatePosition();
    m_CurrentBiome.UpdateComponents();
    m_Player.UpdatePlayer();
    if(m_ExtraGuardianSpawner != null) {
        m_ExtraGuardianSpawner.UpdatePosition();
    }
    m_Camera.UpdateCamera();
    m_Ambience.UpdateParticles();
  }

  /// <summary>
  /// Manages level portion creation (path - terrain - scenery)
  /// </summary>
  private void SpawnNextLevelPortion() {
    // Path extension runs after all movement and repooling so new segments attach to the current
    // positions.
    bool shouldConsolidateScenery = m_Path.ExtendPath();

    // Only consolidate the scenery if a Path Segment is spawned
    m_Terrain.RecenterTerrain(shouldConsolidateScenery);
    m_CurrentBiome.ConsolidateScenery();
  }

  /// <summary>
  /// Start breakaway from the last segment - Player keeps moving for a bit before transition
  /// </summary>
  private void StartMovingPlayer() {
    m_IsBreakaway = true;
    // Assigned rather than added so repeated breakaways keep a single callback.
    m_BreakawayTimer.m_OnDone = OnBreakawayDone;
    m_BreakawayTimer.Start(BREAKAWAY_TIME);
  }

  private void BreakawayUpdate() {
    // When breaking away, only move the Player
    m_Player.UpdatePlayer();
    if(m_ExtraGuardianSpawner != null) {
      m_ExtraGuardianSpawner.UpdatePosition();
    }
    FrameUpdateVariables.UpdateMovementListeners();
  }

  private void OnBreakawayDone() {
    PayoffController.ResumePayoff();
  }
  #endregion

  /// <summary>
  /// Event called when Chartboost displays an interstitial
  /// We take advantage to trigger the pause menu here and avoid opening Chartboost over the pause menu
  /// </summary>
  /// <param name="location">Location.</param>
  private void OnChartboostDisplayInterstitial(CBLocation location) {
    m_GameScenePause.TriggerPauseMenu();
  }

  /// <summary>
  /// Speedburst takes precedence over low energy; only one post-intro sequence runs before the UI
  /// appears.
  /// </summary>
  private void OnRideIntroComplete() {
    if(m_SpeedBurst.ActivateSpeedBurst) {
      m_SpeedBurst.StartSequence(OnPostRideIntroComplete);
    }else if (m_LowEnergy.ActivateLowEnergy) {
      m_LowEnergy.StartSequence(OnPostRideIntroComplete);
    }else{
      OnPostRideIntroComplete();
    }
  }

  private void OnPostRideIntroComplete() {
    m_WideScreenBars.ShowUI();
    // When a sequence with a voiceover ran, the bio waits its 2 second delay so the voiceovers do
    // not overlap.
    if( m_SpeedBurst.PlayedVo || m_LowEnergy.ActivateLowEnergy ) {
      m_CharacterBioStartTimer.Start();
    }else{
      PlayBioVo();
    }
  }

  private void PlayBioVo () {
    NotifyObservers(VoiceoverEventHandler.BuildParameters(EVENT_RUN_START, m_CurrentRide, null, null));
  }

  #region Tier Optimizations
  /// <summary>
  /// Called from Tiered Optimization Manager when an optimization is needed
  /// </summary>
  public virtual void HighEndOptimization() {
    // Do nothing
  }

  public virtual void MidEndOptimization() {
    // Do nothing
  }

  /// <summary>
  /// Destroys dust and debris objects; later calls to SetDustColorToPath loop over an empty list
  /// and skip the null debris.
  /// </summary>
  public virtual void LowEndOptimization() {
    // Destroy the path debris
    for(int i = 0; i < m_PathDusts.Count; i++) {
      Destroy(m_PathDusts[i].gameObject);
    }
    m_PathDusts.Clear();
    if(m_PathDebris != null) {
      Destroy(m_PathDebris.gameObject);
      m_PathDebris = null;
    }
    m_Player.RunningVFX.Clear();
  }

  public virtual void LowEndAndroidOptimization() {
    LowEndOptimization();
  }
  #endregion

  /// <summary>
  /// Events called when the player triggers a breakaway
  /// </summary>
  private void OnBreakAwayInitiated(object sender, params object[] args) {
    // Weather fades over 0.25s while the player runs the 0.5s breakaway, so it is gone before the
    // payoff resumes.
    m_Weather.ClearWeather(PAYOFF_FADE_WEATHER_TIME);

    StartMovingPlayer();
    m_Player.Context.PlayPayoffPetals();
  }

  /// <summary>
  /// Gets the ride definition for the FTUX.
  /// </summary>
  /// <returns>The ride definition for the FTUX.</returns>
  private RideDefinition GetFtuxRideDefinition( ) {
    eCharacterId ftuxCharacterId = eCharacterId.LILY;
    RideDefinition ftuxRide = null;

    //If the user is relaunching the app after he quit the Ftux with the old save
    if(SaveManager.Instance.UserType == "1.0") {
      //We select the character with the most rewards earned
      int nbOfAchievementsEarned = 0;
      int maxNumberAchievements = 0;
      foreach(eCharacterId characterId in eCharacterId.ALL) {
        //We only look at the characters that are avaible to play and not locked behind ads
        if(!characterId.IsItemLocked()) {
          nbOfAchievementsEarned = AchievementManager.Instance.GetNbRewardsEarned(characterId);
          if(nbOfAchievementsEarned >= maxNumberAchievements) {
            ftuxCharacterId = characterId;
            maxNumberAchievements = nbOfAchievementsEarned;
          }
        }
      }

      ftuxRide = RideDefinition.CreateRide(ftuxCharacterId, new CharacterData(ftuxCharacterId), null);
    } else {
      // New saves take the first unlocked character and remember it as the FTUX character; Lily
      // stays if every one is locked.
      foreach(eCharacterId characterId in eCharacterId.ALL) {
        //We only look at the characters that are avaible to play and not locked behind ads
        if(!characterId.IsItemLocked()) {
          ftuxCharacterId = characterId;
          SaveManager.Instance.FtuxCharacter = (string)ftuxCharacterId;
          break;
        }
      }

      ftuxRide = RideDefinition.CreateRide(ftuxCharacterId, new CharacterData(ftuxCharacterId), null);
    }

    return ftuxRide;
  }

  /// <summary>
  /// Callback for player respawn
  /// </summary>
  private void OnRespawnRequired(object sender, params object[] args) {
    m_IsWaitingForRespawn = true;
  }

  /// <summary>
  /// Callback for player respawn
  /// </summary>
  private void OnRespawned(object sender, params object[] args) {
    m_IsWaitingForRespawn = false;
  }
}
