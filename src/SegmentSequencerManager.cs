/*
 * Lazily created singleton holding an ordered list of SegmentFrequencies read from the segment
 * sequencer JSON config, plus difficulty thresholds from general configuration.
 * GetSegmentFrequencies raises an encounter index by one step for each reward threshold the
 * character has reached, capped by a configured maximum, and clamps the result into the list.
 * Initialize loads the file the data server client returns and passes DataServerCallback, which
 * replaces the list when it gets data without error. LoadImmediate reads the default config path
 * without touching the instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using TelraTia.JsonUtilities;
using TelraTia.ProjectUtilities;
using TelraTia.DataStorage;
using Utilities;

public class SegmentSequencerManager : ScriptableObject
{
    private static SegmentSequencerManager m_Instance = null;

    // Keys
    public const string SEGMENT_SEQUENCER_FILE_KEY = "SegmentSequencer";

    private const string CONFIG_KEY_SEGMENT_TAG_FREQUENCIES = "OrderedSegmentTagFrequencies";
    private const string CONFIG_KEY_SEGMENT_DIFFICULTY_INCREASE = "SegmentDifficultyIncrease";
    private const string CONFIG_KEY_SEGMENT_DIFFICULTY_INCREASE_MAX = "SegmentDifficultyIncreaseMax";

    // Members
    private int m_MaxDifficultyIncrease = 0;
    /// <summary>
    /// Indexed by the adjusted encounter index.
    /// </summary>
    List<SegmentFrequencies> m_OrderedSegmentFrequencies = new List<SegmentFrequencies>();
    /// <summary>
    /// Thresholds on the number of rewards earned; each one met adds one step of difficulty.
    /// </summary>
    List<int> m_SegmentFrequencyDifficultyIncrease = new List<int>();

    public static SegmentSequencerManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                // Created on first access; after Kill the next access makes a new, empty instance
                // that needs Initialize.
                m_Instance = CreateInstance<SegmentSequencerManager>();
            }
            return m_Instance;
        }
    }

    public static bool IsInstanceNull
    {
        get
        {
            return m_Instance == null;
        }
    }

    public ValidationInfo ValidationInfo
    {
        get
        {
            // A new merged object is built on every access, so changes to it do not reach the
            // entries.
            ValidationInfo validationInfo = new ValidationInfo();
            foreach (SegmentFrequencies segmentFrequencies in m_OrderedSegmentFrequencies)
            {
                validationInfo.Merge(segmentFrequencies.Validation);
            }

            return validationInfo;
        }
    }

    public static void Kill()
    {
        if (m_Instance != null)
        {
            Destroy(m_Instance);
            m_Instance = null;
        }
    }

    public static List<SegmentFrequencies> LoadImmediate()
    {
        var jSONNode = CreateInstance<TelraTia.JsonUtilities.JSONFile>();
        var configPath = JSONFile.DefaultPathWithKey(SEGMENT_SEQUENCER_FILE_KEY, true);

        jSONNode.Initialize(configPath);
        return LoadSegmentFrequencies(jSONNode);
    }

    public void Initialize()
    {
        TelraTia.JsonUtilities.JSONFile file = DataServerClient.Instance.GetJSONFileForKey(SEGMENT_SEQUENCER_FILE_KEY, DataServerCallback);

        m_OrderedSegmentFrequencies.Clear(); // We want to make sure the contents are empty in case the reload has failed (ex.: Erroneous server config file). This would crash the game otherwise.
        // LoadSegmentFrequencies destroys the file object it is given.
        m_OrderedSegmentFrequencies = LoadSegmentFrequencies(file);

        m_SegmentFrequencyDifficultyIncrease = LoadDifficultyIncrease();
        m_MaxDifficultyIncrease = LoadMaxDifficultyIncrease();
    }

    public SegmentFrequencies GetSegmentFrequencies(eCharacterId characterId, int encounterIndex)
    {
        if (m_OrderedSegmentFrequencies.Count == 0)
        {
            return null;
        }

        // Example: thresholds [5, 10], maximum 1, 12 rewards earned: both thresholds are met,
        // giving 2, which is capped to 1, so encounter 3 becomes 4. With four entries, 4 is
        // clamped to index 3.
        encounterIndex = GetEncounterDifficultyIncrease(characterId, encounterIndex);

        return m_OrderedSegmentFrequencies[Mathf.Clamp(encounterIndex, 0, m_OrderedSegmentFrequencies.Count - 1)];
    }

    public int GetEncounterDifficultyIncrease(eCharacterId characterId, int encounterIndex)
    {
        int difficultyIncrease = 0;

        for (int i = 0; i < m_SegmentFrequencyDifficultyIncrease.Count; ++i)
        {
            // Each threshold is counted on its own, so the list need not be sorted.
            if (AchievementManager.Instance.GetNbRewardsEarned(characterId) >= m_SegmentFrequencyDifficultyIncrease[i])
            {
                ++difficultyIncrease;
            }
        }

        // A maximum of 0 turns the increase off.
        difficultyIncrease = Mathf.Clamp(difficultyIncrease, 0, m_MaxDifficultyIncrease);

        // Guards against a negative encounter index.
        return Mathf.Max(0, encounterIndex + difficultyIncrease);
    }

    //////////////////////////////////////////////////////////////////////////
    // PRIVATE METHODS ///////////////////////////////////////////////////////

    private static List<SegmentFrequencies> LoadSegmentFrequencies(JSONFile jsonFile)
    {
        List<string> keys = jsonFile.GetAllKeys();

        List<SegmentFrequencies> orderedSegmentFrequenciesList = new List<SegmentFrequencies>();
        // A missing key, a non-array value or non-table elements give an empty or shorter list
        // with no error. Entries keep file order.
        if (keys.Contains(CONFIG_KEY_SEGMENT_TAG_FREQUENCIES))
        {
            object segmentFrequencyObject = jsonFile.GetObjectValue(CONFIG_KEY_SEGMENT_TAG_FREQUENCIES);

            if (segmentFrequencyObject is ArrayList)
            {
                var segmentFrequencyList = segmentFrequencyObject as ArrayList;
                foreach (object segmentFrequencyData in segmentFrequencyList)
                {
                    if (segmentFrequencyData is Hashtable)
                    {
                        SegmentFrequencies segmentFrequencies = CreateInstance<SegmentFrequencies>();
                        segmentFrequencies.Deserialize(segmentFrequencyData as Hashtable);
                        orderedSegmentFrequenciesList.Add(segmentFrequencies);
                    }
                }
            }
        }

        // The file object is destroyed on every path, including when the key is missing.
        DestroyImmediate(jsonFile);

        return orderedSegmentFrequenciesList;
    }

    private static List<int> LoadDifficultyIncrease()
    {
        List<int> loadedSegmentDifficultyNbEncounters = new List<int>();

        ArrayList loadedSegmentFrequencyDifficultyIncreaseData = GenericFunctions.GetConfigurationArrayList(CONFIG_KEY_SEGMENT_DIFFICULTY_INCREASE);
        if (loadedSegmentFrequencyDifficultyIncreaseData != null)
        {
            foreach (object nbEncounters in loadedSegmentFrequencyDifficultyIncreaseData)
            {
                // Convert.ToInt32 throws on a value it cannot convert, such as a non-numeric
                // string.
                loadedSegmentDifficultyNbEncounters.Add(Convert.ToInt32(nbEncounters));
            }
        }

        return loadedSegmentDifficultyNbEncounters;
    }

    private static int LoadMaxDifficultyIncrease()
    {
        return ConfigurationManager.Instance.GetIntValue(CONFIG_KEY_SEGMENT_DIFFICULTY_INCREASE_MAX);
    }

    private void DataServerCallback(DataServerRequest r)
    {
        // An error or null data leaves the current list unchanged; the difficulty thresholds are
        // not reloaded here.
        if (!r.DidError && r.Data != null)
        {
            var jsonFile = CreateInstance<TelraTia.JsonUtilities.JSONFile>();
            jsonFile.ParseFromString(r.Data);

            m_OrderedSegmentFrequencies.Clear(); // We want to make sure the contents are empty in case the reload has failed (ex.: Erroneous server config file). This would crash the game otherwise.
            m_OrderedSegmentFrequencies = LoadSegmentFrequencies(jsonFile);
        }
    }
}
