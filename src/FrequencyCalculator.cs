/*
 * Chooses one key from a set of weighted options, giving skipped options a growing chance until
 * one is forced. Each calculator starts at its starting probability. Every selection raises all of
 * them by a fixed increment, clamped at 1, then resets the chosen one. Options at 1 are picked
 * first, uniformly. Otherwise the pick is random in proportion to the current probabilities.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using TelraTia.Extensions;

public class FrequencyCalculator
{
    public const float DEFAULT_START_PROBABILITY = 0.1f;
    public const int DEFAULT_NB_CYCLES_UNTIL_FORCED = 3;

    private const string CONFIG_KEY_WEATHER_START_PROBABILITY = "StartingProbability";
    private const string CONFIG_KEY_WEATHER_NB_CYCLES_UNTIL_FORCED = "NbCyclesUntilForced";
    private const string MISSING_CONFIG_WARNING = "({0}) Config key {1} not found. Using default value.";

    private float m_StartingProbability = DEFAULT_START_PROBABILITY;
    private int m_NbCyclesUntilForced = DEFAULT_NB_CYCLES_UNTIL_FORCED;
    /// <summary>
    /// Recomputed by Initialize from the starting probability and cycle count.
    /// </summary>
    private float m_Increment = 1f;
    private float m_CurrentProbability;
    private ValidationInfo m_ValidationInfo = new ValidationInfo();

    public FrequencyCalculator() { Initialize(); }
    public FrequencyCalculator(float startingProbability, int nbCyclesUntilForced) 
    {
        m_StartingProbability = startingProbability;
        m_NbCyclesUntilForced = nbCyclesUntilForced;
        Initialize();
    }
    public FrequencyCalculator(Hashtable hashtable)
    {
        if (hashtable.ContainsKey(CONFIG_KEY_WEATHER_START_PROBABILITY))
        {
            float.TryParse(hashtable[CONFIG_KEY_WEATHER_START_PROBABILITY].ToString(), out m_StartingProbability);
        }
        else
        {
            m_ValidationInfo.AddWarning(string.Format(MISSING_CONFIG_WARNING, GetType().ToString(), CONFIG_KEY_WEATHER_START_PROBABILITY));
        }

        if (hashtable.ContainsKey(CONFIG_KEY_WEATHER_NB_CYCLES_UNTIL_FORCED))
        {
            // Tries an integer first, then a float rounded to the nearest integer, so "2.6" gives
            // 3. This also reads back the "0.00" text that AddToSerialization writes.
            if(false == int.TryParse(hashtable[CONFIG_KEY_WEATHER_NB_CYCLES_UNTIL_FORCED].ToString(), out m_NbCyclesUntilForced))
            {
                float temp = 0f;
                if(float.TryParse(hashtable[CONFIG_KEY_WEATHER_NB_CYCLES_UNTIL_FORCED].ToString(), out temp))
                {
                    m_NbCyclesUntilForced = Mathf.RoundToInt(temp);
                }
                else
                {
                    m_ValidationInfo.AddError("(" + GetType().ToString() + ") Config key NbCyclesUntilForced expects value of type int: '" + hashtable[CONFIG_KEY_WEATHER_NB_CYCLES_UNTIL_FORCED].ToString() + "'. Using default value.");
                }
            }
        }
        else
        {
            m_ValidationInfo.AddWarning(string.Format(MISSING_CONFIG_WARNING, GetType().ToString(), CONFIG_KEY_WEATHER_NB_CYCLES_UNTIL_FORCED));
        }

		Initialize();
    }

    public float CurrentProbability
    {
        get { return m_CurrentProbability; }
        set { m_CurrentProbability = value; }
    }

    public bool IsForced
    {
        // Reached once enough cycles pass without selection, since IncrementCycle clamps at 1.
        get { return m_CurrentProbability >= 1f; }
    }

    public float StartingProbability
    {
        get { return m_StartingProbability; }
        set { m_StartingProbability = value; }
    }

    public int NbCyclesUntilForced
    {
        get { return m_NbCyclesUntilForced; }
        set { m_NbCyclesUntilForced = value; }
    }

    public ValidationInfo ValidationInfo
    {
        get { return m_ValidationInfo; }
    }


    public Hashtable Serialize()
    {
        Hashtable hashtable = new Hashtable();
        AddToSerialization(hashtable);
        return hashtable;
    }

    /// <summary>
    /// Hashtable.Add throws if either key is already present, so the target table must not already
    /// hold them.
    /// </summary>
    public void AddToSerialization(Hashtable hashtable)
    {
        if (hashtable != null)
        {
            hashtable.Add(CONFIG_KEY_WEATHER_START_PROBABILITY, m_StartingProbability.ToString("0.00"));
            // An integer written with "0.00", so 3 becomes "3.00".
            hashtable.Add(CONFIG_KEY_WEATHER_NB_CYCLES_UNTIL_FORCED, m_NbCyclesUntilForced.ToString("0.00"));
        }
    }

    public void Reset()
    {
        m_CurrentProbability = m_StartingProbability;
    }

    public void IncrementCycle()
    {
        m_CurrentProbability = Mathf.Clamp01(m_CurrentProbability + m_Increment);
    }

    /// <summary>
    /// Returns string.Empty for an empty dictionary. Probabilities change only when a forced or
    /// weighted pick succeeds.
    /// </summary>
    public static string ChooseNext(Dictionary<string, FrequencyCalculator> frequencies)
    {
        if (frequencies.Count == 0)
        {
            return string.Empty;
        }

        float probabilityTotal = 0f;
        List<string> choices = new List<string>();
        frequencies.ForEach(x => 
        {
            probabilityTotal += x.Value.CurrentProbability;
            if (x.Value.IsForced)
            {
                choices.Add(x.Key);
            }
        });

        if (choices.Count == 0)
        {
            // Example: A at 0.2 and B at 0.6 give shares 0.25 and 0.75. A roll of 0.5 passes A's
            // 0.25 and lands in B's cumulative 1.0.
            float rand = Random.value;
            float currProbability = 0f;

            foreach (string key in frequencies.Keys)
            {
                float ratio = frequencies[key].CurrentProbability / probabilityTotal;

                if (rand <= ratio + currProbability)
                {
                    choices.Add(key);
                    break;
                }
                currProbability += ratio;
            }
        }

        string selected = string.Empty;
        if (choices.Count > 0)
        {
            selected = choices[Random.Range(0, choices.Count)];
            // Resetting after the increment leaves the chosen key exactly at its starting
            // probability.
            frequencies.ForEach(x => x.Value.IncrementCycle());
            frequencies[selected].Reset();
        }
        else if (frequencies.Count > 0)
        {
            // Reached when no key passes, for example when every probability is zero and each
            // share is 0/0. The pick is uniform and changes no probabilities.
            List<string> keys = new List<string>(frequencies.Keys);
            selected = keys[Random.Range(0, keys.Count)];
            Debug.LogWarning("Frequency Calculator: All frequencies were at 0%. '" + selected + "' has been chosen randomly");
        }

        return selected;
    }

    private void Initialize()
    {
        // Example: a start of 0.1 over 3 cycles gives an increment of 0.3, so three skipped rounds
        // raise it to 1. A count of zero means probabilities never rise.
        if (m_NbCyclesUntilForced == 0)
        {
            m_Increment = 0f;
        }
        else
        {
            m_Increment = (1f - m_StartingProbability) / (m_NbCyclesUntilForced);
        }
        Reset();
    }
}
