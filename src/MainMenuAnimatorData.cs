using UnityEngine;

/// <summary>
///  Contains animation constant values
/// </summary>
public class MainMenuAnimatorData : AnimatorData
{
    // CONSTS ================================================

    /// <summary>
    /// Animation parameter key
    /// </summary>
    private const string ANIMATOR_PARAM_CHOOSE_ME = "ChooseMe";
    /// <summary>
    /// The parameter name must match the animator exactly, including "Animation" at the end.
    /// </summary>
    private const string ANIMATOR_PARAM_REARING = "RearingAnimation";
    
    // VARIABLES =============================================
    
    // Runtime hashes

    // Trigger
    private int m_ChooseMeHash = 0;
    private int m_RearingHash = 0;
    
    // PROPERTIES ==================================================

    /// <summary>
    /// Quickly returns the hashed value of the chooseMeID property
    /// </summary>
    public int ChooseMeHash
    {
        get
        {
            if (m_ChooseMeHash == 0)
            {
                m_ChooseMeHash = Animator.StringToHash(ANIMATOR_PARAM_CHOOSE_ME);
            }
            return m_ChooseMeHash;
        }
    }

    /// <summary>
    /// Quickly returns the hashed value of the rearingID property
    /// </summary>
    public int RearingHash
    {
        get
        {
            if (m_RearingHash == 0)
            {
                m_RearingHash = Animator.StringToHash(ANIMATOR_PARAM_REARING);
            }
            return m_RearingHash;
        }
    }
}
