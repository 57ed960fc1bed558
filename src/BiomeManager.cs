using System;
using System.Collections.Generic;
using UnityEngine;
using TelraTia.JsonUtilities;
using TelraTia.Foundation;
/// <summary>
/// A class that loads and stores the configuration data of every biome.
/// </summary>
public class BiomeManager : ScriptableObject
{
  #region Constants
  private const string BIOMES_FILE_KEY      = "Biomes"  ;
	#endregion

  #region Variables
  private static BiomeManager m_Instance = null;
  private Dictionary<eBiomeId, BiomeData> m_BiomeDatas = new Dictionary<eBiomeId, BiomeData>();
  #endregion

  #region Properties

  public static BiomeManager Instance
  {
    get
    {
      // Created lazily on first access, so reading Instance never returns null; use IsInstanceNull
      // to test without creating one.
      if (m_Instance == null)
      {
        m_Instance = ScriptableObject.CreateInstance<BiomeManager>();
      }

      return m_Instance;
    }
  }

  public static bool IsInstanceNull
  {
    get { return m_Instance == null; }
  }

  public ValidationInfo ValidationInfo
  {
    get
    {
      ValidationInfo ret = new ValidationInfo();
      foreach (BiomeData data in m_BiomeDatas.Values)
      {
        ret.Merge(data.ValidationInfo);
      }

      return ret;
    }
  }

  #endregion

  #region Methods

  public static void Kill()
  {
    if (m_Instance != null)
    {
      // Destroy is deferred to the end of the frame, but the static reference is cleared now, so
      // the next Instance access builds a fresh object.
      UnityEngine.Object.Destroy(m_Instance);
      m_Instance = null;
    }
  }

  public static Dictionary<eBiomeId, BiomeData> LoadImmediate(eBiomeId requestedBiome)
  {
    return LoadImmediate(requestedBiome.ToString());
  }

  /// <summary>
  /// Load and parse the biome data immediately as all of the data is static to the project.
  /// </summary>
  public static Dictionary<eBiomeId, BiomeData> LoadImmediate(string requestedBiome = "")
  {
    JSONFile jsonFile = ScriptableObject.CreateInstance<JSONFile>();
    string path = JSONFile.DefaultPathWithKey(BIOMES_FILE_KEY, true);
    jsonFile.Initialize(path);

    return Load(jsonFile, requestedBiome);
  }

  /// <summary>
  /// Trigger the dl of the server file.
  /// </summary>
  public void Initialize()
  {
    // The file returned now is parsed straight away; when the server request completes,
    // DataServerCallback replaces the whole dictionary.
    JSONFile jsonFile = DataServerClient.Instance.GetJSONFileForKey(BIOMES_FILE_KEY,  DataServerCallback);
    m_BiomeDatas.Clear();
    m_BiomeDatas = Load(jsonFile);
  }

  /// <summary>
  /// Accessor for a particular biome data.
  /// </summary>
  public BiomeData GetBiomeData(eBiomeId biomeId)
  {
    // Returns null for a biome absent from the file or one that failed to parse.
    if (m_BiomeDatas.ContainsKey(biomeId))
    {
      return m_BiomeDatas[biomeId];
    }

    return null;
  }

	//
	// ------------------------------- PRIVATE -------------------------------------
	//

  /// <summary>
  /// Iterate over the entire json file and pull out all of the keys to set the dictionary data.
  /// </summary>
  private static Dictionary<eBiomeId, BiomeData> Load(JSONFile jsonFile, string requestedBiome = "")
  {
    Dictionary<eBiomeId, BiomeData> biomes = new Dictionary<eBiomeId, BiomeData>();

    //Populate the biome datas.
    List<string> allKeys = jsonFile.GetAllKeys();
    foreach (string key in allKeys)
    {
      if (string.IsNullOrEmpty(requestedBiome) || key == requestedBiome)
      {
        try
        {
          // A key that cannot be cast to eBiomeId throws InvalidCastException and is skipped; keys
          // starting with ":hash" are skipped without logging.
          BiomeData biomeData = new BiomeData((eBiomeId)key, jsonFile.GetObjectValue(key, null));
          // Add throws if two keys map to the same eBiomeId.
          biomes.Add(biomeData.Id, biomeData);
        }
        catch (InvalidCastException e)
        {
          if (!key.StartsWith(":hash"))
          {
            Debug.LogError("BiomeManager: Invalid biome '" + key + ". Error: " + e.Message);
          }
        }
      }
    }

    // The JSONFile is owned by this method and destroyed after parsing, so callers must not keep a
    // reference to it.
    UnityEngine.Object.DestroyImmediate(jsonFile);
    return biomes;
  }

	/// <summary>
	/// Called when serialized data is return from the data server.
	/// </summary>
	private void DataServerCallback(DataServerRequest r)
  {
    // On error or empty data the previously loaded biomes stay in place.
    if (!r.DidError && r.Data != null)
    {
      JSONFile jsonFile = ScriptableObject.CreateInstance<JSONFile>();
      jsonFile.ParseFromString(r.Data);

      m_BiomeDatas.Clear();
      m_BiomeDatas = Load(jsonFile);
    }
  }

  #endregion
}
