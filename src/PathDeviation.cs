/*
 * Holds three integer path deviation limits: one horizontal limit, plus a forward minimum and
 * maximum. They are set from defaults, from explicit values or from a config Hashtable. The
 * Hashtable constructor reads each key independently and keeps the default when a key is missing
 * or has the wrong type. It records a warning or an error in the ValidationInfo exposed by
 * Validation. Serialize and AddToSerialization write the three values back under the same keys the
 * constructor reads.
 */
using System.Collections;

public class PathDeviation
{
    private const string CONFIG_KEY_MAX_HORIZONTAL_DEVIATION = "MaxHorizontalPathDeviation";
    private const string CONFIG_KEY_MIN_FORWARD_DEVIATION = "MinForwardPathDeviation";
    private const string CONFIG_KEY_MAX_FORWARD_DEVIATION = "MaxForwardPathDeviation";
    private const string MISSING_CONFIG_WARNING = "({0}) Config key {1} not found. Using default value.";

    public const int DEFAULT_HORIZONTAL_DEVIATION = 2;
    public const int DEFAULT_MIN_FORWARD_DEVIATION = 14;
    public const int DEFAULT_MAX_FORWARD_DEVIATION = 28;

    /// <summary>
    /// The field initialisers already hold the defaults, so the Hashtable constructor only
    /// overwrites the keys it finds with a usable value.
    /// </summary>
    private int m_HorizontalDeviation = DEFAULT_HORIZONTAL_DEVIATION;
    private int m_MinForwardDeviation = DEFAULT_MIN_FORWARD_DEVIATION;
    private int m_MaxForwardDeviation = DEFAULT_MAX_FORWARD_DEVIATION;
    /// <summary>
    /// Filled only by the Hashtable constructor; the other two constructors leave it as created.
    /// </summary>
    private ValidationInfo m_ValidationInfo = new ValidationInfo();

    public PathDeviation()
    {
        SetValues(DEFAULT_HORIZONTAL_DEVIATION, DEFAULT_MIN_FORWARD_DEVIATION, DEFAULT_MAX_FORWARD_DEVIATION);
    }

    public PathDeviation(int maxHorizontalDeviation, int minForwardDeviation, int maxForwardDeviation)
    {
        SetValues(maxHorizontalDeviation, minForwardDeviation, maxForwardDeviation);
    }

    /// <summary>
    /// A null table throws NullReferenceException at the first ContainsKey call. Missing keys add
    /// warnings and present keys of the wrong type add errors; either way, parsing continues with
    /// the next key.
    /// </summary>
    public PathDeviation(Hashtable hashTable)
    {
        m_ValidationInfo.Clear();
        if (hashTable.ContainsKey(CONFIG_KEY_MAX_HORIZONTAL_DEVIATION))
        {
            // Numbers are accepted only when boxed as double; a boxed int or a numeric string
            // fails this test and falls to the error branch.
            if (hashTable[CONFIG_KEY_MAX_HORIZONTAL_DEVIATION] is double)
            {
                // The cast truncates toward zero, so 2.9 becomes 2 and -2.9 becomes -2. A value
                // beyond int range gives an unspecified result in unchecked code.
                m_HorizontalDeviation = (int)(double)hashTable[CONFIG_KEY_MAX_HORIZONTAL_DEVIATION];
            }
            else
            {
                m_ValidationInfo.AddError("(" + GetType().ToString() + ") Config key MaxHorizontalPathDeviation expects value of type int. Using default value.");
            }
        }
        else
        {
            m_ValidationInfo.AddWarning(string.Format(MISSING_CONFIG_WARNING, GetType().ToString(), CONFIG_KEY_MAX_HORIZONTAL_DEVIATION));
        }

        if (hashTable.ContainsKey(CONFIG_KEY_MIN_FORWARD_DEVIATION))
        {
            if (hashTable[CONFIG_KEY_MIN_FORWARD_DEVIATION] is double)
            {
                m_MinForwardDeviation = (int)(double)hashTable[CONFIG_KEY_MIN_FORWARD_DEVIATION];
            }
            else
            {
                m_ValidationInfo.AddError("(" + GetType().ToString() + ") Config key MinForwardPathDeviation expects value of type int. Using default value.");
            }
        }
        else
        {
            m_ValidationInfo.AddWarning(string.Format(MISSING_CONFIG_WARNING, GetType().ToString(), CONFIG_KEY_MIN_FORWARD_DEVIATION));
        }

        if (hashTable.ContainsKey(CONFIG_KEY_MAX_FORWARD_DEVIATION))
        {
            if (hashTable[CONFIG_KEY_MAX_FORWARD_DEVIATION] is double)
            {
                m_MaxForwardDeviation = (int)(double)hashTable[CONFIG_KEY_MAX_FORWARD_DEVIATION];
            }
            else
            {
                m_ValidationInfo.AddError("(" + GetType().ToString() + ") Config key MaxForwardPathDeviation expects value of type int. Using default value.");
            }
        }
        else
        {
            m_ValidationInfo.AddWarning(string.Format(MISSING_CONFIG_WARNING, GetType().ToString(), CONFIG_KEY_MAX_FORWARD_DEVIATION));
        }
    }

    // PROPERTIES ====================================================================

    public int MaxHorizontalDeviation
    {
        get { return m_HorizontalDeviation; }
        set { m_HorizontalDeviation = value; }
    }

    public int MinForwardDeviation
    {
        get { return m_MinForwardDeviation; }
        set { m_MinForwardDeviation = value; }
    }

    public int MaxForwardDeviation
    {
        get { return m_MaxForwardDeviation; }
        set { m_MaxForwardDeviation = value; }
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
        // A null table is ignored silently rather than raising an error.
        if (hashtable == null) return;

        // Hashtable.Add throws ArgumentException if any of these keys is already present, so the
        // target table must not already hold path deviation keys.
        hashtable.Add(CONFIG_KEY_MAX_HORIZONTAL_DEVIATION, m_HorizontalDeviation);
        hashtable.Add(CONFIG_KEY_MIN_FORWARD_DEVIATION, m_MinForwardDeviation);
        hashtable.Add(CONFIG_KEY_MAX_FORWARD_DEVIATION, m_MaxForwardDeviation);
    }

    /// <summary>
    /// Stores the three values as given and does not touch the validation info; the default and
    /// explicit constructors both route through here.
    /// </summary>
    public void SetValues(int maxHorizontalDeviation, int minForwardDeviation, int maxForwardDeviation)
    {
        m_HorizontalDeviation = maxHorizontalDeviation;
        m_MinForwardDeviation = minForwardDeviation;
        m_MaxForwardDeviation = maxForwardDeviation;
    }
}
