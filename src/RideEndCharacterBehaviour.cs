using TelraTia.Extensions;
using UnityEngine;

/// <summary>
/// Character behaviour specific for ride end animations.
/// </summary>
public class RideEndCharacterBehaviour : CharacterBehaviour
{
    private MainMenuAnimatorData m_AnimatorData;

    /// <summary>
    /// Sets up how this object will initialize.
    /// </summary>
    /// <param name="characterId">Character to use.</param>
    /// <param name="characterData">Data of the character to use.</param>
    public override void Initialize(eCharacterId characterId, CharacterData characterData)
    {
        base.Initialize(characterId, characterData);
        m_AnimatorData = new MainMenuAnimatorData();
    }

    /// <summary>
    /// Moves the character forward.
    /// </summary>
    public void MoveForward()
    {
        if (m_Animator != null && m_AnimatorData != null)
        {
            // NeutralGallop is used as the speed so the rider gallops forward.
            m_Animator.SetFloat(m_AnimatorData.SpeedHash, m_AnimatorData.NeutralGallop);
        }
    }

    /// <summary>
    /// Stops the character.
    /// </summary>
    public void Stop()
    {
        if (m_Animator != null && m_AnimatorData != null)
        {
            // Rearing is set alongside a zero speed so the stop plays a rearing animation.
            m_Animator.SetBool(m_AnimatorData.RearingHash, true);
            m_Animator.SetFloat(m_AnimatorData.SpeedHash, 0);
        }
    }
}
