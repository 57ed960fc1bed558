using System.Collections;
using System.Collections.Generic;

using TelraTia.JsonUtilities;

using UnityEngine;

/// <summary>
/// Centralization of all the available obstacles data
/// </summary>
public class ObstacleManager
{
	//------------------------------------------------------------------------/
	// Fields
	//------------------------------------------------------------------------/
	// Private
	private static ObstacleManager m_Instance = null;

	/// <summary>
	/// Keyed by obstacle ID. Stays empty until Initialize finds a non-empty resource, so lookups
	/// before that return null.
	/// </summary>
	private Dictionary<string, ObstacleData> m_Obstacles = new Dictionary<string, ObstacleData>();

	//------------------------------------------------------------------------/
	// Constants
	//------------------------------------------------------------------------/
	// Private
	private const string OBSTACLES_FILE_PATH = "Gameplay/Obstacles";

	//------------------------------------------------------------------------/
	// Properties
	//------------------------------------------------------------------------/
	// Public
	
	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static ObstacleManager Instance
	{
		// Lazily created and not thread-guarded. Only the shown Kill resets it, after which the
		// next access builds an empty, uninitialized manager.
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new ObstacleManager();
			}

			return m_Instance;
		}
	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="ObstacleManager"/> is instance null.
	/// </summary>
	/// <value><c>true</c> if is instance null; otherwise, <c>false</c>.</value>
	public static bool IsInstanceNull
	{
		get
		{
			return m_Instance == null;
		}
	}	
	
	/// <summary>
	/// Gets the validation info.
	/// </summary>
	/// <value>The validation info.</value>
	public ValidationInfo ValidationInfo
	{
		// Builds a fresh merged copy on every read, so adding to the returned info never reaches
		// the per-obstacle data.
		get
		{
			ValidationInfo info = new ValidationInfo();

			foreach (ObstacleData obstacle in m_Obstacles.Values)
			{
				info.Merge(obstacle.ValidationInfo);
			}

			return info;
		}
	}

	//------------------------------------------------------------------------/
	// Methods
	//------------------------------------------------------------------------/
	// Public

	/// <summary>
	/// Kill this instance.
	/// </summary>
	public static void Kill()
	{
		if (m_Instance != null)
		{
			m_Instance = null;
		}
	}

	/// <summary>
	/// Loads the IDs immediate.
	/// </summary>
	/// <returns>The IDs immediate.</returns>
	/// <param name="requestedObstacleId">Requested obstacle identifier.</param>
	public static List<string> LoadIdsImmediate(string requestedObstacleId = "")
	{
		// Unlike Initialize, this reads the resource on its own and leaves the singleton
		// untouched. A missing or empty file yields an empty list.
		TextAsset text = Resources.Load(OBSTACLES_FILE_PATH) as TextAsset;
		if (text != null && !string.IsNullOrEmpty(text.text))
		{
			Hashtable hash = text.text.hashtableFromJson();
			return LoadIds(hash, requestedObstacleId);
		}
		return new List<string>();
	}

	/// <summary>
	/// Loads all the data immediately.
	/// </summary>
	public static Dictionary<string, ObstacleData> LoadImmediate(string requestedObstacleId = "")
	{
		// This static load builds a separate set of ObstacleData objects that the singleton never
		// stores.
		TextAsset text = Resources.Load(OBSTACLES_FILE_PATH) as TextAsset;
		if (text != null && !string.IsNullOrEmpty(text.text))
		{
			Hashtable hash = text.text.hashtableFromJson();
			return Load(hash, requestedObstacleId);
		}
		return new Dictionary<string, ObstacleData>();
	}

	/// <summary>
	/// Filters the biome obstacles.
	/// </summary>
	/// <returns>The biome obstacles.</returns>
	/// <param name="biomeId">Biome identifier.</param>
	/// <param name="type">Type.</param>
	public static List<ObstacleData> FilterBiomeObstacles(Dictionary<string, ObstacleData> obstacles, string biomeId, ObstacleData.eType type)
	{
		List<ObstacleData> result = new List<ObstacleData>();
		// Obstacles with an empty biome list pass IsInBiome for every biome, so they land in every
		// biome's result for their type.
		foreach(ObstacleData obstacle in obstacles.Values)
		{
			if (obstacle.IsInBiome(biomeId) && obstacle.ObstacleType == type)
			{
				result.Add(obstacle);
			}
		}
		return result;
	}

	/// <summary>
	/// Initialize this instance.
	/// </summary>
	public void Initialize()
	{
		TextAsset text = Resources.Load(OBSTACLES_FILE_PATH) as TextAsset;
		if (text != null && !string.IsNullOrEmpty(text.text))
		{
			Hashtable hash = text.text.hashtableFromJson();
			// Clearing first and then reassigning drops the old dictionary. If the resource is
			// missing, the previous obstacles stay loaded.
			m_Obstacles.Clear();
			m_Obstacles = ObstacleManager.Load(hash);
		}
	}

	/// <summary>
	/// Gets the obstacle with the given Id
	/// </summary>
	/// <returns>The obstacle.</returns>
	/// <param name="obstacleId">Obstacle identifier.</param>
	public ObstacleData GetObstacle(string obstacleId)
	{
		if (m_Obstacles.ContainsKey(obstacleId))
		{
			return m_Obstacles[obstacleId];
		}
		return null;
	}

	/// <summary>
	/// Filters the biome obstacles.
	/// </summary>
	/// <returns>The biome obstacles.</returns>
	/// <param name="biomeId">Biome identifier.</param>
	/// <param name="type">Type.</param>
	public List<ObstacleData> FilterBiomeObstacles(string biomeId, ObstacleData.eType type)
	{
		return FilterBiomeObstacles(m_Obstacles, biomeId, type);
	}

	//------------------------------------------------------------------------/
	// Methods
	//------------------------------------------------------------------------/
	// Private
	/// <summary>
	/// Load the specified serialization.
	/// </summary>
	/// <param name="serialization">Serialization.</param>
	private static Dictionary<string, ObstacleData> Load(Hashtable serialization, string requestedObstacleId = "")
	{
		Dictionary<string, ObstacleData> hash = new Dictionary<string, ObstacleData>();

		// Each top-level JSON key is one obstacle ID. An empty requestedObstacleId loads them all,
		// and otherwise only the exact-match key is loaded.
		foreach (System.Object key in serialization.Keys)
		{
			string obstacleId = key.ToString();
			if (string.IsNullOrEmpty(requestedObstacleId) || obstacleId == requestedObstacleId)
			{
				ObstacleData obstacle = new ObstacleData(obstacleId, serialization[key]);
				// Add throws on a duplicate ID, but the keys come from one Hashtable, so each ID
				// appears once here.
				hash.Add(obstacleId, obstacle);
			}
		}

		return hash;
	}

	/// <summary>
	/// Loads the identifiers.
	/// </summary>
	/// <returns>The identifiers.</returns>
	/// <param name="serialization">Serialization.</param>
	/// <param name="requestedObstacleId">Requested obstacle identifier.</param>
	private static List<string> LoadIds(Hashtable serialization, string requestedObstacleId = "")
	{
		List<string> list = new List<string>();

		foreach (System.Object key in serialization.Keys)
		{
			string obstacleId = key.ToString();
			if (string.IsNullOrEmpty(requestedObstacleId) || obstacleId == requestedObstacleId)
			{
				list.Add(obstacleId);
			}
		}

		return list;
	}
}
