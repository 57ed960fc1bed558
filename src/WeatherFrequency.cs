/*
 * Pairs a weather duration range with a FrequencyCalculator, built either from both values or from
 * a config Hashtable. The Hashtable constructor parses DurationRange itself. It then hands the
 * same table to FrequencyCalculator and merges that object's validation messages into its own.
 * Serialization writes the range as a two-item ArrayList, then lets the calculator add its own
 * keys to the same table.
 */
using System.Collections;
using UnityEngine;

public class WeatherFrequency
{
    private const string CONFIG_KEY_WEATHER_DURATION_RANGE = "DurationRange";
    
    private FrequencyCalculator m_Probability;
    private Vector2 m_DurationRange = Vector2.zero;
    
    private ValidationInfo m_ValidationInfo = new ValidationInfo();

    public WeatherFrequency(Vector2 duration, FrequencyCalculator probability)
    {
        m_DurationRange = duration;
        m_Probability = probability;
    }

    public WeatherFrequency(Hashtable hashTable)
    {
        m_ValidationInfo.Clear();

        if (hashTable.ContainsKey(CONFIG_KEY_WEATHER_DURATION_RANGE))
        {
            if (hashTable[CONFIG_KEY_WEATHER_DURATION_RANGE] is ArrayList)
            {
                ArrayList arrayList = hashTable[CONFIG_KEY_WEATHER_DURATION_RANGE] as ArrayList;
                // Two or more items set x and y from the first two and ignore the rest. One item
                // sets both ends to the same value, so [5] gives (5, 5). An empty list leaves (0,
                // 0) and records nothing.
                if (arrayList.Count >= 2)
                {
                    float x = m_DurationRange.x;
                    // float.TryParse writes 0 to x when parsing fails, so the preset copy is
                    // discarded: ["3", "abc"] yields (3, 0).
                    float.TryParse(arrayList[0].ToString(), out x);
                    m_DurationRange.x = x;

                    float y = m_DurationRange.y;
                    float.TryParse(arrayList[1].ToString(), out y);
                    m_DurationRange.y = y;
                }
                else if (arrayList.Count == 1)
                {
                    float x = m_DurationRange.x;
                    float.TryParse(arrayList[0].ToString(), out x);
                    m_DurationRange.x = x;
                    m_DurationRange.y = m_DurationRange.x;
                }
            }
            else
            {
                m_ValidationInfo.AddError("(" + GetType().ToString() + ") Config key DurationRange expects an array list of floats of 2 values. Using default value.");
            }
        }
        else
        {
            m_ValidationInfo.AddWarning("(" + GetType().ToString() + ") Config key DurationRange not found. Using default value.");
        }
        
        // Built from the whole table, so its keys share one key space with DurationRange.
        m_Probability = new FrequencyCalculator(hashTable);

        m_ValidationInfo.Merge(m_Probability.ValidationInfo);
    }

    // PROPERTIES ====================================================================

    public Vector2 DurationRange
    {
        get { return m_DurationRange; }
        set { m_DurationRange = value; }
    }

    public FrequencyCalculator Probability
    {
        get { return m_Probability; }
        set { m_Probability = value; }
    }

    public ValidationInfo Validation
    {
        get { return m_ValidationInfo; }
    }

    /// <summary>
    /// Serializes this instance into a Hashtable
    /// </summary>
    /// <returns>A Hashtable representing the serialized state of the instance.</returns>
    public Hashtable Serialize()
    {
        Hashtable tempHashtable = new Hashtable();
        AddToSerialization(tempHashtable);
        return tempHashtable;
    }

    /// <summary>
    /// Adds the values of this instance to a Hashtable object so they can be serialized 
    /// as part of a larger hashtable
    /// </summary>
    /// <param name="hashtable">The hashtable to add the values of this instance to.</param>
    public void AddToSerialization(Hashtable hashtable)
    {
        if (hashtable == null) return;

        ArrayList durationRange = new ArrayList();
        durationRange.Add(m_DurationRange.x);
        durationRange.Add(m_DurationRange.y);
        // Hashtable.Add throws if DurationRange is already in the table, and the calculator's keys
        // added next must not collide with it either.
        hashtable.Add(CONFIG_KEY_WEATHER_DURATION_RANGE, durationRange);

        m_Probability.AddToSerialization(hashtable);
    }
}
