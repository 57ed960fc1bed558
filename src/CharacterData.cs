using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Per-animal care state: equipped armour, brush, cleanliness per body part and happiness.
/// Observers are told of changes through EVENT_DATA_UPDATED.
/// </summary>
[System.Serializable]
public class CharacterData : BaseSubject
{
    public const string EVENT_DATA_UPDATED = "CharacterDataUpdated"; 

    /// <summary>
    /// Armour set up in the Inspector; Initialize reads it, and Update does not.
    /// </summary>
    [System.Serializable]
    private struct sDebugArmour
    {
        public eArmourId.eEnhancement Ehancement;
        public bool IsActive;
    }

    [Header("Armour")]

    [SerializeField]
    private sDebugArmour m_HeadArmour;

    [SerializeField]
    private sDebugArmour m_BodyArmour;

    [SerializeField]
    private sDebugArmour m_LegsArmour;

    // Runtime variables
    [Header("Brush")]
    [TypeSafeEnum(typeof(eBrushId))]
    [SerializeField]
    private string m_BrushId = eBrushId.DEFAULT;

    /// <summary>
    /// The overall cleanliness is always computed from the per-part values, never set directly.
    /// </summary>
    private float m_Cleanliness = 0;

    [Header("Happiness")]
    [Range(0f, 1f)]
    [SerializeField]
    private float m_CleanlinessHead = 0;
    [Range(0f, 1f)]
    [SerializeField]
    private float m_CleanlinessBody = 0;
    [Range(0f, 1f)]
    [SerializeField]
    private float m_CleanlinessLegs = 0;
    [Range(0f, 1f)]
    [SerializeField]
    private float m_Appetite = 0;

    private float m_Happiness = 0;

    private List<eArmourId> m_EquippedArmours = new List<eArmourId>();
    private List<eArmourId.eEnhancement> m_Enhancements = new List<eArmourId.eEnhancement>();
    private Dictionary<eBodyPartId, float> m_CleanlinessDetails = new Dictionary<eBodyPartId, float>(); // <key: name of the bodypart, value: cleanliness> 


    // PROPERTIES ==============================================================

    public List<eArmourId> EquippedArmours
    {
        get { return m_EquippedArmours; }
    }

    public List<eArmourId.eEnhancement> Enhancements
    {
        get { return m_Enhancements; }
    }

    public eBrushId BrushId
    {
        get { return m_BrushId; }
    }

    public float Happiness
    {
        get { return m_Happiness; }
    }

    public float Cleanliness
    {
        get { return m_Cleanliness; }
    }

    // CONTRUCTORS =========================================================

    public CharacterData()
    {
    }

    public CharacterData(eCharacterId characterId)
    {
        Update(characterId);
    }

    /// <summary>
    /// Builds state from Inspector values rather than from StableDataManager, and sends no
    /// notification.
    /// </summary>
    public void Initialize(eCharacterId characterId)
    {
        m_EquippedArmours.Clear();
        m_EquippedArmours.Clear();

        ParseDebugArmor(characterId, m_HeadArmour, eBodyPartId.HEAD);
        ParseDebugArmor(characterId, m_BodyArmour, eBodyPartId.BODY);
        ParseDebugArmor(characterId, m_LegsArmour, eBodyPartId.LEGS);
        // The enhancements must be rebuilt after the armour list is filled, so the two lists stay
        // index-aligned.
        SetEnhancements();

        SetEnhancements();

        // Set the cleanliness details
        m_CleanlinessDetails.Clear();
        m_CleanlinessDetails.Add(eBodyPartId.HEAD, m_CleanlinessHead);
        m_CleanlinessDetails.Add(eBodyPartId.BODY, m_CleanlinessBody);
        m_CleanlinessDetails.Add(eBodyPartId.LEGS, m_CleanlinessLegs);

        // calculate the overall cleanliness and happiness
        CalculateCleaniness();
        CalculateHappiness();
    }

    /// <summary>
    /// Pulls all state from StableDataManager. Cleanliness and happiness have to be recalculated
    /// after the fetches, or they would reflect stale details and appetite.
    /// </summary>
    public void Update(eCharacterId characterId, bool notifyObservers = true)
    {
        // Get the equipped armors from the server
        m_EquippedArmours.Clear();
        m_EquippedArmours.AddRange(StableDataManager.Instance.GetEquippedArmours(characterId));

        // Store the armours enhancement for convinience
        SetEnhancements();

        // Interact with the server for the detailed cleanliness of the character
        m_CleanlinessDetails.Clear();
        // The manager's dictionary replaces this field rather than being copied, so the two may
        // share one instance.
        m_CleanlinessDetails = StableDataManager.Instance.GetDetailedCleanliness(characterId);

        m_BrushId = StableDataManager.Instance.GetSelectedBrush(characterId);
        m_Appetite = StableDataManager.Instance.GetAppetite(characterId);
        m_CleanlinessDetails = StableDataManager.Instance.GetDetailedCleanliness(characterId);

        // calculate the overall cleanliness and happiness
        CalculateCleaniness();
        CalculateHappiness();

        // Notify observers that we updated the data
        if (notifyObservers)
        {
            NotifyObservers(EVENT_DATA_UPDATED);
        }
    }

    public float GetCleanliness(eBodyPartId bodyPartId)
    {
        if (m_CleanlinessDetails.ContainsKey(bodyPartId))
        {
            return m_CleanlinessDetails[bodyPartId];
        }
        // Parts with no entry count as fully clean (1).
        return 1; // character isn't wearing this armour, so return neutral value
    }

    /// <summary>
    /// Equips an entire armour set
    /// </summary>
    /// <param name="enhancement"></param>
    public void SetArmorSet(eCharacterId characterId, eArmourId.eEnhancement enhancement)
    {
        // clear the old equipped set
        m_EquippedArmours.Clear();
        m_Enhancements.Clear();

        m_EquippedArmours.AddRange(eArmourId.GetCharacterArmours(characterId, enhancement));
        for (int i = 0; i < m_EquippedArmours.Count; i++)
        {
            m_Enhancements.Add(enhancement);
        }
    }

    /// <summary>
    /// Calculates the enhancements of the armour to ease access to the class
    /// </summary>
    private void SetEnhancements()
    {
        m_Enhancements.Clear();
        for (int i = 0; i < m_EquippedArmours.Count; i++)
        {
            m_Enhancements.Add(eArmourId.GetArmourEnhancement(m_EquippedArmours[i]));
        }
    }

    /// <summary>
    /// Calculates the overall cleaniness of the character based on the detailed cleanliness of the parts
    /// </summary>
    private void CalculateCleaniness()
    {
        // The average of the parts: values 0.2, 0.4 and 0.9 give 0.5. With no parts the result is
        // 0. The value is null-safe only if the details dictionary is non-null.
        m_Cleanliness = 0;
        foreach (float value in m_CleanlinessDetails.Values)
        {
            m_Cleanliness += (value / m_CleanlinessDetails.Count);
        }
    }

    /// <summary>
    /// Calculates the happiness of the character based on its appetite
    /// </summary>
    private void CalculateHappiness()
    {
        // Happiness currently equals appetite alone.
        m_Happiness = m_Appetite;
    }

    private void ParseDebugArmor(eCharacterId characterId, sDebugArmour debugArmour, string identifier)
    {
        if (debugArmour.IsActive)
        {
            // The armour id is built as "character_enhancement_part" and converted to eArmourId
            // implicitly. Armour that is not active is skipped.
            string id = string.Format("{0}_{1}_{2}", characterId, debugArmour.Ehancement.ToString(), identifier);
            m_EquippedArmours.Add(id);
        }
    }
}
