using UnityEngine;

/// <summary>
/// The stable's run button: it shows a low-energy warning while the character has no energy to ride.
/// </summary>
public class StableRunUIButton : UIButton
{
    [Header("Energy")]
    [SerializeField]
    protected GameObject m_LowEnergyIndicator;

    /// <summary>
    /// Shows the warning when the character has no energy left (hasEnergy false), hides it otherwise.
    /// </summary>
    public void LowEnergy(bool hasEnergy)
    {
        if (m_LowEnergyIndicator != null)
        {
            m_LowEnergyIndicator.SetActive(!hasEnergy);
        }
    }
}
