/*
 * Counts the embers collected during a ride and feeds the running total to the ember panel.
 * OnEmberHit looks up an ember's value, multiplies it by the enhancement multiplier, adds it to
 * the total, fires collection events and effects, and passes the total to UpdateEmberCounter.
 * UpdateEmberCounter queues each total and emits a steered trail from the pickup toward the panel.
 * RefreshMeter is given to the trail steering as its callback and is called directly when there is
 * no steering; it dequeues the next total and tallies the panel to it. Initialize must run before
 * any hit, because it supplies the player context and the multiplier.
 */
using System.Collections;
using System.Collections.Generic;
using JalriZa.Extensions;
using UnityEngine;

public class InGameEmberUI : EmberUIController
{
	/// <summary>
	/// Formatted with an ember type name to read that type's value from configuration;
	/// DEFAULT_EMBER_VALUES supplies both the fallback values and the list of types to look up.
	/// </summary>
	private const string CONFIG_KEY_EMBER_VALUES_FORMAT = "EmberClusterValues_{0}";
	private static readonly Dictionary<SegmentLaneCell.eType, int> DEFAULT_EMBER_VALUES = new Dictionary<SegmentLaneCell.eType, int>()
	{
		{ SegmentLaneCell.eType.EMBER, 1 },
		{ SegmentLaneCell.eType.EMBER_LARGE, 5 }
	};

	private const string CONFIG_KEY_ENHANCEMENT_MULTIPLIERS = "EmberEnhancementMultipliers";

	private const float EMBER_FILL_TIME = 0.25f;

	#region Collision Effects
	[Header("Collision Effects")]
	[SerializeField]
	private ParticleSystem m_EmberPickupEffect = null;
	[SerializeField]
	private MinMaxInt m_EmberEffectBurstRange = new MinMaxInt(5, 10);
	#endregion

	#region Private Member Variables
	private SteeredParticles m_TrailSteering = null;

	/// <summary>
	/// Totals waiting to be shown on the meter, oldest first.
	/// </summary>
	private Queue<int> m_EmberCountQueue = new Queue<int>();

	/// <summary>
	/// The newest total sent; RefreshMeter uses it when the queue is empty or when the last queued
	/// entry disagrees with it.
	/// </summary>
	private int m_LastEmberCount;
	private int m_EmberCount;

	private Dictionary<SegmentLaneCell.eType, int> m_EmberValues = null;

	private PlayerContext m_PlayerContext;
	private PlayerSFXController m_PlayerSFXController;
	private int m_EmberMultiplier = 1;

	private UIPanel m_Panel;
	#endregion

	#region Public Member Variables
	public int EmberCount
	{
		get
		{
			return m_EmberCount;
		}
	}
	#endregion

	#region Protected Properties
	protected RideDefinition RideDefinition
	{
		get
		{
			return m_PlayerContext.RideDefinition;
		}
	}

	protected Dictionary<SegmentLaneCell.eType, int> EmberValues
	{
		get
		{
			// Builds the value table on first access.
			PopulateEmberValueDictionary();

			return m_EmberValues;
		}
	}
	#endregion

	#region Unity Methods
	protected override void Awake()
	{
		base.Awake();

		m_TrailSteering = GetComponentInChildren<SteeredParticles>(true);

		if (m_TrailSteering != null)
		{
			// RefreshMeter is handed over as the steering callback, and the trails aim at where
			// the panel is at this moment.
			m_TrailSteering.Initialize(m_EmberUI.transform.position, false, null, RefreshMeter);

			m_Panel = GetComponentInChildren<UIPanel>();
			if (m_Panel != null)
			{
				// Re-aims the trails whenever the panel's animation finishes, because the panel
				// may have moved.
				m_Panel.PanelAnimationComplete += OnPanelAnimationComplete;
			}
		}
	}

	private void OnDestroy()
	{
		if (m_Panel != null)
		{
			m_Panel.PanelAnimationComplete -= OnPanelAnimationComplete;
		}
	}
	#endregion

	#region Public Functions
	public void Initialize(PlayerContext playerContext, Transform effectAnchor)
	{
		m_PlayerContext = playerContext;
		m_PlayerSFXController = m_PlayerContext.PlayerSFXController;

		m_EmberPickupEffect.transform.parent = effectAnchor;

		m_EmberMultiplier = 1;

		ArrayList rateArray = GenericFunctions.GetConfigurationArrayList(CONFIG_KEY_ENHANCEMENT_MULTIPLIERS);
		// Each ember enhancement moves the multiplier one entry along the configured list, so it
		// ends at index count − 1: two enhancements read entry 1. With no enhancements, or when
		// IsFTUX is set, it stays 1.
		int numEmberEnhancements = playerContext.RideDefinition.CharacterData.Enhancements.FindAll(x => x == eArmourId.eEnhancement.EMBER).Count;

		if (rateArray != null && !playerContext.RideDefinition.IsFTUX)
		{
			for (int i = 0; i < numEmberEnhancements; i++)
			{
				int.TryParse(rateArray[i].ToString(), out m_EmberMultiplier);
			}
		}

		if (m_EmberUI is InGameEmberUIPanel)
		{
			((InGameEmberUIPanel)m_EmberUI).InitRideIntro(m_EmberMultiplier);
		}
	}

	/// <summary>
	/// Called when an ember type object has been hit.
	/// </summary>
	/// <param name="emberItem">Ember item.</param>
	public void OnEmberHit(Ember emberItem)
	{
		GameEvents.Fire(GameEvent.OnItemCollected, this, TrophySystem.eCollectibleId.GetId(emberItem.EmberType), RideDefinition.CharacterId, m_EmberMultiplier);

		// Types missing from the value table count as 1 before the multiplier; an EMBER_LARGE
		// worth 5 with a multiplier of 2 adds 10.
		int emberCount = 1;
		if (EmberValues.ContainsKey(emberItem.EmberType))
		{
			emberCount = EmberValues[emberItem.EmberType];
		}

		emberCount *= m_EmberMultiplier;

		m_EmberCount += emberCount;

		GameEvents.Fire(GameEvent.OnItemCollected, this, TrophySystem.eCollectibleId.EMBERS_TOTAL, RideDefinition.CharacterId, emberCount);

		//activate FX
		if (m_EmberPickupEffect != null)
		{
			m_EmberPickupEffect.Emit(m_EmberEffectBurstRange.GetRandomValue());
		}

		m_PlayerSFXController.PlayEmberCollectSFX();

		UpdateEmberCounter(emberItem.ItemTransform.position, m_EmberCount);
	}

	public void UpdateEmberCounter(Vector3 worldPosition, int totalEmbers)
	{
		// Each call queues its total and, when steering exists, emits one trail, so the queue
		// order matches the emission order.
		m_EmberCountQueue.Enqueue(totalEmbers);
		m_LastEmberCount = totalEmbers;

		//activate particle effect to hit ember panel and then update counter
		if (m_TrailSteering != null)
		{
			// The pickup's world position is taken to screen space through the perspective camera,
			// then into GUI camera world space, where the trail travels.
			Vector3 screenPosition = CameraManager.Instance["PerspectiveCamera"].WorldToScreenPoint(worldPosition);
			m_TrailSteering.Emit(CameraManager.Instance.GUICamera.ScreenToWorldPoint(screenPosition));
		}
		else
		{
			RefreshMeter();
		}
	}

	public void RideIntro()
	{
		if (m_EmberUI is InGameEmberUIPanel)
		{
			((InGameEmberUIPanel)m_EmberUI).RideIntro();
		}
	}

	public void EndRideIntro()
	{
		if (m_EmberUI is InGameEmberUIPanel)
		{
			((InGameEmberUIPanel)m_EmberUI).EndRideIntro();
		}
	}
	#endregion

	#region Private Functions
	private void PopulateEmberValueDictionary()
	{
		if (m_EmberValues == null)
		{
			m_EmberValues = new Dictionary<SegmentLaneCell.eType, int>();

			foreach (var key in DEFAULT_EMBER_VALUES.Keys)
			{
				int value = ConfigurationManager.Instance.GetIntValue(string.Format(CONFIG_KEY_EMBER_VALUES_FORMAT, key.ToString()), DEFAULT_EMBER_VALUES[key]);

				if (!m_EmberValues.ContainsKey(key))
				{
					m_EmberValues.Add(key, value);
				}
			}

			if (m_EmberValues.Count == 0)
			{
				// Falls back to the defaults only if no entries were added.
				m_EmberValues = DEFAULT_EMBER_VALUES;
			}
		}
	}

	private void OnPanelAnimationComplete(bool isHidden)
	{
		m_TrailSteering.SetTarget(m_EmberUI.transform.position);
	}
	#endregion

	#region Callbacks
	void RefreshMeter(params object[] paramters)
	{
		// Dequeues one total per call. If that empties the queue and the value differs from
		// m_LastEmberCount, an error is logged and the newest total is shown instead, so the meter
		// ends on the true count.
		int newEmberCount = m_LastEmberCount;

		if (m_EmberCountQueue.Count > 0)
		{
			newEmberCount = m_EmberCountQueue.Dequeue();

			if (m_EmberCountQueue.Count == 0 && newEmberCount != m_LastEmberCount)
			{
				Debug.LogError("Last ember count in queue does not match the expected count.");
				newEmberCount = m_LastEmberCount;
			}
		}

		// Tallies the panel to this total over 0.25 s.
		UpdateEmberCounter(newEmberCount, EMBER_FILL_TIME);
	}
	#endregion
}
