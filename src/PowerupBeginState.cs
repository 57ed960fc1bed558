using UnityEngine;

/// <summary>
/// Powerup begin state.
/// </summary>
public class PowerupBeginState : PowerupState
{
	/// <summary>
	/// State starting point.
	/// </summary>
    public override void OnBegin()
    {
        // The base begin logic runs before the outline is enabled.
        base.OnBegin();

        // Enabling powerup outline.
        m_PowerupContext.ToggleOutlineQuad(true, false, null);
    }

	/// <summary>
	/// Determines the next state to execute.
	/// </summary>
	/// <returns>The next state identifier.</returns>
    public override string GetNextStateId()
    {
        // Begin always leads straight into the loop state.
        return ePowerupStateId.LOOP_STATE;
    }
}
