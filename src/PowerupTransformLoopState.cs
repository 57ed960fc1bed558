using JalriZa.Extensions;
using UnityEngine;

// This state transforms the obstacles around the Player while the Powerup is active.
public class PowerupTransformLoopState : TimeBasedPowerupLoopState {
	#region Properties/Accessors
	public PowerupTransformContext TransformContext { get { return m_PowerupContext as PowerupTransformContext; } }
	#endregion

	#region Base Class Overrides
	public override void UpdateState() {
        base.UpdateState();
        // Runs every frame, so obstacles are converted as soon as they enter the radius.
        TransformContext.TransformObstacles();
	}

    public override void OnEnd() {
		base.OnEnd();

        // Stops the pulse and sound at loop end. StopPowerup repeats this, and both guard against
        // a missing pulse.
        TransformContext.StopPulse();
    }
	#endregion
}
