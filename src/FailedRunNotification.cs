/*
 * Picks at most one post-failure hint, energy, armour, decor, brush or an owned unequipped armour,
 * from the player's state and funds. Initialize chooses the state and icon by priority, and Show
 * plays a bounce and effect and sends the state to observers as a voiceover event. While energy is
 * low, the restart button also triggers that voiceover.
 */
using System.Collections.Generic;
using UnityEngine;

public class FailedRunNotification : Subject
{
	public enum eNotificationState
	{
		NONE,
		NO_ENERGY,
		NEW_ITEM,
		EQUIP_ARMOUR,
		MULTIPLE_FAILS
	}
	
	public const string EVENT_FAILED_RUN_NOTIFICATION = "FailedRunNotification";
	public const string NOTIFICATION_STATE = "NOTIFICATION_STATE";
	private const string ICON_NAME = "Notification_{0}";
	
	[SerializeField] private Pulse m_StableButtonPulse;
	[SerializeField] private ParticleSystem m_StableButtonEffect;
	[SerializeField] private UIButton m_RestartButtonNoEnergy;
	[SerializeField] private LandanoSprite m_Icon;
	
	private BouncyScale m_BounceIn;
	private eNotificationState m_State = eNotificationState.NONE;

	/// <summary>
	/// MULTIPLE_FAILS still plays the bounce and voiceover in Show, but it does not count as a
	/// notification here.
	/// </summary>
	public bool HasNotification => (m_State != eNotificationState.NONE && m_State != eNotificationState.MULTIPLE_FAILS);

	private void Awake()
	{
		m_BounceIn = GetComponent<BouncyScale>();
		
		if (m_BounceIn != null)
		{
			// Optional; Show calls m_BounceIn without checking it.
			m_BounceIn.Initialize(true);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (m_RestartButtonNoEnergy != null)
		{
			m_RestartButtonNoEnergy.ButtonFiredResponse -= PlayVO;
		}
	}

	public void Initialize(bool hasLowEnergy, eCharacterId characterId, int currFunds, List<eArmourId> equippedArmours, bool hasMultipleFails)
	{
		// The checks run in priority order and the first match wins; if none match, the state
		// stays as it was (NONE initially).
		if (hasLowEnergy)
		{
			m_State = eNotificationState.NO_ENERGY;
			
			SetIcon(ActivityScrollableObject.eActivity.FOOD);			
			
			if (m_RestartButtonNoEnergy != null)
			{
				m_RestartButtonNoEnergy.ButtonFiredResponse += PlayVO;
			}
		}
		else if (StableDataManager.Instance.CanAffordCheapestArmour(characterId, currFunds))
		{
			// After several fails an affordable armour is shown as EQUIP_ARMOUR, otherwise as
			// NEW_ITEM.
			m_State = hasMultipleFails ? eNotificationState.EQUIP_ARMOUR : eNotificationState.NEW_ITEM;
			
			SetIcon(ActivityScrollableObject.eActivity.ARMOR);
		}
		else if (StableDataManager.Instance.CanAffordCheapestDecor(characterId, currFunds))
		{
			m_State = hasMultipleFails ? eNotificationState.MULTIPLE_FAILS : eNotificationState.NEW_ITEM;
			
			SetIcon(ActivityScrollableObject.eActivity.DECOR);
		}
		else if (StableDataManager.Instance.CanAffordCheapestBrush(currFunds))
		{
			m_State = hasMultipleFails ? eNotificationState.MULTIPLE_FAILS : eNotificationState.NEW_ITEM;
			
			SetIcon(ActivityScrollableObject.eActivity.BRUSH);
		}
		else if (hasMultipleFails)
		{
			// The first armour of this character that is bought but not equipped sets
			// EQUIP_ARMOUR; if there is none, no state is set.
			List<eArmourId> characterArmours = eArmourId.GetCharacterArmours(characterId);

			foreach (eArmourId armour in characterArmours)
			{
				if (!equippedArmours.Contains(armour) && StableDataManager.Instance.IsPurchased(armour))
				{
					m_State = eNotificationState.EQUIP_ARMOUR;
					SetIcon(ActivityScrollableObject.eActivity.ARMOR);
					break;
				}
			}
		}
	}

	public void Show()
	{
		if (m_State != eNotificationState.NONE)
		{
			if (m_State == eNotificationState.NO_ENERGY)
			{
				// For no energy, the stable button pulse starts only once the bounce has finished.
				m_BounceIn.StartBounce(() =>
				{
					m_StableButtonPulse.IsEnabled = true;
				});
			}
			else
			{
				m_StableButtonEffect.Play();
				m_BounceIn.StartBounce();
			}
			
			PlayVO();
		}
	}

	private void SetIcon(ActivityScrollableObject.eActivity activity)
	{
		if (m_Icon != null)
		{
			// The icon name uses the enum's name, e.g. ARMOR gives "Notification_ARMOR".
			m_Icon.SwitchSprite(string.Format(ICON_NAME, activity));
		}
	}

	private void PlayVO()
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>
		{
			{ NOTIFICATION_STATE, m_State }
		};

		// Observers receive the current state under NOTIFICATION_STATE, wrapped as the failed-run
		// voiceover event.
		NotifyObservers(VoiceoverEventHandler.BuildParameters(EVENT_FAILED_RUN_NOTIFICATION, parameters));
	}
}
