/*
 * Spawns heart pickups on lane cells with a chance that depends on the player's current health.
 * The table of chance per life count is built on first use, from the Health section of the
 * SegmentSequencer JSON or from built-in defaults, and is rebuilt when the data server callback
 * delivers data. SpawnLife refreshes the chance from the player context, then stops as soon as the
 * heart cap is reached or a roll fails, unless hearts are forced on.
 */
using System.Collections;
using System.Collections.Generic;
using TelraTia.JsonUtilities;
using UnityEngine;

public class HeartGenerator : PathItemGenerator
{
    public const string HEALTH_ROOT = "Health";
    public const string HEART_PATH = "Heart";
	/// <summary>
	/// Unless spawning is forced, no new heart is fetched while this many are already in use.
	/// </summary>
	public const int MAX_VISIBLE_HEARTS = 1;

	private const string SPAWN_HEARTS_ON_ENDLESSS_MODE_KEY = "SpawnHeartsOnEndlessMode";
    public const string CONFIG_LIFE_SPAWNING_PROBABILITIES = "LifeSpawningProbabilitiesPerLifeAmount";

    private Dictionary<int, float> m_SpawningProbabilitiesPerLifeCount;
    /// <summary>
    /// Used when the config gives no table: 0.5 chance at 1 life, 0.35 at 2 and none at 3. Life
    /// counts missing from the table get 0.
    /// </summary>
    private static readonly Hashtable DEFAULT_SPAWNING_PROBABILITY = new Hashtable()
    {
        { "1", 0.5f },
        { "2", 0.35f },
        { "3", 0.0f },
    };

    private float m_CurrentSpawnProbability;
    private PlayerContext m_PlayerContext;

    private bool m_IsAlwaysSpawningHearts;
    private bool m_SpawnHeartsOnEndlessMode;

    public bool IsAlwaysSpawningHearts
    {
        get { return m_IsAlwaysSpawningHearts; }
        set { m_IsAlwaysSpawningHearts = value; }
    }

    /// <summary>
    /// Reading this builds the table on first access, so callers do not see it null.
    /// </summary>
    private Dictionary<int, float> SpawningProbabilitiesPerLifeCount
    {
        get
        {
            PopulateSpawningProbabilities();
            return m_SpawningProbabilitiesPerLifeCount;
        }
    }

    public void Initialize(PlayerContext playerContext)
    {
        m_PlayerContext = playerContext;
        PrePool(HEART_PATH, 1);
        // A missing config key means hearts are not spawned in endless mode.
        m_SpawnHeartsOnEndlessMode = ConfigurationManager.Instance.GetBoolValue(SPAWN_HEARTS_ON_ENDLESSS_MODE_KEY, false);
    }

    public void SpawnLife(Vector3 position, Vector3 lookAt, IList<ItemCellCache> laneCells, bool isEndlessMode, float[] laneHeightOffsets)
    {
        // Spawns outside endless mode, in endless mode when the config allows it, or always when
        // forced.
        if ((m_SpawnHeartsOnEndlessMode || !isEndlessMode) || m_IsAlwaysSpawningHearts)
        {
            Heart lifeObj = null;

            UpdateSpawningProbability(m_PlayerContext.PlayerHealth);

            foreach (ItemCellCache cellCache in laneCells)
            {
                // Returns rather than continues, so once the cap is reached no later cell in this
                // call gets a heart.
                if (!m_IsAlwaysSpawningHearts && m_InUse.ContainsKey(HEART_PATH) && m_InUse[HEART_PATH].Count >= MAX_VISIBLE_HEARTS)
                {
                    return;
                }

                // One roll per cell, and a failed roll also ends the call. Example: at 2 lives the
                // chance is 0.35, so a roll of 0.5 stops spawning. Forced mode skips both checks.
                if (!m_IsAlwaysSpawningHearts && Random.Range(0f, 1f) > m_CurrentSpawnProbability)
                {
                    return;
                }

                lifeObj = FetchPathItem(HEART_PATH) as Heart;

                if (lifeObj != null)
                {
                    Vector3 laneOffset = Vector3.zero;

                    laneOffset.x = GetLaneOffset(cellCache.LaneIndex);
                    laneOffset.y = cellCache.HeightOffset;
                    laneOffset.y += cellCache.LaneIndexFloored < laneHeightOffsets.Length
                                    ? laneHeightOffsets[cellCache.LaneIndexFloored] : 0f;

                    lifeObj.Reposition(position, lookAt, laneOffset);
                }
            }
        }
    }

    public void UpdateSpawningProbability(int currentLifeCount)
    {
        // Life counts absent from the table, such as 0 or 4 with the defaults, give chance 0, so
        // unforced hearts then almost never spawn.
        if(SpawningProbabilitiesPerLifeCount.ContainsKey(currentLifeCount))
        {
            m_CurrentSpawnProbability = SpawningProbabilitiesPerLifeCount[currentLifeCount];
        }
        else
        {
            m_CurrentSpawnProbability = 0;
        }
    }

    private void PopulateSpawningProbabilities()
    {
        if(m_SpawningProbabilitiesPerLifeCount != null)
        {
            return;
        }

        // Created before Load so that the property getter inside Load sees a non-null table and
        // does not rebuild it again.
        m_SpawningProbabilitiesPerLifeCount = new Dictionary<int, float>();
        // The callback may also deliver data later; DataServerCallback then reloads the table from
        // it.
        JSONFile jsonFile = DataServerClient.Instance.GetJSONFileForKey("SegmentSequencer", DataServerCallback);

        // Load default values or overrided by config
        Load(jsonFile);
    }

    /// <summary>
    /// The defaults apply when the Health root or the key is missing, or the value is not a table.
    /// The jsonFile is destroyed afterwards, so the caller must not reuse it.
    /// </summary>
    private void Load(JSONFile jsonFile)
    {
        // Cleared first so a reload replaces earlier entries instead of merging with them; without
        // this, Dictionary.Add would throw on a repeated life count.
        SpawningProbabilitiesPerLifeCount.Clear();
        List<string> keys = jsonFile.GetAllKeys();
        Hashtable heartSpawningHashtable = null;

        if (keys.Contains(HEALTH_ROOT))
        {
            Hashtable health = jsonFile.GetObjectValue(HEALTH_ROOT, null) as Hashtable;

            if(health != null && health.ContainsKey(CONFIG_LIFE_SPAWNING_PROBABILITIES))
            {
                heartSpawningHashtable = health[CONFIG_LIFE_SPAWNING_PROBABILITIES] as Hashtable;
            }
        }

        if(heartSpawningHashtable == null)
        {
            heartSpawningHashtable = DEFAULT_SPAWNING_PROBABILITY;
        }

        foreach (object key in heartSpawningHashtable.Keys)
        {
            int lifeCount = 0;
            // Keys and values are parsed from their string forms, and an entry that fails either
            // parse is skipped. For example, "2" with 0.35 becomes 2 mapped to 0.35.
            if (int.TryParse(key.ToString(), out lifeCount))
            {
                float probability = 0;
                if (float.TryParse(heartSpawningHashtable[key].ToString(), out probability))
                {
                    SpawningProbabilitiesPerLifeCount.Add(lifeCount, probability);
                }
            }
        }

        // Cleanup
        DestroyImmediate(jsonFile);
    }

    private void DataServerCallback(DataServerRequest r)
    {
        if (!r.DidError && r.Data != null)
        {
            // Builds a new JSONFile from the response text; Load destroys it when done.
            JSONFile jsonFile = ScriptableObject.CreateInstance<JSONFile>();
            jsonFile.ParseFromString(r.Data);

            Load(jsonFile);
        }
    }
}
