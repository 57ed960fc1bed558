/*
 * Builds the settings of one biome from a parsed configuration Hashtable. The constructor records
 * the id and runs Deserialize, which hands the whole table to Topography and PathDeviation, reads
 * the weather entries into a dictionary and builds the three monument settings from their own
 * sub-tables. The validation messages of every part are merged into one ValidationInfo. Any part
 * the table did not supply is then replaced with a default-constructed instance, so after
 * construction none of the five part properties is null.
 */
using TelraTia.JsonUtilities;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Configuration for a single biome: topography, path deviation, weather frequencies and monument frequencies.
/// </summary>
public class BiomeData
{
  #region Constants

  /// <summary>
  /// Top-level keys of the biome table. Each value must itself be a Hashtable, or that section is
  /// skipped and a default is kept.
  /// </summary>
  public const string CONFIG_KEY_WEATHER_FREQUENCIES	= "WeatherFrequencies"	;
	public const string CONFIG_KEY_HORIZON_MONUMENT_FREQ = "HorizonMonumentFrequency"	;
	public const string CONFIG_KEY_TUNNEL_MONUMENT_FREQ = "TunnelMonumentFrequencies"	;
	public const string CONFIG_KEY_SIDE_MONUMENT_FREQ = "SideMonumentFrequencies";

  #endregion

  #region Variables

  private eBiomeId m_BiomeId = eBiomeId.DESERT;
  private Topography m_TopographyValues;
  private PathDeviation m_PathValues;
	/// <summary>
	/// Keyed by the weather id from the configuration and holding only entries whose value was a
	/// Hashtable, so a biome without a weather section gets an empty dictionary, not null.
	/// </summary>
	private Dictionary<string, WeatherFrequency> m_WeatherValues = new Dictionary<string, WeatherFrequency>();
	private FrequencyCalculator m_HorizonMonument;
	private MonumentFrequency m_TunnelMonument;
	private MonumentFrequency m_SideMonument;

  //Validation
  private ValidationInfo m_ValidationInfo = new ValidationInfo();

  #endregion

  #region Properties

  /// <summary>
  /// ID of this biome driving the scene setup.
  /// </summary>
  public eBiomeId Id
  {
    get{ return m_BiomeId; }
  }

  /// <summary>
  /// Data for how the terrain should be shaped per biome.
  /// </summary>
  public Topography TopographyValues
  {
    get { return m_TopographyValues; }
  }

  /// <summary>
  /// Data for how far the path with deviate from center per biome.
  /// </summary>
  public PathDeviation DeviationValues
  {
    get { return m_PathValues; }
  }

	/// <summary>
	/// A collection of weather frequencies keyed by the weather id.
	/// </summary>
	public Dictionary<string, WeatherFrequency> WeatherValues
	{
		get { return m_WeatherValues; }
	}

	public FrequencyCalculator HorizonMonument
	{
		get { return m_HorizonMonument; }
	}

	public MonumentFrequency TunnelMonument
	{
		get { return m_TunnelMonument; }
	}

	public MonumentFrequency SideMonument
	{
		get { return m_SideMonument; }
	}

  public ValidationInfo ValidationInfo
  {
    get { return m_ValidationInfo; }
  }
  #endregion

  #region Constructors

  public BiomeData(eBiomeId id, object serialization)
  {
		m_BiomeId = id;
    Deserialize(serialization);

    // Deserialize leaves these fields null when the input is not a Hashtable or a section is
    // absent. The defaults below let callers use every part without null checks.
    if (m_TopographyValues == null)
    {
      m_TopographyValues = new Topography();
    }

    if (m_PathValues == null)
    {
      m_PathValues = new PathDeviation();
    }

		if (m_HorizonMonument == null)
		{
			m_HorizonMonument = new FrequencyCalculator();
		}

		if (m_TunnelMonument == null)
		{
			m_TunnelMonument = new MonumentFrequency();
		}

		if (m_SideMonument == null)
		{
			m_SideMonument = new MonumentFrequency();
		}
  }
  #endregion

  #region Methods

  private void Deserialize(object serialization)
  {
    // Both are reset first so the results reflect only this input.
    m_ValidationInfo.Clear();
		m_WeatherValues.Clear();

    // Any other input, including null, parses nothing and records no warning, leaving every part
    // to the constructor's defaults.
    if (serialization is Hashtable)
    {
      Hashtable dataTable = serialization as Hashtable;
      // Topography and PathDeviation read their values straight from the biome table itself, not
      // from a nested section.
      m_TopographyValues = new Topography(dataTable);
      m_ValidationInfo.Merge(m_TopographyValues.Validation);

      m_PathValues = new PathDeviation(dataTable);
      m_ValidationInfo.Merge(m_PathValues.Validation);

      //Read in the weather information.
      if (dataTable.ContainsKey(CONFIG_KEY_WEATHER_FREQUENCIES) && dataTable[CONFIG_KEY_WEATHER_FREQUENCIES] is Hashtable)
      {
        Hashtable weatherTable = dataTable[CONFIG_KEY_WEATHER_FREQUENCIES] as Hashtable;
        foreach (string key in weatherTable.Keys)
        {
          // An id already in the dictionary keeps its first entry and only raises a warning.
          if (m_WeatherValues.ContainsKey(key))
          {
            m_ValidationInfo.AddWarning("Duplicate weather ids found in weather frequency table for " + m_BiomeId.ToString());
          }
          else if (weatherTable[key] is Hashtable)
          {
            WeatherFrequency freqTable = new WeatherFrequency(weatherTable[key] as Hashtable);
            m_ValidationInfo.Merge(freqTable.Validation);
						 m_WeatherValues.Add(key, freqTable);
          }
          else
          {
            // A non-Hashtable entry is skipped with a warning, so one bad weather id does not stop
            // the rest from loading.
            m_ValidationInfo.AddWarning("Weather entry in table expects a hash for " + key + " in " + m_BiomeId.ToString());
          }
        }
      }

			// A missing or malformed monument section records no warning here, and the constructor
			// substitutes a default instance afterwards.
			if (dataTable.ContainsKey(CONFIG_KEY_HORIZON_MONUMENT_FREQ) && dataTable[CONFIG_KEY_HORIZON_MONUMENT_FREQ] is Hashtable)
			{
				m_HorizonMonument = new FrequencyCalculator(dataTable[CONFIG_KEY_HORIZON_MONUMENT_FREQ] as Hashtable);
				m_ValidationInfo.Merge(m_HorizonMonument.ValidationInfo);
			}

			if (dataTable.ContainsKey(CONFIG_KEY_TUNNEL_MONUMENT_FREQ) && dataTable[CONFIG_KEY_TUNNEL_MONUMENT_FREQ] is Hashtable)
			{
				m_TunnelMonument = new MonumentFrequency(dataTable[CONFIG_KEY_TUNNEL_MONUMENT_FREQ] as Hashtable);
				m_ValidationInfo.Merge(m_TunnelMonument.ValidationInfo);
			}

			if (dataTable.ContainsKey(CONFIG_KEY_SIDE_MONUMENT_FREQ) && dataTable[CONFIG_KEY_SIDE_MONUMENT_FREQ] is Hashtable)
			{
				m_SideMonument = new MonumentFrequency(dataTable[CONFIG_KEY_SIDE_MONUMENT_FREQ] as Hashtable);
				m_ValidationInfo.Merge(m_SideMonument.ValidationInfo);
			}
    }
  }
  #endregion
}
