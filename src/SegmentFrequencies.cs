/*
 * Holds one entry of the ordered list SegmentSequencerManager loads: the first segment's tag and a
 * FrequencyCalculator for each looping segment tag. Deserialize fills these from a parsed config
 * hashtable, replacing the earlier tag frequencies. Missing keys are recorded as warnings and
 * malformed data as errors in the validation info, which callers read through Validation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TelraTia.DataStorage;
using Utilities;

public class SegmentFrequencies : ScriptableObject
{
    // CHARACTER CONFIG KEYS ///////////////////////////////////////////////////
    private const string CONFIG_KEY_STARTING_TAG = "StartingTag";
    private const string CONFIG_KEY_LOOPING_TAGS = "LoopingTags";
    private const string CONFIG_KEY_SEGMENT_TAG = "Tag";
    private const string CONFIG_KEY_SEGMENT_STARTING_PROBABILITY = "StartingProbability";
    private const string CONFIG_KEY_SEGMENT_NB_CYCLES_UNTIL_FORCED = "NbCyclesUntilForced";

    private const string MISSING_CONFIG_WARNING = "({0}) Config key {1} not found. Using default value.";

    private string m_StartingTag = string.Empty;
    /// <summary>
    /// Keyed by segment tag; when a tag repeats in the config, its first entry wins.
    /// </summary>
    Dictionary<string, FrequencyCalculator> m_TagFrequencies = new Dictionary<string, FrequencyCalculator>();
    private ValidationInfo m_ValidationInfo = new ValidationInfo();

    // PROPERTIES ////////////////////////////////////////////////////////// //

    public string FirstSegmentTag
    {
        get
        {
            return m_StartingTag;
        }

        set
        {
            m_StartingTag = value;
        }
    }

    public Dictionary<string, FrequencyCalculator> TagFrequencies
    {
        get
        {
            return m_TagFrequencies;
        }

        set
        {
            m_TagFrequencies = value;
        }
    }

    public ValidationInfo Validation
    {
        get
        {
            return m_ValidationInfo;
        }
    }

    // METHODS /////////////////////////////////////////////////////////// //

    public void Deserialize(Hashtable hashTable)
    {
        // Clearing first makes repeated calls replace rather than merge. The starting tag is not
        // reset, so when its key is missing the previously loaded tag stays.
        m_TagFrequencies.Clear();
        m_ValidationInfo.Clear();

        if (hashTable.ContainsKey(CONFIG_KEY_STARTING_TAG))
        {
            m_StartingTag = (string)hashTable[CONFIG_KEY_STARTING_TAG];
        }
        else
        {
            m_ValidationInfo.AddWarning(string.Format(MISSING_CONFIG_WARNING, GetType().ToString(), CONFIG_KEY_STARTING_TAG));
        }

        if (hashTable.ContainsKey(CONFIG_KEY_LOOPING_TAGS))
        {
            if (hashTable[CONFIG_KEY_LOOPING_TAGS] is ArrayList)
            {
                ArrayList chatSessionTables = hashTable[CONFIG_KEY_LOOPING_TAGS] as ArrayList;

                string tag = string.Empty;
                float frequency = 0.1f;
                int cyclesUntilForced = 3;
                foreach (object dataObject in chatSessionTables)
                {
                    // Defaults are reset for each entry so a missing field does not inherit the
                    // previous entry's value: probability 0.1 and 3 cycles.
                    tag = string.Empty;
                    frequency = 0.1f;
                    cyclesUntilForced = 3;
                    if (dataObject is Hashtable)
                    {
                        Hashtable table = dataObject as Hashtable;
                        if (table.ContainsKey(CONFIG_KEY_SEGMENT_TAG))
                        {
                            tag = (string)table[CONFIG_KEY_SEGMENT_TAG];
                        }

                        if (table.ContainsKey(CONFIG_KEY_SEGMENT_STARTING_PROBABILITY))
                        {
                            // float.TryParse sets frequency to 0 on failure, so an unparsable
                            // value gives 0 rather than the 0.1 default; the same holds for the
                            // cycle count below.
                            float.TryParse(table[CONFIG_KEY_SEGMENT_STARTING_PROBABILITY].ToString(), out frequency);
                        }

                        if (table.ContainsKey(CONFIG_KEY_SEGMENT_NB_CYCLES_UNTIL_FORCED))
                        {
                            int.TryParse(table[CONFIG_KEY_SEGMENT_NB_CYCLES_UNTIL_FORCED].ToString(), out cyclesUntilForced);
                        }

                        // Entries with no tag, or repeating a tag already added, are skipped
                        // without a warning.
                        if (!string.IsNullOrEmpty(tag) && !m_TagFrequencies.ContainsKey(tag))
                        {
                            m_TagFrequencies.Add(tag, new FrequencyCalculator(frequency, cyclesUntilForced));
                        }
                    }
                    else
                    {
                        // One error is added for each non-table element, and the loop goes on with
                        // the rest.
                        m_ValidationInfo.AddError("Expecting an ArrayList of HashTables for config key " + CONFIG_KEY_LOOPING_TAGS + ".");
                    }
                }
            }
            else
            {
                m_ValidationInfo.AddError("Config key " + CONFIG_KEY_LOOPING_TAGS + " expects a hashTable.");
            }
        }
        else
        {
            m_ValidationInfo.AddWarning(string.Format(MISSING_CONFIG_WARNING, GetType().ToString(), CONFIG_KEY_LOOPING_TAGS));
        }
    }

    public Hashtable Serialize()
    {
        Hashtable hashTable = new Hashtable();

        return hashTable;
    }
}
