using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TelraTia.Extensions;

/// <summary>
/// PowerupItem item generator.
/// </summary>
public class PowerupItemGenerator : PathItemGenerator
{
    /// <summary>
    /// The PowerupItem to instantiate.
    /// </summary>
    public const string POWERUP_ITEM_PATH = "PowerupItem";
    /// <summary>
    /// With the default of 1, at most one powerup item is in use at a time unless all items are
    /// spawned.
    /// </summary>
    private const int DEFAULT_MAX_VISIBLE_POWERUP_ITEMS = 1;

    /// <summary>
    /// The spawn powerup item probability.
    /// </summary>
    private const float DEFAULT_MAX_SPAWN_POWERUP_ITEM_PROBABILITY = 0.8f;
    private const float DEFAULT_MIN_SPAWN_POWERUP_ITEM_PROBABILITY = 0.15f;

    /// <summary>
    /// Config strings for setting the probability of PU and max PU.
    /// </summary>
    public const string CONFIG_MAX_VISIBLE_POWERUP_ITEMS = "MaxVisiblePowerupItems";
    public const string CONFIG_MAX_SPAWN_POWERUP_ITEM_PROBABILITY = "MaxPowerupItemSpawnProbability";
    public const string CONFIG_MIN_SPAWN_POWERUP_ITEM_PROBABILITY = "MinPowerupItemSpawnProbability";

    /// <summary>
    /// The max spawn powerup item probability.
    /// </summary>
    private const float MAX_SPAWN_POWERUP_ITEM_PROBABILITY = 1f;
    /// <summary>
    /// These constants are not read here; the limits come from the configured minimum and maximum.
    /// </summary>
    private const float MIN_SPAWN_POWERUP_ITEM_PROBABILITY = 0.2f;

    /// <summary>
    /// The spawn during powerup probability - will only affect spawning powerupItems during the powerup state.
    /// </summary>
    private const float DEFAULT_SPAWN_DURING_POWERUP_PROBABILITY = 0f;

    /// <summary>
    /// Config string for spawning probability during powerup state, so designers can turn off the feature via config.
    /// </summary>
    public const string CONFIG_SPAWN_DURING_POWERUP_PROBABILITY = "SpawnDuringPowerupProbability";

    /// <summary>
    /// PU item Texture path, formatted with the character asset name.
    /// </summary>
    private const string POWER_UP_TEXTURE_PATH = "Textures/PowerUpItems/TextureCoin{0}";

    // The currently allowed max visible powerupItems!
    private float m_CurrentMaxVisiblePowerupItems;

    // The current probability of spawning a pu on a cell.
    private float m_CurrentSpawnPowerupItemProbability;

    private float m_MaxSpawnProbability;
    private float m_MinSpawnProbability;

    private PlayerContext m_PlayerContext;

    private Texture m_PowerUpTexture;
    public Texture PowerUpTexture
    {
        get 
        {
            // On Demand load.
            LoadPowerUpTexture();

            return m_PowerUpTexture;
        }
    }

    /// <summary>
    /// The character sets the texture name; the texture is loaded once and cached, so changing the
    /// character later has no effect on it.
    /// </summary>
    private eCharacterId m_CharacterId = eCharacterId.LILY;

    // Flag for spawning all powerupItems if true.
    private bool m_SpawnAllItems = false;
    public bool SpawnAllItem
    {
        get {
            return m_SpawnAllItems;
        }
        set 
        {
            m_SpawnAllItems = value;
        }
    }

    // Probability of spawning powerupItems while the powerup is active.
    private float m_SpawnDuringPowerupProbability;


	/// <summary>
	/// Initialize this instance.
	/// </summary>
    public void Initialize(PlayerContext playerContext, eCharacterId characterId)
    {
        m_PlayerContext = playerContext;
        m_CharacterId = characterId;

		// Load powerup path
        PrePool(POWERUP_ITEM_PATH, 1);

        LoadValuesFromConfigFiles();
    }

	/// <summary>
	/// Spawns PowerupItem
	/// </summary>
	/// <param name="position">Position.</param>
	/// <param name="lookAt">Look at.</param>
	/// <param name="laneCells">Lane cells.</param>
	/// <param name="laneHeightOffsets">Lane height offsets.</param>
    public void SpawnPowerupItem(Vector3 position, Vector3 lookAt, IList<ItemCellCache> laneCells, float[] laneHeightOffsets)
    {
        PowerupItem powerupItem = null;

        foreach (var itemCell in laneCells)
        {
            // Spawn-all mode skips both the visible cap and the probability roll, so every lane
            // cell gets an item.
            if (!m_SpawnAllItems)
            {
                // Max visible PU check.
                if (m_InUse.ContainsKey(POWERUP_ITEM_PATH) && m_InUse[POWERUP_ITEM_PATH].Count >= m_CurrentMaxVisiblePowerupItems)
                {
                    // This is a break, not a continue: once the cap is reached, no later cells in
                    // this call are tried.
                    break;
                }

                // The probability is recomputed per cell because powerup state and speed can
                // change between calls.
                UpdateSpawningProbability();

                // "Probability of spawning a powerupItem"
                if (UnityEngine.Random.Range(0f, 1f) > m_CurrentSpawnPowerupItemProbability)
                {
                    // One failed roll ends spawning for all remaining cells in this call, so later
                    // cells are less likely to get items than earlier ones.
                    break;
                }
            }

            // Grab PowerupItem item.
            powerupItem = FetchPathItem(POWERUP_ITEM_PATH) as PowerupItem;

            if (powerupItem != null)
            {
                // Reposition.
                Vector3 laneOffset = Vector3.zero;
                laneOffset.x = GetLaneOffset(itemCell.LaneIndex);
                laneOffset.y = itemCell.HeightOffset;

                // Lanes past the end of the height array get no extra height.
                laneOffset.y += (itemCell.LaneIndexFloored < laneHeightOffsets.Length) ? laneHeightOffsets[itemCell.LaneIndexFloored] : 0f;
                powerupItem.Reposition(position, lookAt, laneOffset);
            }
        }
    }

	/// <summary>
	/// Loads the item from the item key.
	/// </summary>
	/// <returns>The item.</returns>
	/// <param name="itemKey">Item key.</param>
    protected override PathItem LoadItem(string itemKey)
    {
        // The texture is applied only to newly instantiated items; pooled reuses keep the texture
        // they already have.
        PathItem pathItem = base.LoadItem(itemKey);

        // This function will only be called when a new object needs to be instantiated.
        // In this case we want to cache a reference to our common PowerupItem texture so we can dynamically switch it out when necessary.
        if (pathItem is PowerupItem)
        {
            (pathItem as PowerupItem).SetTexture(PowerUpTexture);
        }

        return pathItem;
    }

    /// <summary>
    /// Loads the power up texture.
    /// </summary>
    private void LoadPowerUpTexture()
    {
        if (m_PowerUpTexture == null )
        {
            // Grab PowerupItem texture for the current character.
            string powerupItemTextureName = string.Format(POWER_UP_TEXTURE_PATH, m_CharacterId.ToString().EnumToAssetName());
            // If the resource is missing this stays null, so the load is tried again on the next
            // read.
            m_PowerUpTexture = Resources.Load<Texture>(powerupItemTextureName);
        }
    }

    /// <summary>
    /// Loads all values from the config files.
    /// </summary>
    public void LoadValuesFromConfigFiles()
    {
        // Config values replace the defaults; calling this again lets new config take effect
        // without re-initialising.
        m_CurrentMaxVisiblePowerupItems = ConfigurationManager.Instance.GetIntValue(CONFIG_MAX_VISIBLE_POWERUP_ITEMS, DEFAULT_MAX_VISIBLE_POWERUP_ITEMS);
        m_MaxSpawnProbability = ConfigurationManager.Instance.GetFloatValue(CONFIG_MAX_SPAWN_POWERUP_ITEM_PROBABILITY, DEFAULT_MAX_SPAWN_POWERUP_ITEM_PROBABILITY);
        m_MinSpawnProbability = ConfigurationManager.Instance.GetFloatValue(CONFIG_MIN_SPAWN_POWERUP_ITEM_PROBABILITY, DEFAULT_MIN_SPAWN_POWERUP_ITEM_PROBABILITY);

        m_SpawnDuringPowerupProbability = ConfigurationManager.Instance.GetFloatValue(CONFIG_SPAWN_DURING_POWERUP_PROBABILITY, DEFAULT_SPAWN_DURING_POWERUP_PROBABILITY);
    }

    /// <summary>
    ///  Updates current probability of spawning a PU item according to powerup state and running velocity.
    /// </summary>
    public void UpdateSpawningProbability()
    {
        // Use the configured during-powerup probability while the power up is active.
        if (m_PlayerContext != null && m_PlayerContext.IsPowerupActive)
        {
            // The default during-powerup value of 0 turns powerup spawns off while a powerup is
            // active.
            m_CurrentSpawnPowerupItemProbability = m_SpawnDuringPowerupProbability;
        }
        else
        {
            // "The probability of spawning a power up item is dictated by linearly interpolating a developer-defined max and min threshold relative to the runner’s velocity."
            m_CurrentSpawnPowerupItemProbability = m_MinSpawnProbability + ((m_MaxSpawnProbability - m_MinSpawnProbability) * m_PlayerContext.CurrentSpeedRatio);
        }
    }
}
