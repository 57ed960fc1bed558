/*
 * Keeps the player's heart count for a ride and mirrors it on a PlayerHealthDisplay. Initialize
 * reads initial and maximum health from the "SegmentSequencer" data file, then counts HEART
 * enhancements as extra health unless RideDefinition.IsFTUX is set. Losing a heart spends extra
 * health before base health, while a collected heart restores base health only once extra health
 * is gone. Each count change is followed by a display refresh.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TelraTia.JsonUtilities;
using UnityEngine;

public class HealthUIController : MonoBehaviour {
    public const string CONFIG_INITIAL_HEALTH = "InitialHealth";
    private const int DEFAULT_INITIAL_HEALTH = 3;
    public const string CONFIG_MAX_HEALTH = "MaxHealth";
    private const int DEFAULT_MAX_HEALTH = 3;

    [Header("Player HUD")]
    [SerializeField]
    private PlayerHealthDisplay m_PlayerHealthDisplay;

    private PlayerSFXController m_PlayerSFXController;

    private int m_ExtraHealth = 0;
    private int m_MaxHealth = DEFAULT_MAX_HEALTH;
    private int m_PlayerHealth = DEFAULT_INITIAL_HEALTH;
    /// <summary>
    /// When false, LoseHeart leaves both counts untouched but still reports the lost heart to
    /// telemetry.
    /// </summary>
    private bool m_IsUpdatingHealth = true;

    #region Accessors

    public int CurrentHealth {
        get { return m_PlayerHealth; }
    }

    public bool IsUpdatingHealth {
        get { return m_IsUpdatingHealth; }
        set { m_IsUpdatingHealth = value; }
    }

    public void Initialize(PlayerContext playerContext) {
        m_PlayerSFXController = playerContext.PlayerSFXController;

        // The returned file is read right away; if DataServerCallback fires later it reloads the
        // values, which also resets current health to the configured initial value.
        JSONFile jsonFile = DataServerClient.Instance.GetJSONFileForKey("SegmentSequencer", DataServerCallback);
        LoadPlayerHealthValues(jsonFile);

        int extraHealth = 0;
        if (!playerContext.RideDefinition.IsFTUX) {
            var armourEnhancements = playerContext.RideDefinition.CharacterData.Enhancements;
            // Each HEART entry adds one, so two HEART enhancements give 2 extra health.
            var heartEnhancements = armourEnhancements.Where(e => e == eArmourId.eEnhancement.HEART);
            extraHealth = heartEnhancements.Count();
        }
        m_ExtraHealth = extraHealth;
        m_PlayerHealthDisplay.Initialize(m_MaxHealth, extraHealth);        
    }

    #endregion

    #region API
    public void RefreshHealthDisplay() {
        m_PlayerHealthDisplay.RefreshDisplay(m_PlayerHealth, m_ExtraHealth);
    }

    public void ShowHealthDisplay(bool immediate = false) {
        RefreshHealthDisplay();
        m_PlayerHealthDisplay.ShowDisplay(immediate);
    }

    public void OnHeartCollected(Heart heart) {
        // With max 3, health 2 and no extra health the count rises to 3; with any extra health
        // left nothing changes, though the sound still plays.
        if (m_ExtraHealth == 0 && m_PlayerHealth < m_MaxHealth) {
            m_PlayerHealth++;
            RefreshHealthDisplay();
        }

        if (m_PlayerSFXController != null) {
            m_PlayerSFXController.PlayHeartCollectSFX();
        }
    }

    public void LoseHeart() {
        if (m_IsUpdatingHealth) {
            if (m_ExtraHealth > 0) {
                // Extra health absorbs the hit first: extra 2 becomes 1 and base health is
                // untouched; the clamp keeps each count within 0 to max.
                m_ExtraHealth = Mathf.Clamp(m_ExtraHealth - 1, 0, m_MaxHealth);
            } else {
                m_PlayerHealth = Mathf.Clamp(m_PlayerHealth - 1, 0, m_MaxHealth);
            }
            RefreshHealthDisplay();
        }

        if (!FlowManager.IsInstanceNull && FlowManager.Instance.CurrentView is GameSceneView) {
            Telemetry.Heart_Lost();
        }
    }

    public void RideIntro() {
        m_PlayerHealthDisplay.RideIntro();
    }

    public void EndRideIntro() {
        m_PlayerHealthDisplay.EndRideIntro();
    }

    public void ReplenishHearts(List<LandanoSprite> hearts) {
        // Health becomes the sprite count, with no clamp to max and extra health left as is.
        m_PlayerHealth = hearts.Count;
        m_PlayerHealthDisplay.ReplenishHearts(hearts);
    }
    #endregion

    #region Private
    private void DataServerCallback(DataServerRequest r){
        if(!r.DidError && r.Data != null){
            JSONFile jsonFile = ScriptableObject.CreateInstance<JSONFile>();
            jsonFile.ParseFromString(r.Data);
            LoadPlayerHealthValues(jsonFile);
        }
    }

    private void LoadPlayerHealthValues(JSONFile jsonFile) {
        //Reset values to defaults. Will populate from server values.
        m_PlayerHealth = DEFAULT_INITIAL_HEALTH;
        m_MaxHealth = DEFAULT_MAX_HEALTH;

        //Parse JSON for health settings
        List<string> keys = jsonFile.GetAllKeys();
        if (keys.Contains("Health")) {
            Hashtable config = jsonFile.GetObjectValue("Health") as Hashtable;

            if (config != null) {
                if (config.ContainsKey(CONFIG_INITIAL_HEALTH)) {
                    int.TryParse(config[CONFIG_INITIAL_HEALTH].ToString(), out m_PlayerHealth);
                }

                if (config.ContainsKey(CONFIG_MAX_HEALTH)) {
                    int.TryParse(config[CONFIG_MAX_HEALTH].ToString(), out m_MaxHealth);
                }
            }
        }
        // The file is destroyed once read, in both the Initialize and the callback paths, so
        // callers must not reuse it.
        DestroyImmediate(jsonFile);
    }
    #endregion
}
