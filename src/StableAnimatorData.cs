using UnityEngine;

/// <summary>
///  Contains animation constant values
/// </summary>
public class StableAnimatorData : AnimatorData
{
    // CONSTS ================================================

    // Animation Parameter keys

    // Trigger params
    private const string ANIMATOR_PARAM_POS_REACTION = "PositiveReaction";
    private const string ANIMATOR_PARAM_EQUIP_ARMOUR = "EquipArmour";
    /// <summary>
    /// Declared among the trigger names, but its field comment marks it as an Int parameter, so it
    /// must be set with SetInteger.
    /// </summary>
    private const string ANIMATOR_PARAM_ARMOUR_TYPE = "ArmourType";

    // Float params
    private const string ANIMATOR_PARAM_HAPPINESS_FLOAT = "Happiness";

    // Bool params
    private const string ANIMATOR_PARAM_MOUTH_OPEN_BOOL = "OpenMouth";

    // Int params
    private const string ANIMATOR_PARAM_CHEW = "MouthChew";
    private const string ANIMATOR_PARAM_NO = "No";
    private const string ANIMATOR_PARAM_REACTION02 = "Reaction02";
    // VARIABLES =============================================

    // Runtime hashes
    private int m_PosReactionHash = 0; // Trigger
    /// <summary>
    /// Named without the Hash suffix, yet cached lazily like the other hashes.
    /// </summary>
    private int m_Reaction02 = 0; // Int
    private int m_EquipArmourHash = 0; // Trigger
    private int m_ArmourTypeHash = 0; // Int
    private int m_HappinessHash = 0; // Float
    private int m_OpenMouthHash = 0; // Bool
    private int m_MouthChewHash = 0; // Int
    private int m_NoHash = 0; // Int

    // PROPERTIES ==================================================

    /// <summary>
    /// Quickly returns the hashed value of the posReactionID property
    /// </summary>
    public int PosReactionHash
    {
        get
        {
            if (m_PosReactionHash == 0)
            {
                m_PosReactionHash = Animator.StringToHash(ANIMATOR_PARAM_POS_REACTION);
            }
            return m_PosReactionHash;
        }
    }

    public int EquipArmourHash
    {
        get
        {
            if (m_EquipArmourHash == 0)
            {
                m_EquipArmourHash = Animator.StringToHash(ANIMATOR_PARAM_EQUIP_ARMOUR);
            }
            return m_EquipArmourHash;
        }
    }

    public int ArmourTypeHash
    {
        get
        {
            if (m_ArmourTypeHash == 0)
            {
                m_ArmourTypeHash = Animator.StringToHash(ANIMATOR_PARAM_ARMOUR_TYPE);
            }
            return m_ArmourTypeHash;
        }
    }

    /// <summary>
    /// Quickly returns the hashed value of the happinessID property
    /// </summary>
    public int HappinessHash
    {
        get
        {
            if (m_HappinessHash == 0)
            {
                m_HappinessHash = Animator.StringToHash(ANIMATOR_PARAM_HAPPINESS_FLOAT);
            }
            return m_HappinessHash;
        }
    }

    /// <summary>
    /// Quickly returns the hashed value of the OpenMouthID property
    /// </summary>
    public int OpenMouthHash
    {
        get
        {
            if (m_OpenMouthHash == 0)
            {
                m_OpenMouthHash = Animator.StringToHash(ANIMATOR_PARAM_MOUTH_OPEN_BOOL);
            }
            return m_OpenMouthHash;
        }
    }

    /// <summary>
    /// Quickly returns the hashed value of the chewHash property
    /// </summary>
    public int MouthChewHash
    {
        get
        {
            if (m_MouthChewHash == 0)
            {
                m_MouthChewHash = Animator.StringToHash(ANIMATOR_PARAM_CHEW);
            }
            return m_MouthChewHash;
        }
    }

    public int NoHash
    {
        get
        {
            if (m_NoHash == 0)
            {
                m_NoHash = Animator.StringToHash(ANIMATOR_PARAM_NO);
            }
            return m_NoHash;
        }
    }

    public int Reaction02Hash
    {
        get
        {
            if (m_Reaction02 == 0)
            {
                m_Reaction02 = Animator.StringToHash(ANIMATOR_PARAM_REACTION02);
            }
            return m_Reaction02;
        }
    }
}
