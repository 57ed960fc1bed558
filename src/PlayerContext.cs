using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rider's ride: speed and its states (running, respawning, out of hearts, failed or
/// successful run), hearts, what the rider hits or collects, the powerup, and the end of the run
/// (results recorded, payoff started). The player controller advances it in UpdateContext, once
/// per ride frame.
/// </summary>
public class PlayerContext : Context
{
    #region Constants
    private const string CONFIG_KEY_MAX_SPEED = "MaxSpeed";
    private const float DEFAULT_MAX_SPEED = 15f;
    private const string CONFIG_KEY_START_SPEED = "StartSpeed";
    private const float DEFAULT_START_SPEED = 4f;
    private const string CONFIG_KEY_ACCELERATION = "Acceleration";
    private const float DEFAULT_ACCELERATION = 3f;
    private const string CONFIG_KEY_HILL_SLIDE_SPEED_MULTIPLIER = "HillSlideSpeedMultiplier";
    private const float DEFAULT_HILL_SLIDE_SPEED_MULTIPLIER = 1.3f;
    private const string CONFIG_KEY_HIT_SPEED_RATIO = "ObstacleHitSpeedRatio";
    private const float DEFAULT_HIT_SPEED_RATIO = 0.5f;

    /// <summary>
    /// Deceleration of a rider coming to a stop, in m/s².
    /// </summary>
    public const float STOPPING_DECELERATION = 20f;

    /// <summary>
    /// After a hit the rider cannot be hit again for this long (the length of the blink).
    /// </summary>
    private const float HIT_RECOVERY_TIME = 1f;
    #endregion

    #region Serialized Variables
    [Header("HUD")]
    [SerializeField] private HealthUIController m_HealthUI;
    [SerializeField] private PetalUIController m_PetalUI;
    [SerializeField] private InGameEmberUI m_EmberUI;
    [SerializeField] private PowerupUIController m_PowerupUI;

    [Header("Generators")]
    [SerializeField] private PetalGenerator m_PetalGenerator;
    [SerializeField] private EmberGenerator m_EmberGenerator;
    [SerializeField] private ObstacleGenerator m_ObstacleGenerator;

    [Header("Effects")]
    [SerializeField] private PlayerSFXController m_PlayerSFXController;
    /// <summary>
    /// Where pickup effects play; the rider's transform when not set.
    /// </summary>
    [SerializeField] private Transform m_EffectAnchor;
    #endregion

    #region Private Variables
    private RideDefinition m_RideDefinition;
    private InGameCharacterBehaviour m_CharacterBehaviour;
    private TimeBasedPowerupContext m_PowerupContext;

    private float m_BaseMaxSpeed = DEFAULT_MAX_SPEED;
    private float m_StartSpeed = DEFAULT_START_SPEED;
    private float m_Acceleration = DEFAULT_ACCELERATION;
    private float m_HillSlideSpeedMultiplier = DEFAULT_HILL_SLIDE_SPEED_MULTIPLIER;
    private float m_HitSpeedRatio = DEFAULT_HIT_SPEED_RATIO;

    private bool m_IsSliding;
    private bool m_IgnoreMinSpeed = true;
    private bool m_IsRespawning;
    private bool m_IsInvincible;
    private float m_HitRecoveryTime;
    private bool m_FailedDuringHillslide;
    #endregion

    #region Properties/Accessors
    public RideDefinition RideDefinition { get { return m_RideDefinition; } }
    public InGameCharacterBehaviour CharacterBehaviour { get { return m_CharacterBehaviour; } }
    public PlayerSFXController PlayerSFXController { get { return m_PlayerSFXController; } }
    public HealthUIController HealthUI { get { return m_HealthUI; } }
    public TimeBasedPowerupContext PowerupContext { get { return m_PowerupContext; } }

    public bool IsPowerupActive { get { return m_PowerupContext != null && m_PowerupContext.IsActive; } }

    public int PlayerHealth { get { return m_HealthUI != null ? m_HealthUI.CurrentHealth : 0; } }

    /// <summary>
    /// The top speed without hill sliding.
    /// </summary>
    public float BaseMaxSpeed { get { return m_BaseMaxSpeed; } }

    /// <summary>
    /// The top speed now: sliding down a hill raises it.
    /// </summary>
    public float MaxSpeed { get { return m_IsSliding ? m_BaseMaxSpeed * m_HillSlideSpeedMultiplier : m_BaseMaxSpeed; } }

    /// <summary>
    /// Top speed over the base top speed: movements that follow speed are scaled by it.
    /// </summary>
    public float MaxSpeedScale { get { return MaxSpeed / m_BaseMaxSpeed; } }

    /// <summary>
    /// Speed over top speed, from 0 to 1.
    /// </summary>
    public float CurrentSpeedRatio { get { return MaxSpeed > 0f ? Mathf.Clamp01(FrameUpdateVariables.Speed / MaxSpeed) : 0f; } }

    public bool IsInTopSpeedState
    {
        get { return m_CurrentState is PlayerAccelerationState && FrameUpdateVariables.Speed >= MaxSpeed; }
    }

    public float Acceleration { get { return m_Acceleration; } }

    /// <summary>
    /// Set for the one frame where the rider is put back on the path.
    /// </summary>
    public bool IsRespawning
    {
        get { return m_IsRespawning; }
        set { m_IsRespawning = value; }
    }

    /// <summary>
    /// The rider lost its last heart while sliding down a hill.
    /// </summary>
    public bool FailedDuringHillslide
    {
        get { return m_FailedDuringHillslide; }
        set { m_FailedDuringHillslide = value; }
    }

    /// <summary>
    /// The run is decided: what the rider meets no longer counts.
    /// </summary>
    private bool IsRunOver
    {
        get
        {
            return m_CurrentState is PlayerFailedRunState || m_CurrentState is PlayerGameOverState
                || m_CurrentState is PlayerSuccessfulRunState || m_CurrentState is PlayerInsertCoinsState;
        }
    }
    #endregion

    #region Base Class Overrides
    protected override void Awake()
    {
        // The rider's states are its own: they are added here when none are placed under it.
        if (GetComponentsInChildren<PlayerState>(true).Length == 0)
        {
            gameObject.AddComponent<PlayerAccelerationState>();
            gameObject.AddComponent<PlayerRespawnState>();
            gameObject.AddComponent<PlayerInsertCoinsState>();
            gameObject.AddComponent<PlayerFailedRunState>();
            gameObject.AddComponent<PlayerGameOverState>();
            gameObject.AddComponent<PlayerSuccessfulRunState>();
        }

        base.Awake();
    }

    /// <summary>
    /// The player controller advances the rider in UpdateContext.
    /// </summary>
    protected override void Update()
    {
    }

    /// <summary>
    /// A state already running is kept (the petal goal, for one, is reported on every petal past it).
    /// </summary>
    public override void SetCurrentState(string stateId)
    {
        if (m_CurrentState != null && m_CurrentState.StateId == stateId)
        {
            return;
        }

        base.SetCurrentState(stateId);
    }
    #endregion

    #region Public Methods
    public void Initialize(RideDefinition rideDefinition, InGameCharacterBehaviour characterBehaviour)
    {
        m_RideDefinition = rideDefinition;
        m_CharacterBehaviour = characterBehaviour;

        m_BaseMaxSpeed = ConfigurationManager.Instance.GetFloatValue(CONFIG_KEY_MAX_SPEED, DEFAULT_MAX_SPEED);
        m_StartSpeed = ConfigurationManager.Instance.GetFloatValue(CONFIG_KEY_START_SPEED, DEFAULT_START_SPEED);
        m_Acceleration = ConfigurationManager.Instance.GetFloatValue(CONFIG_KEY_ACCELERATION, DEFAULT_ACCELERATION);
        m_HillSlideSpeedMultiplier = ConfigurationManager.Instance.GetFloatValue(CONFIG_KEY_HILL_SLIDE_SPEED_MULTIPLIER, DEFAULT_HILL_SLIDE_SPEED_MULTIPLIER);
        m_HitSpeedRatio = ConfigurationManager.Instance.GetFloatValue(CONFIG_KEY_HIT_SPEED_RATIO, DEFAULT_HIT_SPEED_RATIO);
        FrameUpdateVariables.InitializeSpeeds(m_BaseMaxSpeed, m_StartSpeed);

        Transform effectAnchor = m_EffectAnchor != null ? m_EffectAnchor : transform;

        if (m_HealthUI != null)
        {
            m_HealthUI.Initialize(this);
        }
        if (m_PetalUI != null)
        {
            m_PetalUI.Initialize(this, effectAnchor);
        }
        if (m_EmberUI != null)
        {
            m_EmberUI.Initialize(this, effectAnchor);
        }

        // The powerup comes with the character.
        m_PowerupContext = characterBehaviour.GetComponentInChildren<TimeBasedPowerupContext>(true);
        if (m_PowerupContext != null)
        {
            m_PowerupContext.Initialize(this, characterBehaviour, m_PetalGenerator, m_EmberGenerator, m_ObstacleGenerator);

            if (m_PowerupUI != null)
            {
                int powerupArmours = rideDefinition.CharacterData.Enhancements.FindAll(x => x == eArmourId.eEnhancement.POWERUP).Count;
                m_PowerupUI.Initialize(this, effectAnchor, powerupArmours);
            }
        }

        SetCurrentState(ePlayerStateId.ACCELERATION_STATE);
    }

    /// <summary>
    /// Called when the next biome is loaded: the rider keeps its run, only the frame values of the
    /// new biome are set again.
    /// </summary>
    public void OnTransitionInitialize()
    {
        m_IsRespawning = false;
        FrameUpdateVariables.UpdateMaxSpeed(MaxSpeed);
    }

    /// <summary>
    /// Advances the rider for this frame. On the ground (ignoreMinSpeed) the rider may slow down to
    /// a stop; in the air it keeps at least the start speed.
    /// </summary>
    public void UpdateContext(bool ignoreMinSpeed, bool isSliding)
    {
        m_IgnoreMinSpeed = ignoreMinSpeed;
        m_IsSliding = isSliding;
        float maxSpeed = MaxSpeed;
        // Past the end of a slide the rider eases back down to the top speed.
        if (FrameUpdateVariables.Speed > maxSpeed)
        {
            FrameUpdateVariables.SpeedDown(Mathf.Min(m_Acceleration * Time.deltaTime, FrameUpdateVariables.Speed - maxSpeed));
        }
        FrameUpdateVariables.UpdateMaxSpeed(Mathf.Max(maxSpeed, FrameUpdateVariables.Speed));

        m_HitRecoveryTime = Mathf.Max(0f, m_HitRecoveryTime - Time.deltaTime);

        UpdateCurrentState();

        if (m_PowerupContext != null)
        {
            m_PowerupContext.UpdatePowerup();

            if (m_PowerupUI != null)
            {
                m_PowerupUI.RefreshDisplay(m_PowerupContext.PowerupRatioLeft);
            }
        }
    }

    /// <summary>
    /// Slows the rider down, not below the start speed while in the air.
    /// </summary>
    public void Decelerate(float amount)
    {
        float minSpeed = m_IgnoreMinSpeed ? 0f : Mathf.Min(m_StartSpeed, FrameUpdateVariables.Speed);
        FrameUpdateVariables.SpeedDown(Mathf.Min(amount, FrameUpdateVariables.Speed - minSpeed));
    }

    public void ToggleInvincibility(bool isInvincible)
    {
        m_IsInvincible = isInvincible;
    }

    public void EnableInput(bool isEnabled)
    {
        PlayerController player = GetComponent<PlayerController>();
        if (player != null)
        {
            player.InputDisabled = !isEnabled;
        }
    }

    public void StopPowerup()
    {
        if (IsPowerupActive)
        {
            m_PowerupContext.StopPowerup();
        }
    }

    public void PlayPayoffPetals()
    {
        if (m_PetalUI != null)
        {
            m_PetalUI.PlayPayoffPetals();
        }
    }

    /// <summary>
    /// A continue was bought: the reward ad may be preloaded again near the goal.
    /// </summary>
    public void ResetRewardCacheFlag()
    {
        if (m_PetalUI != null)
        {
            m_PetalUI.RequestRewardAdCache = false;
        }
    }

    /// <summary>
    /// What the rider (or its shield) touched on the path.
    /// </summary>
    public void OnPathItemCollision(PathItem pathItem)
    {
        if (pathItem == null || IsRunOver)
        {
            return;
        }

        if (pathItem is Petal)
        {
            if (m_PetalUI != null)
            {
                m_PetalUI.OnPetalHit((Petal)pathItem);
            }
            pathItem.OnHit();
        }
        else if (pathItem is Ember)
        {
            if (m_EmberUI != null)
            {
                m_EmberUI.OnEmberHit((Ember)pathItem);
            }
            pathItem.OnHit();
        }
        else if (pathItem is Heart)
        {
            if (m_HealthUI != null)
            {
                m_HealthUI.OnHeartCollected((Heart)pathItem);
            }
            pathItem.OnHit();
            GameEvents.Fire(GameEvent.OnItemCollected, this, TrophySystem.eCollectibleId.HEART, m_RideDefinition.CharacterId, 1);
        }
        else if (pathItem is PowerupItem)
        {
            OnPowerupItemHit((PowerupItem)pathItem);
        }
        else if (pathItem is Portal)
        {
            pathItem.OnHit();
            GameEvents.Fire(GameEvent.OnPortalCollision, this, pathItem);
        }
        else if (pathItem is CameraTriggerObstacle)
        {
            GameEvents.Fire(GameEvent.OnCameraObstacleHit, this, pathItem);
        }
        else if (pathItem is KillPowerupObstacle)
        {
            StopPowerup();
        }
        else if (pathItem is RespawnObstacle)
        {
            OnChasmHit((RespawnObstacle)pathItem);
        }
        else if (pathItem is LethalObstacle)
        {
            OnLethalObstacleHit((LethalObstacle)pathItem);
        }
        else
        {
            pathItem.OnHit();
        }
    }

    /// <summary>
    /// Records the results of the run and starts its payoff.
    /// </summary>
    public void EndRun(bool isSuccessful)
    {
        eCharacterId characterId = m_RideDefinition.CharacterId;
        int petals = m_PetalUI != null ? m_PetalUI.PetalsCollected : 0;
        int embers = m_EmberUI != null ? m_EmberUI.EmberCount : 0;
        int startEmbers = EmberManager.Instance.CurrentEmbers;

        GameEvents.Fire(GameEvent.OnRunCompleted, this, characterId, isSuccessful, m_RideDefinition.IsEndless, petals);

        List<TrophySystem.Trophy> newTrophies = new List<TrophySystem.Trophy>();
        Dictionary<string, float> initialTrophyCompletion = null;
        GameSceneView gameScene = GetComponentInParent<GameSceneView>();
        if (gameScene != null && gameScene.TrophyController != null)
        {
            newTrophies.AddRange(gameScene.TrophyController.GetDisplayedTrophies());
            initialTrophyCompletion = gameScene.TrophyController.InitialTrophyCompletion;
        }

        AchievementManager.Instance.CompleteAchievement(isSuccessful ? m_RideDefinition.Achievement : null, characterId, petals, embers,
                                                        isSuccessful && !m_RideDefinition.IsEndless, newTrophies, m_RideDefinition.IsFTUX);

        if (isSuccessful && m_RideDefinition.IsFTUX)
        {
            SaveManager.Instance.HasCompletedNewFtux = true;
        }

        if (m_RideDefinition.ShowPayoff)
        {
            PayoffController.StartPayoff(isSuccessful ? PayoffController.ePayoffType.COMPLETE_COLLECTIBLE : PayoffController.ePayoffType.FAILED_RUN,
                                         m_RideDefinition, FrameUpdateVariables.CurrentBiomeId, startEmbers, embers, m_EmberUI,
                                         newTrophies, initialTrophyCompletion);
        }
    }
    #endregion

    #region Protected/Private Methods
    private void OnPowerupItemHit(PowerupItem item)
    {
        item.OnHit();
        GameEvents.Fire(GameEvent.OnItemCollected, this, TrophySystem.eCollectibleId.POWERUP, m_RideDefinition.CharacterId, 1);

        if (m_PowerupUI != null)
        {
            m_PowerupUI.OnPowerupItemHit(item);
        }

        if (m_PowerupContext != null)
        {
            m_PowerupContext.StartPowerup();
        }
    }

    private void OnLethalObstacleHit(LethalObstacle obstacle)
    {
        object[] obstacleArgs = { ObstacleId(obstacle), FrameUpdateVariables.CurrentBiomeId, m_RideDefinition.CharacterId };

        // A fragile obstacle or a protected rider breaks the obstacle instead.
        if (m_IsInvincible || obstacle.IsFragile)
        {
            obstacle.DestroyObstacle(false);
            GameEvents.Fire(GameEvent.OnObstacleDestroyed, this, obstacleArgs);
            return;
        }

        if (m_HitRecoveryTime > 0f)
        {
            return;
        }

        m_HitRecoveryTime = HIT_RECOVERY_TIME;
        LoseHeart();
        obstacle.OnHit(PlayerHealth <= 0);
        GameEvents.Fire(GameEvent.OnObstacleHit, this, obstacleArgs);

        if (PlayerHealth <= 0)
        {
            SetCurrentState(ePlayerStateId.INSERT_COINS_STATE);
        }
        else
        {
            // The hit costs speed; the rider then runs up to top speed again.
            Decelerate(FrameUpdateVariables.Speed - m_HitSpeedRatio * FrameUpdateVariables.Speed);
        }
    }

    private void OnChasmHit(RespawnObstacle chasm)
    {
        if (m_CurrentState is PlayerRespawnState)
        {
            return;
        }

        LoseHeart();
        StopPowerup();
        EnableInput(PlayerHealth > 0);
        GameEvents.Fire(GameEvent.OnChasmHit, this, ObstacleId(chasm), FrameUpdateVariables.CurrentBiomeId, m_RideDefinition.CharacterId);

        SetCurrentState(ePlayerStateId.RESPAWN_STATE);
        GameEvents.Fire(GameEvent.OnRespawnRequired, this, chasm.RespawnDepth);
    }

    private static string ObstacleId(Obstacle obstacle)
    {
        return obstacle.Data != null ? obstacle.Data.ObstacleId : obstacle.name;
    }

    private void LoseHeart()
    {
        if (m_HealthUI != null)
        {
            m_HealthUI.LoseHeart();
        }

        if (PlayerHealth <= 0)
        {
            PlayerController player = GetComponent<PlayerController>();
            m_FailedDuringHillslide = player != null && player.IsSliding;
        }
    }
    #endregion
}
