/*
 * Chooses and runs the pair of companion riders for a run. Initialize picks up to two other
 * characters, preferring locked ones, and builds them into the left and right controllers. Each
 * time side-scrolling starts, a counter checked against a configured frequency decides whether the
 * riders appear, and when side-scrolling ends both are told to break away. The owner forwards
 * per-frame UpdateSpeed and UpdatePosition calls to both controllers. Neigh sounds play once when
 * a rider first reaches the matching state, and again on leaving if riders were spawned.
 */
using TelraTia.Extensions;
using JalriZa.Extensions;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ExtraGuardianSpawner : MonoBehaviour, ITieredOptimization
{
    [SerializeField] private ExtraGuardianController m_ExtraGuardianLeft;
    [SerializeField] private ExtraGuardianController m_ExtraGuardianRight;

    [Header("SFX")]
    [SerializeField] private AudioClip m_BiomeTransition;
    [SerializeField] private List<AudioClip> m_SpawnSFX;

    /// <summary>
    /// Predicts the check that OnSideScrollingChanged makes before incrementing the counter. With
    /// frequency 2, attempts 0, 2 and 4 spawn. A frequency of 0 or less never spawns.
    /// </summary>
    public bool WillSpawnOnNext => m_CanSpawn && m_ExtraGuardianFrequency > 0 && m_CurrentExtraGuardianAttempt % m_ExtraGuardianFrequency == 0;

    private const int NUM_EXTRA_GUARDIANS = 2;
    private const string CONFIG_EXTRA_GUARDIAN_FREQUENCY = "ExtraGuardianFrequency";

    private const int NUM_OF_NEIGHS_SFX_START = 3;
    private const int NUM_OF_NEIGHS_SFX_END = 2;
    private const float NEIGH_DELAY_MIN = 0.75f;
    private const float NEIGH_DELAY_MAX = 1.25f;

    /// <summary>
    /// Counts side-scrolling starts. The spawn check reads it before it is incremented.
    /// </summary>
    private int m_CurrentExtraGuardianAttempt;
    private eCharacterId m_CurrentRunCharacter = eCharacterId.LILY;
    private bool m_IsInitialized;
    private int m_ExtraGuardianFrequency = 2;
    private bool m_CanSpawn = true;
    private bool m_HasPlayedNeighOnceOnMatchUp;
    private bool m_HasSpawnedGuardian;

    private void Awake()
    {
        this.Optimize();
    }

    private void OnDestroy()
    {
        FrameUpdateVariables.OnSideScrollingChanged -= OnSideScrollingChanged;
    }

    public void Initialize(eCharacterId characterId)
    {
        // When spawning is disabled, nothing is selected, built or subscribed.
        if (!m_CanSpawn)
        {
            return;
        }

        // The run character, frequency and event subscription are set up only once. Later calls
        // only pick new riders, so the character excluded from selection is always the one from
        // the first call.
        if (!m_IsInitialized)
        {
            m_CurrentRunCharacter = characterId;
            // Falls back to 2 when the configuration has no value.
            m_ExtraGuardianFrequency = ConfigurationManager.Instance.GetIntValue(CONFIG_EXTRA_GUARDIAN_FREQUENCY, NUM_EXTRA_GUARDIANS);
            FrameUpdateVariables.OnSideScrollingChanged += OnSideScrollingChanged;
            m_IsInitialized = true;
        }

        List<eCharacterId> extraGuardianIds = SelectExtraGuardians();

        if (extraGuardianIds.Count > 0)
        {
            m_ExtraGuardianLeft.Initialize(extraGuardianIds[0], GetCharacterData(extraGuardianIds[0]));

            // The right controller is initialized only when a second character was found.
            if (extraGuardianIds.Count > 1)
            {
                m_ExtraGuardianRight.Initialize(extraGuardianIds[1], GetCharacterData(extraGuardianIds[1]));
            }
        }
    }

    public void UpdateSpeed()
    {
        m_ExtraGuardianLeft.UpdateSpeed();
        m_ExtraGuardianRight.UpdateSpeed();
    }

    public void UpdatePosition()
    {
        PlayNeighOnMatchUp();

        m_ExtraGuardianLeft.UpdatePosition();
        m_ExtraGuardianRight.UpdatePosition();
    }

    private void OnSideScrollingChanged(bool isSideScrolling)
    {
        if (isSideScrolling)
        {
            // The decision uses the count before the increment. For example, with frequency 3 only
            // the first, fourth and seventh starts spawn.
            m_HasSpawnedGuardian = m_ExtraGuardianFrequency > 0 && m_CurrentExtraGuardianAttempt % m_ExtraGuardianFrequency == 0;
            m_CurrentExtraGuardianAttempt++;

            if (m_HasSpawnedGuardian)
            {
                if (m_BiomeTransition != null)
                {
                    AudioManager.Instance.PlaySFX(m_BiomeTransition);
                }

                m_ExtraGuardianLeft.StartExtraGuardian();
                m_ExtraGuardianRight.StartExtraGuardian();
            }
        }
        else
        {
            // Both riders are told to break away at every end of side-scrolling, whether or not
            // they were started.
            m_ExtraGuardianLeft.BreakAwayExtraGuardian();
            m_ExtraGuardianRight.BreakAwayExtraGuardian();
            PlayNeighIfGuardianWasSpawned();
        }
    }

    private List<eCharacterId> SelectExtraGuardians()
    {
        List<eCharacterId> extraGuardiansList = new List<eCharacterId>();
        // Locked characters are tried first, and unlocked ones only fill any remaining slots.
        SetExtraGuardians(ref extraGuardiansList, true);

        if (extraGuardiansList.Count < NUM_EXTRA_GUARDIANS)
        {
            SetExtraGuardians(ref extraGuardiansList, false);
        }

        return extraGuardiansList;
    }

    private void SetExtraGuardians(ref List<eCharacterId> currentGuardianList, bool isLocked)
    {
        List<eCharacterId> characterList = isLocked ? StoreExtensions.GetLockedCharacters() : StoreExtensions.GetUnlockedCharacters();
 
        // The run's own character is never picked as a companion.
        if (characterList.Contains(m_CurrentRunCharacter))
        {
            characterList.Remove(m_CurrentRunCharacter);
        }

        int characterIndex = 0;

        // Picks at random without replacement until two are chosen or the list runs out.
        while (characterList.Count > 0 && currentGuardianList.Count < NUM_EXTRA_GUARDIANS)
        {
            characterIndex = UnityEngine.Random.Range(0, characterList.Count);

            currentGuardianList.Add(characterList[characterIndex]);
            characterList.RemoveAt(characterIndex);
        }
    }

    private CharacterData GetCharacterData(eCharacterId characterId)
    {
        CharacterData characterData = new CharacterData();
        characterData.Update(characterId, true);

        // Locked characters are given the PETAL armour set.
        if (characterId.IsItemLocked())
        {
            characterData.SetArmorSet(characterId, eArmourId.eEnhancement.PETAL);
        }

        return characterData;
    }

    private void PlayNeighSFX(int numberOfNeighsToPlay)
    {
        // Nothing plays unless there are at least as many clips as requested. The in-place shuffle
        // makes the played clips distinct and random.
        if (m_SpawnSFX.Count > 0 && m_SpawnSFX.Count >= numberOfNeighsToPlay)
        {
            m_SpawnSFX.Shuffle();
            float delay = 0f;

            for (int i = 0; i < numberOfNeighsToPlay; i++)
            {
                // The delay is i times the latest random value, not a running sum. With random
                // draws of 1.0 and then 0.8, the three neighs start at 0, 1.0 and 1.6.
                AudioManager.Instance.PlaySFX(m_SpawnSFX[i], i * delay);
                delay = UnityEngine.Random.Range(NEIGH_DELAY_MIN, NEIGH_DELAY_MAX);
            }
        }
    }

    private void PlayNeighOnMatchUp()
    {
        // Plays at most once per side-scrolling segment. PlayNeighIfGuardianWasSpawned clears the
        // flag.
        if (!m_HasPlayedNeighOnceOnMatchUp)
        {
            if (m_ExtraGuardianLeft.IsInMatchingState || m_ExtraGuardianRight.IsInMatchingState)
            {
                PlayNeighSFX(NUM_OF_NEIGHS_SFX_START);
                m_HasPlayedNeighOnceOnMatchUp = true;
            }
        }
    }

    private void PlayNeighIfGuardianWasSpawned()
    {
        if (m_HasSpawnedGuardian)
        {
            PlayNeighSFX(NUM_OF_NEIGHS_SFX_END);
        }

        // Both flags reset here so the next segment starts fresh.
        m_HasSpawnedGuardian = false;
        m_HasPlayedNeighOnceOnMatchUp = false;
    }

    public void LowEndOptimization()
    {
        // Low-end tiers remove the spawner object entirely, and OnDestroy then drops the event
        // subscription.
        Destroy(gameObject);
    }

    public void MidEndOptimization()
    {
        m_CanSpawn = true;
    }

    public void HighEndOptimization()
    {
        m_CanSpawn = true;
    }

    public void LowEndAndroidOptimization()
    {
        Destroy(gameObject);
    }
}
