/*
 * Runs the transform powerup, which a pulse effect and a looping sound accompany. Each call to
 * TransformObstacles replaces every lethal, non-respawn obstacle with an enabled collider inside
 * the configured radius of the player with a group of petals. StopPulse ends the sound and the
 * pulse and is reached both from StopPowerup and from the loop state's end.
 */
using UnityEngine;

public class PowerupTransformContext : TimeBasedPowerupContext {
#region Constants
    const string CONFIG_POWERUP_RADIUS_KEY          = "Radius";
    // Constant values to use instead of the setting in the config in case there's a reason to not assign them
    const float DEFAULT_RADIUS                      = 25f;
#endregion

#region Serialized Variables
    [SerializeField] TransformPulse m_Pulse;
#endregion

#region Private Variables
	const float OBSTACLE_DESTRUCTION_DELAY = 0.2f;
#endregion

#region Properties/Accessors
    public float PowerupRadius { get { return GetFloatProperty(CONFIG_POWERUP_RADIUS_KEY, DEFAULT_RADIUS); } }
#endregion

#region Base Class Overrides
    public override void Initialize(PlayerContext playerContext, InGameCharacterBehaviour characterBehaviour, PetalGenerator petalGenerator, EmberGenerator emberGenerator, ObstacleGenerator obstacleGenerator) {
        base.Initialize(playerContext, characterBehaviour, petalGenerator, emberGenerator, obstacleGenerator);

        // The pulse is optional, and every use null-checks it.
        if (m_Pulse != null) {
            m_Pulse.Initialize(characterBehaviour);
        }
    }

    public override void StartPowerup() {
        base.StartPowerup();

        PlayLoopingSFX();

        if (m_Pulse != null) { m_Pulse.Activate(); }
    }

    public override void StopPowerup() {
        base.StopPowerup();

        StopPulse();
    }
#endregion

#region Public Methods
    public void StopPulse() {
        StopLoopingSFX(false);

        if (m_Pulse != null) { m_Pulse.Disable(); }
    }

    public void TransformObstacles() {
        float radius = PowerupRadius;
        // Squaring once lets the loop compare squared distances and skip a square root per
        // obstacle. Example: a radius of 25 becomes 625, so an obstacle 20 units away (400) is
        // replaced.
        radius *= radius;
        foreach (string prefab in ObstacleGenerator.ItemsInUse.Keys) {
            if (ObstacleGenerator.ItemsInUse[prefab] != null) {
                foreach (Obstacle obstacle in ObstacleGenerator.ItemsInUse[prefab]) {
                    if (obstacle is LethalObstacle && !(obstacle is RespawnObstacle) && obstacle.IsColliderEnabled) {
                        if ((FrameUpdateVariables.CenteredPosition - obstacle.ItemTransform.position).sqrMagnitude < radius) {
                            // Collide with Obstacle
                            obstacle.DestroyObstacle(true);
                            // Spawn Petal to replace it
                            PetalGenerator.SpawnReplacePetal(obstacle as LethalObstacle, SegmentLaneCell.eType.PETAL_GROUP);

                            // Play SFX here for faster destroy detection
                            PlayRandomSFX();
                        }
                    }
                }
            }
        }
    }
#endregion
}
