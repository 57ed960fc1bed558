/*
 * Base for powerup projectiles. It scales a serialized speed by the owner's max speed scale and
 * subscribes to the shared movement update once moving. It converts a fractional path-point index
 * plus a lane offset into a world position and destroys lethal obstacles it touches. Subclasses
 * override OnMovementUpdated to move, and OnDestroy removes the subscription that StartMoving
 * adds.
 */
using UnityEngine;

/// <summary>
/// Base class for all Character's Powerups' Projectiles.
/// </summary>
public class Projectile : MonoBehaviour {
	public const float DEFAULT_PROJECTILE_SPEED = 60f;

	#region Serialized Variables
	[SerializeField] float m_Speed = DEFAULT_PROJECTILE_SPEED;
	#endregion

	#region Protected Variables
	protected PlayerContext m_Owner;
	protected float m_LaneOffset = 0f; // Offset relative to the center of the Lane
	protected Vector3 m_OnPathPosition = Vector3.zero; // Actual position of the centered Projectile on the Path
	#endregion

	#region Properties/Accessors
	protected float Speed {
		// Reads m_Owner, so Initialize must run before Speed is used.
		get { return m_Speed * m_Owner.MaxSpeedScale; }
		set { m_Speed = value; }
	}
	#endregion

	#region MonoBehaviour Methods
	protected virtual void OnTriggerEnter(Collider collider) {
        // Detecting if this item has PathItem
        if (collider.CompareTag("PathItem")) {
            var pathDetection = collider.GetComponent<PathItemCollision>();
            if (pathDetection != null && pathDetection.PathItem != null && pathDetection.PathItem is Obstacle) {
                HandleObstacleCollision(pathDetection.PathItem as Obstacle);
            }
        }
    }

    protected virtual void OnDestroy() {
        FrameUpdateVariables.OnMovementUpdated -= OnMovementUpdated;
    }
	#endregion

	#region Public Methods
    public virtual void Initialize(PlayerContext owner) {
        m_Owner = owner;
    }

    public virtual void DestroyProjectile(bool immediate = true) {
		Destroy(gameObject);
	}
	#endregion

	#region Protected/Private Methods
	protected virtual void StartMoving() {
        // Activating here is what makes inactive clones of a deactivated source visible and able
        // to receive triggers.
        if (!gameObject.activeSelf) { gameObject.SetActive(true); }
        FrameUpdateVariables.OnMovementUpdated += OnMovementUpdated;
    }

    protected virtual void OnMovementUpdated(Vector3 displacement) { }

    /// <summary>
    /// Example: index 4.25 blends points 4 and 5 by 0.25. A whole index such as 4.0 leaves the end
    /// point at 4, so no point past the requested one is read.
    /// </summary>
    protected Vector3 GetPosition(float pathPointIndex) {
        // Calculate Projectile position
        int startPathPoint = Mathf.FloorToInt(pathPointIndex);
        int endPathPoint = startPathPoint;
        float lerpFactor = pathPointIndex - startPathPoint;
        if (lerpFactor > 0f) { ++endPathPoint; }
        var position = Vector3.LerpUnclamped(FrameUpdateVariables.PathPoints[startPathPoint], FrameUpdateVariables.PathPoints[endPathPoint], lerpFactor);
        m_OnPathPosition = position;

        // Now apply offset on the x, y and z axis
        float[] heights1 = FrameUpdateVariables.TotalLaneHeights[startPathPoint];
        float[] heights2 = FrameUpdateVariables.TotalLaneHeights[endPathPoint];
        float yOffset = 0f;
        // Lane offsets -2.6, 0 and 2.6 map to height columns 0, 1 and 2. If either height array is
        // too short, the lane height stays 0.
        int laneIndex = Mathf.RoundToInt(m_LaneOffset / 2.6f) + 1;
        if (laneIndex < heights1.Length && laneIndex < heights2.Length) {
            yOffset = Mathf.LerpUnclamped(heights1[laneIndex], heights2[laneIndex], lerpFactor);
        }
        position.x += m_LaneOffset;
        position.y += yOffset + PathMeshGenerator.DEFAULT_POSITION_OFFSET.y;

        return position;
    }

    protected virtual void HandleObstacleCollision(Obstacle obstacle) {
        // Respawn obstacles are excluded. Every other lethal obstacle is destroyed and reported
        // with its obstacle id, the current biome id and the owner's character id.
        if (obstacle is LethalObstacle && !(obstacle is RespawnObstacle)) {
            obstacle.DestroyObstacle(false);
            GameEvents.Fire(GameEvent.OnObstacleDestroyed, this, obstacle.Data.ObstacleId, FrameUpdateVariables.CurrentBiomeId, m_Owner.RideDefinition.CharacterId);
        }
    }
	#endregion
}
