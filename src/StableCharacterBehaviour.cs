/*
 * Drives a character's stable-scene animation and effects. Awake adds dirt colliders at three
 * bones, builds a pool of reveal puffs, finds the reveal anchor bones and spawns the eating
 * particles at the mouth bone. Initialize then registers as an observer of the character data and
 * snapshots armours, happiness and cleanliness; OnDestroy unregisters, so it needs Initialize to
 * have run. OnNotify turns messages from the character data, touchable game controllers and the
 * decoration manager into animator parameters and triggers. Unlocking an item queues its id and
 * callback and plays a puff, whose trigger event dequeues both to select the item and run the
 * callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JalriZa.Extensions;

public class StableCharacterBehaviour : CharacterBehaviour, IObserver
{
	private const float ARMOUR_FADE_SPEED = 1f;
	private const string HEAD_ANCHOR = "Bip001 Head";
	private const string BODY_DIRT_ANCHOR = "Bip001 Neck";
	private const string LEGS_DIRT_ANCHOR = "Bip001 Pelvis";
	private const string FOOD_PARTICLE_ANCHOR = "Bip001 MouthEdgeRight";

	private const string REVEAL_PUFF_PATH = "Prefabs/Scenes/Stable/OnCharacterRevealPuff";
	private const string FOOD_PARTICLE_PATH = "Prefabs/Scenes/Stable/EatingParticleSystemCharacter";

	private const string FOOD_COLOUR_RAMP_PATH = "Textures/FoodColourRamps/{0}_ColourRamp";

	/// <summary>
	/// Bones where reveal puffs appear; only HEAD shares its bone with the dirt collider anchors,
	/// while BODY and LEGS use other bones.
	/// </summary>
	private static readonly Dictionary<eBodyPartId, string> BODY_PART_TO_BONE = new Dictionary<eBodyPartId, string>()
	{
		{eBodyPartId.HEAD, HEAD_ANCHOR},
		{eBodyPartId.BODY, "Bip001 Spine1"},
		{eBodyPartId.LEGS, "Bip001 L Forearm"}
	};

	private StableAnimatorData m_AnimatorData;

	private CharacterArmour m_Armour;
	private float m_CurrentHappiness;
	private float m_CurrentCleaniness;

	private List<eArmourId> m_CurrentArmours = new List<eArmourId>();

	private RevealPuffController m_LoadedPuff;

	/// <summary>
	/// Built with PuffFactory as its only non-null argument, so new puffs come from that method.
	/// </summary>
	private TelraTia.Patterns.Pooling.Generic.Pool<RevealPuffController> m_RevealPuffs;

	private ParticleSystem m_EatingParticles;

	private MouthChewAnimationTimerEvent m_MouthChewAnimationEvent;

	private CharacterHeadFollow m_HeadFollow;

	/// <summary>
	/// Added to the character's z, so each puff sits 2 units toward negative z from the character.
	/// </summary>
	private float REVEAL_DEPTH_OFFSET = -2f;

	private Vector3 m_HeadBoxCenter = new Vector3(0, 0.1f, 0f);
	private Vector3 m_HeadBoxSize = new Vector3(0.6f, 0.6f, 0.6f);

	private Vector3 m_BodyBoxCenter = new Vector3(0.64f, -.01f, 0f);
	private Vector3 m_BodyBoxSize = new Vector3(1.4f, 1f, 0.6f);

	private Vector3 m_LegsBoxCenter = new Vector3(-0.12f, 0.47f, 0f);
	private Vector3 m_LegsBoxSize = new Vector3(0.8f, 1.5f, 0.5f);

	private Dictionary<eBodyPartId, Transform> m_RevealAnchors = new Dictionary<eBodyPartId, Transform>();

	/// <summary>
	/// Kept in step with m_OnRevealDone: each unlock enqueues one entry in both, and each reveal
	/// event dequeues one from both, so ids and callbacks pair up in unlock order.
	/// </summary>
	private Queue<string> m_RevealedItemIds = new Queue<string>();
	private Queue<System.Action> m_OnRevealDone = new Queue<System.Action>();

	private string m_CurrentFoodColourRamp = string.Empty;


	protected override void Awake()
	{
		base.Awake();

		m_Animator = GetComponentInChildren<Animator>();

		m_AnimatorData = new StableAnimatorData();

		// Each call adds a collider and a dirt controller at the named bone; a bone that isn't
		// found is skipped without error.
		GenerateDirtBoxes(HEAD_ANCHOR, m_HeadBoxCenter, m_HeadBoxSize, eBodyPartId.HEAD);
		GenerateDirtBoxes(BODY_DIRT_ANCHOR, m_BodyBoxCenter, m_BodyBoxSize, eBodyPartId.BODY);
		GenerateDirtBoxes(LEGS_DIRT_ANCHOR, m_LegsBoxCenter, m_LegsBoxSize, eBodyPartId.LEGS);

		m_RevealPuffs = new TelraTia.Patterns.Pooling.Generic.Pool<RevealPuffController>(PuffFactory, null, null, null);

		Transform anchor = null;
		foreach (var entry in BODY_PART_TO_BONE)
		{
			TransformExtensions.FindTransformContainingName(entry.Value, this.transform, ref anchor, true, false);
			if (anchor != null)
			{
				m_RevealAnchors.Add(entry.Key, anchor);
			}
		}

		if (m_EatingParticles == null)
		{
			m_EatingParticles = Resources.Load<ParticleSystem>(FOOD_PARTICLE_PATH);
		}

		if (m_EatingParticles != null)
		{
			// Replaces the loaded prefab reference with a scene instance, so later Play calls and
			// material changes act on the copy.
			m_EatingParticles = Instantiate(m_EatingParticles);

			anchor = null;
			TransformExtensions.FindTransformContainingName(FOOD_PARTICLE_ANCHOR, this.transform, ref anchor, true, false);
			if (anchor != null)
			{
				m_EatingParticles.transform.SetParent(anchor);
				m_EatingParticles.transform.localPosition = Vector3.zero;
			}
		}

		// When the chewing timer finishes, the eating particles play; the handler is removed in
		// OnDestroy.
		m_MouthChewAnimationEvent = m_Animator.GetBehaviour<MouthChewAnimationTimerEvent>();
		if (m_MouthChewAnimationEvent != null)
		{
			m_MouthChewAnimationEvent.Timer.m_OnDone += PlayEatingParicles;		
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (m_MouthChewAnimationEvent != null)
		{
			m_MouthChewAnimationEvent.Timer.m_OnDone -= PlayEatingParicles;
		}

		m_CharacterData.UnregisterObserver(this);
	}

	public override void Initialize(eCharacterId characterId, CharacterData characterData)
	{
		base.Initialize(characterId, characterData);

		m_CharacterData.RegisterObserver(this);

		// A copy, so CheckForNewArmours can compare it against the data's list after later
		// changes.
		m_CurrentArmours = new List<eArmourId>(m_CharacterData.EquippedArmours);

		m_CurrentHappiness = m_CharacterData.Happiness;
		m_CurrentCleaniness = m_CharacterData.Cleanliness;

		// Forced, so the animator receives the starting happiness even though it equals the
		// snapshot.
		CheckHappiness(true);

		m_HeadFollow = this.GetCharacterComponent<CharacterHeadFollow>();

		if (m_HeadFollow != null)
		{
			// Writes the found head bone directly into the head follower's neck anchor field
			// through ref.
			TransformExtensions.FindTransformContainingName(HEAD_ANCHOR, this.transform, ref m_HeadFollow.m_NeckAnchor, true, false);
		}
	}

	public void OnActivityChanged(bool showArmour, bool toggleDependentMeshes = false)
	{
		// The armour component is looked up lazily and cached once found.
		if (m_Armour == null)
		{
			m_Armour = GetCharacterComponent<CharacterArmour>();
		}
		if (m_Armour != null)
		{
			m_Armour.FadeArmours(showArmour, ARMOUR_FADE_SPEED, toggleDependentMeshes);
		}
	}

	public void OnItemUnlocked(string itemId, System.Action oncomplete = null)
	{
		// Picks the first of HEAD, BODY, LEGS whose string value occurs in itemId, by implicit
		// string conversion. Ids matching none are ignored and their callback never runs.
		int index = eBodyPartId.DIRT_PARTS.FindIndex(x => {return itemId.Contains(x);});
		if (index >= 0)
		{
			m_RevealedItemIds.Enqueue(itemId);
			m_OnRevealDone.Enqueue(oncomplete);
			if (m_RevealAnchors.ContainsKey(eBodyPartId.DIRT_PARTS[index]))
			{
				RevealPuffController puff = m_RevealPuffs.Get();
				Vector3 position = m_RevealAnchors[eBodyPartId.DIRT_PARTS[index]].position;
				position.z = this.transform.position.z + REVEAL_DEPTH_OFFSET;
				puff.transform.position = position;
				puff.Play();
			}
			else
			{
				// With no anchor for that part, the puff is skipped and the queued id and callback
				// are handled at once.
				OnRevealEventTriggered(null);
			}
		}
	}

	public void SetFoodColourRamp(string foodId)
	{
		// Loads a texture only when the food id changes, for example
		// "Textures/FoodColourRamps/apple_ColourRamp" for "apple". The id is stored only if the
		// texture exists, so a missing ramp is tried again on every call.
		if (foodId.CompareTo(m_CurrentFoodColourRamp) != 0 && m_EatingParticles != null)
		{
			var ramp = Resources.Load<Texture>(string.Format(FOOD_COLOUR_RAMP_PATH, foodId));
			if (ramp != null)
			{
				m_CurrentFoodColourRamp = foodId;
				var renderer = m_EatingParticles.GetComponentInChildren<ParticleSystemRenderer>();
				if (renderer != null && renderer.material.HasProperty("_RampTex"))
				{
					renderer.material.SetTexture("_RampTex", ramp);
				}
			}
		}
	}

	public void PlayEatingParicles()
	{
		if (m_EatingParticles != null)
		{
			m_EatingParticles.Play();
		}
	}

	/// <summary>
	/// Only the first newly equipped armour plays an animation, and removals play none; the
	/// snapshot is refreshed either way.
	/// </summary>
	private void CheckForNewArmours()
	{
		for (int i = 0; i < m_CharacterData.EquippedArmours.Count; i++)
		{
			var armourId = m_CharacterData.EquippedArmours[i];
			if (!m_CurrentArmours.Contains(armourId))
			{
				OnArmourChanged(eArmourId.GetBodyPart(armourId));
				break;
			}
		}

		m_CurrentArmours = new List<eArmourId>(m_CharacterData.EquippedArmours);
	}

	private void OnArmourChanged(eBodyPartId bodyPartId)
	{
		// Maps the part to the armour type value: HEAD 1, BODY 2, LEGS 3, anything else 0. It is
		// set before the trigger.
		int animValue = 0;
		if (bodyPartId == eBodyPartId.HEAD)
		{
			animValue = 1;
		}
		else if (bodyPartId == eBodyPartId.BODY)
		{
			animValue = 2;
		}
		else if (bodyPartId == eBodyPartId.LEGS)
		{
			animValue = 3;
		}

		m_Animator.SetInteger(m_AnimatorData.ArmourTypeHash, animValue);
		m_Animator.SetTrigger(m_AnimatorData.EquipArmourHash);
	}

	private void CheckHappiness(bool forced = false)
	{
		// Exact float comparison; the reaction plays only when happiness is exactly 1.0.
		if (m_CurrentHappiness != m_CharacterData.Happiness || forced)
		{
			m_CurrentHappiness = m_CharacterData.Happiness;
			if (m_CurrentHappiness == 1.0f)
			{
				m_Animator.SetTrigger(m_AnimatorData.Reaction02Hash);
			}
			
			m_Animator.SetFloat(m_AnimatorData.HappinessHash, m_CurrentHappiness);
		}
	}

	private void CheckCleaniness()
	{
		// Unlike happiness, cleanliness sets no animator float; only reaching exactly 1.0 triggers
		// the reaction.
		if (m_CurrentCleaniness != m_CharacterData.Cleanliness)
		{
			m_CurrentCleaniness = m_CharacterData.Cleanliness;
			if (m_CurrentCleaniness == 1.0f)
			{
				m_Animator.SetTrigger(m_AnimatorData.Reaction02Hash);	
			}
		}
	}

	private void StartHeadFollow(Transform transform)
	{
		if (m_HeadFollow != null)
		{
			m_HeadFollow.SetFollowTransform(transform);
			m_HeadFollow.EnableHeadFollowing(true);
		}
	}

	private void EndHeadFollow()
	{
		if (m_HeadFollow != null)
		{
			m_HeadFollow.EnableHeadFollowing(false);
		}
	}

	private void GenerateDirtBoxes(string anchorName, Vector3 center, Vector3 size, eBodyPartId bodyPart)
	{
		Transform anchor = null;
		TransformExtensions.FindTransformContainingName(anchorName, this.transform, ref anchor, true, false);
		
		if (anchor != null)
		{
			BoxCollider collider = anchor.gameObject.AddComponent<BoxCollider>();
			collider.center = center;
			collider.size = size;

			CharacterChannelDirtController channelDirtController = anchor.gameObject.AddComponent<CharacterChannelDirtController>();
			channelDirtController.m_BodyPart = bodyPart;
		}
	}

	private void OpenMouth(bool open)
	{
		m_Animator.SetBool(m_AnimatorData.OpenMouthHash, open);
	}

	private void FeedCharacter()
	{
		m_Animator.SetTrigger(m_AnimatorData.MouthChewHash);
	}

	private void OnNewDecorationInScene()
	{
		m_Animator.SetTrigger(m_AnimatorData.PosReactionHash);
	}

	private void NoEatAnimation()
	{
		m_Animator.SetTrigger(m_AnimatorData.NoHash);
	}

	private RevealPuffController PuffFactory()
	{
		if (m_LoadedPuff == null)
		{
			m_LoadedPuff = Resources.Load<RevealPuffController>(REVEAL_PUFF_PATH);
		}

		if (m_LoadedPuff != null)
		{
			RevealPuffController puff = Instantiate(m_LoadedPuff);
			// Puffs are parented under the current flow view when one exists, otherwise they stay
			// at the scene root.
			if (!FlowManager.IsInstanceNull && FlowManager.Instance.CurrentView != null)
			{
				puff.transform.parent = FlowManager.Instance.CurrentView.transform;
			}
			// Handlers are attached once at creation and stay attached while the instance is
			// reused from the pool.
			puff.TriggerEvent += OnRevealEventTriggered;
			puff.OnSystemDone += OnRevealDone;
			return puff;
		}

		return null;
	}

	private void OnRevealEventTriggered(RevealPuffController puff)
	{
		if (m_RevealedItemIds.Count > 0)
		{
			StableDataManager.Instance.SelectItem(m_RevealedItemIds.Dequeue(), ActivityScrollableObject.eActivity.ARMOR, m_CharacterId);
		}

		if (m_OnRevealDone.Count > 0)
		{
			System.Action onDone = m_OnRevealDone.Dequeue();
			if (onDone != null)
			{
				onDone();
			}
		}
	}

	private void OnRevealDone(RevealPuffController puff)
	{
		// Returns the puff to the pool once its particle system reports done.
		m_RevealPuffs.Release(puff);
	}

	public void OnNotify(ISubject aSubject, object aArgs)
	{
		// Only the string "CharacterDataUpdated" from this character's own data re-checks armours,
		// happiness and cleanliness.
		if (aSubject == m_CharacterData && aArgs is string)
		{
			string str = aArgs as string;
			if (str.CompareTo("CharacterDataUpdated") == 0)
			{
				CheckForNewArmours();
				CheckHappiness();
				CheckCleaniness();
			}
		}
		else if (aSubject is StableTouchableGameController)
		{
			// A food controller sending a Transform starts head following; "CloseMouth" from any
			// touchable controller ends it.
			if (aSubject is FoodGameController)
			{
				if (aArgs is Transform)
				{
					StartHeadFollow(aArgs as Transform);
				}
			}

			if (aArgs is string)
			{
				string str = aArgs as string;
				if (str.CompareTo("OpenMouth") == 0)
				{
					OpenMouth(true);
				}
				else if (str.CompareTo("CloseMouth") == 0)
				{
					EndHeadFollow();
					OpenMouth(false);
				}
				else if (str.CompareTo("No") == 0)
				{
					NoEatAnimation();
				}
			}
			else if (aArgs is string[])
			{
				string[] args = aArgs as string[];
				// Expects exactly {"MouthChew", foodId}. The ramp is set before the chew trigger,
				// so the particles played when the chew timer ends show that food's colours.
				if (args.Length == 2 && args[0].CompareTo("MouthChew") == 0)
				{
					SetFoodColourRamp(args[1]);
					FeedCharacter();
				}
			}
		}
		else if (aSubject is DecorationItemManager && aArgs is string)
		{
			string arg = aArgs as string;
			if (arg.CompareTo("NewStickerInSceneThisSession") == 0)
			{
				OnNewDecorationInScene();
			}
		}
	}
}
