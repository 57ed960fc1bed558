/*
 * Handles petal pickups during a ride. Each hit is valued by its type, scaled by the enhancement
 * multiplier, added to the running count, reported through GameEvents and passed to PetalUIDisplay
 * for the trail and meter. Initialize must run first: it stores the PlayerContext that
 * RideDefinition and PetalGoal read, reparents the pickup effects and sets the multiplier. Pickups
 * also drive the final-run voiceover, the successful-run state on non-endless rides, neigh sounds
 * and the reward ad preload. Per-type values come from configuration once, on first use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TrophySystem;

/// <summary>
/// The petal UI controller.
/// </summary>
public class PetalUIController : MonoBehaviour
{	
    //	Constants
    private const string CONFIG_KEY_PETAL_VALUES_FORMAT = "PetalClusterValues_{0}";
	/// <summary>
	/// Fallback values, and also the only types looked up in configuration. A type not listed here
	/// scores 1 in OnPetalHit.
	/// </summary>
	private static readonly Dictionary<SegmentLaneCell.eType, int> DEFAULT_PETAL_VALUES = new Dictionary<SegmentLaneCell.eType, int>()
	{
		{SegmentLaneCell.eType.PETAL_INDIVIDUAL,1},
		{SegmentLaneCell.eType.PETAL_GROUP,5},
		{SegmentLaneCell.eType.PETAL_SUPER,9},
	};
    private const string CONFIG_KEY_ENHANCEMENT_MULTIPLIERS = "PetalEnhancementMultipliers";

    /// <summary>
    /// A neigh plays whenever the count lands exactly on a multiple of this.
    /// </summary>
    public const int PETAL_NEIGH_COUNT = 70;
    /// <summary>
    /// The final-run voiceover is sent on every pickup that leaves the count within this many
    /// petals of the goal, not just the first one.
    /// </summary>
    private const int PETALS_TO_GOAL_COUNT_VO = 50;
    /// <summary>
    /// Once the remaining petals fall to this number or below, the reward interstitial is
    /// preloaded, at most once while RequestRewardAdCache stays true.
    /// </summary>
    private const int PETAL_LEFT_TO_START_PRELOAD = 30;

    [SerializeField]
    private MinMaxInt m_PetalEffectBurstRange = new MinMaxInt(5, 10);

    //	Private Data Members
    private bool m_RequestRewardAdCache;
    private int m_PetalCount;
    private float m_PetalMultiplier = 1f;
    /// <summary>
    /// The part of a petal carried between pickups. Initialize resets it, so it never carries over
    /// from one ride to the next.
    /// </summary>
    private float m_PetalFraction = 0f;

    #region Serialised Data Members
    [Header("HUD")]
    [SerializeField] private PetalUIDisplay m_PetalUIDisplay = null;
    [Header("Collision Effects")]
    [SerializeField] private ParticleSystem m_PetalPickupEffect = null;
    [SerializeField] private ParticleSystem m_PayoffPetalPickupEffect = null;
    #endregion
	
	#region Member Data
	private PlayerContext m_PlayerContext = null;
	private PlayerSFXController m_PlayerSFXController = null;
    private Dictionary<SegmentLaneCell.eType, int> m_PetalValues = null;
	#endregion
    
    #region Properties
    /// <summary>
    /// Set true when the preload starts, so OnPetalHit requests it only once. The public setter
    /// lets other code clear it.
    /// </summary>
    public bool RequestRewardAdCache
    {
        get
        {
            return m_RequestRewardAdCache;
        }
        set
        {
            m_RequestRewardAdCache = value;
        }
    }

    public int PetalsCollected
    {
        get
        {
            return m_PetalCount;
        }
        set
        {
            m_PetalCount = value;
        }
    }
    
    protected RideDefinition RideDefinition
    {
        get
        {
            return m_PlayerContext.RideDefinition;
        }
    }

    protected int PetalGoal
    {
        get
        {
            return RideDefinition.PetalGoal;
        }
    }

    /// <summary>
    /// The value table is built on the first read and reused after that.
    /// </summary>
    protected Dictionary<SegmentLaneCell.eType, int> PetalValues
    {
        get
        {
            PopulatePetalValueDictionary();
            return m_PetalValues;
        }
    }
    #endregion

	public void Initialize(PlayerContext playerContext, Transform effectAnchor)
    {
		m_PlayerContext = playerContext;
		m_PlayerSFXController = m_PlayerContext.PlayerSFXController;
		
        m_PetalPickupEffect.transform.parent = effectAnchor;
        m_PayoffPetalPickupEffect.transform.parent = effectAnchor;
        m_PetalMultiplier = 1f;
        m_PetalFraction = 0f;
        // The loop parses each list entry in turn and the last parse wins, so the multiplier is
        // the entry at index (PETAL enhancements − 1). For example, two enhancements and the list
        // [1.25, 1.5] give 1.5. With no enhancements, or on FTUX rides, it stays 1. An entry that
        // fails float.TryParse yields 0.
        ArrayList petalMultipliers = GenericFunctions.GetConfigurationArrayList(CONFIG_KEY_ENHANCEMENT_MULTIPLIERS);
        if(petalMultipliers!= null && !playerContext.RideDefinition.IsFTUX)
        {
            int currentPetals = playerContext.RideDefinition.CharacterData.Enhancements.FindAll(x => x == eArmourId.eEnhancement.PETAL).Count;
            for (int i = 0; i < currentPetals; i++)
            {
                float.TryParse(petalMultipliers[i].ToString(), out m_PetalMultiplier);
            }
        }
        m_PetalUIDisplay.Initialize(PetalGoal, m_PetalMultiplier, RideDefinition.IsEndless);
    }


	#region Member Interface
	public void OnPetalHit(Petal petalItem)
    {
        // This event reports the pickup's type together with the multiplier. The second event
        // below reports the whole petals actually added.
        GameEvents.Fire(GameEvent.OnItemCollected, this, TrophySystem.eCollectibleId.GetId(petalItem.Petal_Type), RideDefinition.CharacterId,m_PetalMultiplier);
        int petalValue = 1;
        if(PetalValues.ContainsKey(petalItem.Petal_Type))
        {
            petalValue = PetalValues[petalItem.Petal_Type];
        }

        // The multiplier scales the value; the part below a whole petal is carried to the next
        // pickup, so 1.5 gives 1, 2, 1, 2... and the ride's total follows the multiplier.
        float scaledValue = petalValue * m_PetalMultiplier + m_PetalFraction;
        petalValue = Mathf.FloorToInt(scaledValue);
        m_PetalFraction = scaledValue - petalValue;
        m_PetalCount += petalValue;

        GameEvents.Fire(GameEvent.OnItemCollected, this, TrophySystem.eCollectibleId.PETALS_TOTAL, RideDefinition.CharacterId,petalValue);
		
        // The pickup burst plays only while the goal is unreached, or on every pickup on endless
        // rides.
        if (RideDefinition.IsEndless || m_PetalCount < PetalGoal)
        {
            if (m_PetalPickupEffect != null)
            {
                m_PetalPickupEffect.Emit(m_PetalEffectBurstRange.GetRandomValue());
            }
        }
		
        if (m_PetalCount + PETALS_TO_GOAL_COUNT_VO >= PetalGoal)
        {
			m_PlayerContext.NotifyObservers(VoiceoverEventHandler.BuildParameters("FINAL_RUN_VO", RideDefinition));
        }
        
        // Non-endless rides clamp the count at the goal. For example, with a goal of 100, a count
        // of 98 plus a value of 5 is stored as 100. The inner check repeats these conditions and
        // adds ShowPayoff before switching to the success state.
        if (m_PetalCount >= PetalGoal && !RideDefinition.IsEndless)
        {            
            if (m_PetalCount > PetalGoal)
            {
                m_PetalCount = PetalGoal;
            }
			
			if (m_PetalCount >= PetalGoal && RideDefinition.ShowPayoff && !RideDefinition.IsEndless)
			{
				m_PlayerContext.SetCurrentState(ePlayerStateId.SUCCESSFULRUN_STATE.ToString());
			}
        }

		m_PetalUIDisplay.DisplayPetalUI(petalItem.ItemTransform.position, m_PetalCount);
		m_PlayerSFXController.PlayPetalCollectSFX();
		
		// This uses the clamped count, so a pickup worth several petals can step over a multiple
		// with no neigh: 68 + 5 = 73 plays none.
		if ((m_PetalCount % PETAL_NEIGH_COUNT) == 0)
		{
			m_PlayerSFXController.PlayNeighSFX();
		}

        // Also requires the new FTUX to be complete. Because goal − count is compared, the check
        // can pass on endless rides whenever the count is near or past the goal.
        if (!m_RequestRewardAdCache && (PetalGoal - m_PetalCount) <= PETAL_LEFT_TO_START_PRELOAD && SaveManager.Instance.HasCompletedNewFtux)
        {
            m_RequestRewardAdCache = true;
            AdvertisementHelper.PreLoadInterstitial(AdvertisementHelper.InterstitialAdTypeKey.Reward);
        }
    }

    public void PlayPayoffPetals()
    {
        m_PetalUIDisplay.PlayPayoffParticles();
        m_PayoffPetalPickupEffect.Play();
    }
	#endregion
    #region Implementation
    /// <summary>
    /// Each default type is read under PetalClusterValues_&lt;enum name&gt;, with its default as
    /// the fallback. For example, PETAL_GROUP reads "PetalClusterValues_PETAL_GROUP" and falls back
    /// to 5. The table is never refreshed after it is built.
    /// </summary>
    private void PopulatePetalValueDictionary()
    {
		if (m_PetalValues == null)
        {
            m_PetalValues = new Dictionary<SegmentLaneCell.eType, int>();
            foreach (SegmentLaneCell.eType type in DEFAULT_PETAL_VALUES.Keys)
            {
                int value = ConfigurationManager.Instance.GetIntValue(string.Format(CONFIG_KEY_PETAL_VALUES_FORMAT, type.ToString()), DEFAULT_PETAL_VALUES[type]);
                if (!m_PetalValues.ContainsKey(type))
                {
                    m_PetalValues.Add(type, value);
                }
            }

            if (m_PetalValues.Count == 0)
            {
                m_PetalValues = DEFAULT_PETAL_VALUES;
            }
        }
    }
	#endregion
}
