/*
 * Holds the monument spawning settings read from configuration: three integer counts, plus a
 * WeatherFrequency for the "Off" setting and one for the "On" setting. The Hashtable constructor
 * reads each setting, recording a warning for a missing key and an error for an On/Off value that
 * is not a Hashtable, while the parameterless constructor keeps the defaults. The On/Off getters
 * create a default WeatherFrequency on first access when none was read. AddToSerialization writes
 * all five settings back under the same keys the constructor reads.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Container to store specifics about monument spawning when no FrequencyCalculator is presented.
/// </summary>
public class MonumentFrequency
{
  #region Constants

	private const string		CONFIG_KEY_FIRST_ENCOUNTER = "FirstBiomeEncounter";
	private const string		CONFIG_KEY_ENCOUNTER_FREQ = "EncounterFrequency";
	private const string		CONFIG_KEY_MAX_REPETITION = "MaxRepetition";
	private const string CONFIG_KEY_OFF_SETTING = "Off";
  private const string CONFIG_KEY_ON_SETTING = "On";
  /// <summary>
  /// Filled with the class type and the key. For example, a missing MaxRepetition gives
  /// "(MonumentFrequency) Config key MaxRepetition not found. Using default value." The same text
  /// is also used for the error raised when an On or Off value is present but not a Hashtable.
  /// </summary>
  private const string MISSING_CONFIG_WARNING = "({0}) Config key {1} not found. Using default value.";

  #endregion

  #region Variables

	private WeatherFrequency m_Off;
	private WeatherFrequency m_On;
	/// <summary>
	/// The values 2, 1 and 1 stay in effect whenever the table lacks the matching key or is null.
	/// </summary>
	private int m_MaxRepetition = 2;
	private int m_FirstEncounter = 1;
	private int m_EncounterFreq = 1;
  private ValidationInfo m_ValidationInfo = new ValidationInfo();

  #endregion

  #region Constructors
  public MonumentFrequency()
  {
    m_MaxRepetition	= 2;
    m_FirstEncounter = 1;
    m_EncounterFreq	= 1;
    m_On = null;
    m_Off = null;
  }

	public MonumentFrequency(Hashtable hashTable)
	{
    m_ValidationInfo.Clear();

    // A null table leaves every default in place and records nothing.
    if (hashTable != null)
		{
			if (hashTable.ContainsKey(CONFIG_KEY_OFF_SETTING))
			{
        if (hashTable[CONFIG_KEY_OFF_SETTING] is Hashtable)
        {
          m_Off = new WeatherFrequency(hashTable[CONFIG_KEY_OFF_SETTING] as Hashtable);
        }
        else
        {
          // A present but non-Hashtable value counts as an error, not as the warning a missing key
          // gives. m_Off stays null, and the getter later supplies a default.
          m_ValidationInfo.AddError(string.Format(MISSING_CONFIG_WARNING, this.GetType(), CONFIG_KEY_OFF_SETTING));
        }
			}
      else
      {
        m_ValidationInfo.AddWarning(string.Format(MISSING_CONFIG_WARNING, this.GetType(), CONFIG_KEY_OFF_SETTING));
      }

			if (hashTable.ContainsKey(CONFIG_KEY_ON_SETTING))
			{
        if (hashTable[CONFIG_KEY_ON_SETTING] is Hashtable)
        {
          m_On = new WeatherFrequency(hashTable[CONFIG_KEY_ON_SETTING] as Hashtable);
        }
        else
        {
          m_ValidationInfo.AddError(string.Format(MISSING_CONFIG_WARNING, this.GetType(), CONFIG_KEY_ON_SETTING));
        }
			}
      else
      {
        m_ValidationInfo.AddWarning(string.Format(MISSING_CONFIG_WARNING, this.GetType(), CONFIG_KEY_ON_SETTING));
      }

			if (hashTable.ContainsKey(CONFIG_KEY_MAX_REPETITION))
			{
				// int.TryParse writes 0 on failure, so an unparsable value such as "two" sets the
				// count to 0 instead of keeping 2, and no validation message is added. The same
				// holds for the two counts below.
				int.TryParse(hashTable[CONFIG_KEY_MAX_REPETITION].ToString(), out m_MaxRepetition);
			}
      else
      {
        m_ValidationInfo.AddWarning(string.Format(MISSING_CONFIG_WARNING, this.GetType(), CONFIG_KEY_MAX_REPETITION));
      }

			if (hashTable.ContainsKey(CONFIG_KEY_FIRST_ENCOUNTER))
			{
				int.TryParse(hashTable[CONFIG_KEY_FIRST_ENCOUNTER].ToString(), out m_FirstEncounter);
			}
      else
      {
        m_ValidationInfo.AddWarning(string.Format(MISSING_CONFIG_WARNING, this.GetType(), CONFIG_KEY_FIRST_ENCOUNTER));
      }

      if (hashTable.ContainsKey(CONFIG_KEY_ENCOUNTER_FREQ))
			{
				int.TryParse(hashTable[CONFIG_KEY_ENCOUNTER_FREQ].ToString(), out m_EncounterFreq);
			}
      else
      {
        m_ValidationInfo.AddWarning(string.Format(MISSING_CONFIG_WARNING, this.GetType(), CONFIG_KEY_ENCOUNTER_FREQ));
      }
		}
	}
  #endregion

  #region Properties
  public int MaxRepetition
  {
    get { return m_MaxRepetition; }
    set { m_MaxRepetition = value; }
  }

  public int FirstEncounter
  {
    get { return m_FirstEncounter; }
    set { m_FirstEncounter = value; }
  }

  public int EncounterFreq
  {
    get { return m_EncounterFreq; }
    set { m_EncounterFreq = value; }
  }
	public WeatherFrequency Frequency_Off
	{
		get
		{
			// Fills a missing Off setting lazily, so this getter never returns null. The created
			// default is stored in the field and returned again on later calls.
			SetDefaultValues(ref m_Off);
			return m_Off;
		}
	}

	public WeatherFrequency Frequency_On
	{
		get
		{
			SetDefaultValues(ref m_On);
			return m_On;
		}
	}

  public ValidationInfo ValidationInfo
  {
    get { return m_ValidationInfo; }
  }
  #endregion

  #region Methods
  public Hashtable Serialize()
  {
    Hashtable hashTable = new Hashtable();
    AddToSerialization(hashTable);
    return hashTable;
  }

	/// <summary>
	/// Hashtable.Add throws ArgumentException if a key is already present, so the given table must
	/// not already hold these keys. A null table writes nothing.
	/// </summary>
	public void AddToSerialization(Hashtable hashtable)
	{
    if (hashtable != null)
    {
      hashtable.Add(CONFIG_KEY_MAX_REPETITION,  (m_MaxRepetition));
      hashtable.Add(CONFIG_KEY_FIRST_ENCOUNTER, (m_FirstEncounter));
      hashtable.Add(CONFIG_KEY_ENCOUNTER_FREQ,  (m_EncounterFreq));
      // Reading through the properties rather than the fields forces the default On/Off settings
      // to exist, so both are always written.
      hashtable.Add(CONFIG_KEY_OFF_SETTING, Frequency_Off.Serialize());
      hashtable.Add(CONFIG_KEY_ON_SETTING, Frequency_On.Serialize());
    }
	}

  /// <summary>
  /// Passed by reference so the new default replaces the field itself. A non-null value is left
  /// untouched.
  /// </summary>
  private void SetDefaultValues(ref WeatherFrequency freq)
  {
    if (freq == null)
    {
      freq = new WeatherFrequency(new Vector2(10f, 20f), new FrequencyCalculator(0.1f, 5));
    }
  }
  #endregion
}
