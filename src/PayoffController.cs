using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Creates and holds the payoff that follows a run (its context lives across views until the
/// payoff ends) and answers for it to the views that take part in it.
/// </summary>
public static class PayoffController
{
    public enum ePayoffType
    {
        COMPLETE_COLLECTIBLE,
        FAILED_RUN
    }

    #region Constants
    private const string SUCCESS_PAYOFF_PATH = "Prefabs/Payoff/StoryModeSuccessPayoffContext";
    private const string FAIL_PAYOFF_PATH = "Prefabs/Payoff/StoryModeFailPayoffContext";

    /// <summary>
    /// The first ride tops the embers collected up to this total, so a new player can buy something.
    /// </summary>
    private const string CONFIG_KEY_FTUX_RUN_EMBER_TARGET = "FtuxRunEmberTarget";
    private const int DEFAULT_FTUX_RUN_EMBER_TARGET = 100;
    #endregion

    #region Member Variables
    private static PayoffContext m_Payoff;
    private static ePayoffType m_PayoffType = ePayoffType.COMPLETE_COLLECTIBLE;
    private static bool m_IsRewardRevealed;
    #endregion

    #region Events
    /// <summary>
    /// Raised when the payoff ends, once it is no longer open (IsInPayoff is false).
    /// </summary>
    public static event Action OnPayoffComplete;
    #endregion

    #region Properties
    public static bool IsInPayoff
    {
        get { return m_Payoff != null; }
    }

    public static ePayoffType CurrentPayoffType
    {
        get { return m_PayoffType; }
    }

    /// <summary>
    /// Set once the ride end screen has shown the rewards.
    /// </summary>
    public static bool IsRewardRevealed
    {
        get { return m_IsRewardRevealed; }
        set { m_IsRewardRevealed = value; }
    }

    public static eCharacterId PayoffCharacter
    {
        get { return IsInPayoff ? m_Payoff.CharacterId : null; }
    }

    public static CharacterData PayoffCharacterData
    {
        get { return IsInPayoff ? m_Payoff.CharacterData : null; }
    }

    public static Achievement PayoffAchievement
    {
        get { return IsInPayoff ? m_Payoff.Achievement : null; }
    }

    public static bool IsEndless
    {
        get { return IsInPayoff && m_Payoff.IsEndless; }
    }

    public static bool IsFtuxPayoff
    {
        get { return IsInPayoff && m_Payoff.IsFtuxPayoff; }
    }

    public static int PreviousHighScore
    {
        get { return IsInPayoff ? m_Payoff.PreviousHighScore : 0; }
    }

    public static int RetryCounter
    {
        get { return IsInPayoff ? m_Payoff.CurrentRide.RetryCounter : 0; }
    }

    public static int StartEmberAmount
    {
        get { return IsInPayoff ? m_Payoff.StartEmberAmount : 0; }
    }

    public static int EmbersCollected
    {
        get { return IsInPayoff ? m_Payoff.EmbersCollected : 0; }
    }

    public static List<TrophySystem.Trophy> NewTrophies
    {
        get { return IsInPayoff ? m_Payoff.NewTrophies : new List<TrophySystem.Trophy>(); }
    }

    public static Dictionary<string, float> InitialTrophyCompletion
    {
        get { return IsInPayoff ? m_Payoff.InitialTrophyCompletion : new Dictionary<string, float>(); }
    }

    /// <summary>
    /// The first-ride bonus for the embers of this payoff, as FtuxRunCompleteBonusAmount gives it.
    /// </summary>
    public static int FtuxRunBonusAmount
    {
        get { return FtuxRunCompleteBonusAmount(EmbersCollected); }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// The bonus that brings the embers collected on the first ride up to the configured target.
    /// </summary>
    public static int FtuxRunCompleteBonusAmount(int embersCollected)
    {
        int target = ConfigurationManager.Instance.GetIntValue(CONFIG_KEY_FTUX_RUN_EMBER_TARGET, DEFAULT_FTUX_RUN_EMBER_TARGET);
        return Mathf.Max(0, target - embersCollected);
    }

    /// <summary>
    /// Creates the payoff of the given type for the run that just ended and starts it. A payoff
    /// still running is destroyed first.
    /// </summary>
    public static void StartPayoff(ePayoffType payoffType, RideDefinition rideDefinition, eBiomeId lastBiomeEncountered, int startEmberAmount,
                                   int embersCollected, EmberUIController emberUI, List<TrophySystem.Trophy> newTrophies,
                                   Dictionary<string, float> initialTrophyCompletion)
    {
        DestroyPayoff();

        PayoffContext prefab = payoffType == ePayoffType.FAILED_RUN
            ? (PayoffContext)Resources.Load<StoryModeFailPayoffContext>(FAIL_PAYOFF_PATH)
            : Resources.Load<StoryModeSuccessPayoffContext>(SUCCESS_PAYOFF_PATH);

        if (prefab == null)
        {
            Debug.LogError("PayoffController: no payoff prefab for " + payoffType);
            return;
        }

        m_Payoff = UnityEngine.Object.Instantiate(prefab);
        // The payoff goes on through the views it opens.
        UnityEngine.Object.DontDestroyOnLoad(m_Payoff.gameObject);

        m_PayoffType = payoffType;
        m_IsRewardRevealed = false;

        m_Payoff.Initialize(rideDefinition, lastBiomeEncountered, startEmberAmount, embersCollected, emberUI, newTrophies,
                            initialTrophyCompletion, rideDefinition.IsFTUX);
        m_Payoff.OnPayoffComplete = RaisePayoffComplete;
        m_Payoff.StartPayoff();
    }

    /// <summary>
    /// Hands control back to the current payoff state.
    /// </summary>
    public static void ResumePayoff()
    {
        if (IsInPayoff)
        {
            m_Payoff.ResumePayoff();
        }
    }

    /// <summary>
    /// Gives the embers collected once more (the double embers reward).
    /// </summary>
    public static void DoubleEmbers()
    {
        if (IsInPayoff)
        {
            m_Payoff.DoubleEmbers();
        }
    }

    public static void DestroyPayoff()
    {
        if (m_Payoff != null)
        {
            UnityEngine.Object.Destroy(m_Payoff.gameObject);
        }

        m_Payoff = null;
    }
    #endregion

    #region Private Methods
    private static void RaisePayoffComplete()
    {
        // The payoff is closed before its end is told: the main menu's marketing then asks for
        // what follows it, and a handler that subscribed during the payoff hears this end.
        DestroyPayoff();

        if (OnPayoffComplete != null)
        {
            OnPayoffComplete();
        }
    }
    #endregion
}
