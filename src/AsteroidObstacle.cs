/*
 * Holds an asteroid obstacle hidden and harmless until it is triggered. When it is repositioned,
 * the skin is hidden and its colliders are disabled. When it is triggered, the skin is shown and
 * the Asteroid flies toward the item's position. The colliders come back on only in
 * OnAsteroidLanded, which also shakes an AsteroidObstacleSkin, fires OnDynamicObstacleTriggered,
 * plays a random clip and starts the collision particles. The trigger threshold is a random buffer
 * plus a fixed flight time.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Asteroid falling on the player's path once triggered.
/// </summary>
public class AsteroidObstacle : TimeToReachObstacle {

	/// <summary>
	/// Seconds added to every random falling buffer when the trigger threshold is computed.
	/// </summary>
	private const float ASTEROID_FLY_TIME = 2f;

	[Header("Asteroid")]
	[SerializeField] private MinMaxFloat m_FallingBuffer = null;
	[SerializeField] private Asteroid m_Asteroid = null;

	[Header("SFXs")]
	[SerializeField] private List<AudioClip> m_AsteroidSFXs = new List<AudioClip>();

	//---------------------------------------------------------------------//
	// Obstacle Impl.
	//---------------------------------------------------------------------//
	protected override void LoadSkin(Transform parent) {
		// Parenting the skin under the asteroid's transform makes the skin travel with the falling
		// asteroid.
		base.LoadSkin((m_Asteroid != null) ? m_Asteroid.transform : parent);
	}

	public override void Reposition(Vector3 worldPosition, Vector3 lookAt, Vector3 laneOffset) {
		base.Reposition(worldPosition, lookAt, laneOffset);

		// The skin stays hidden and non-colliding until TriggerObstacle runs.
		m_Skin.gameObject.SetActive(false);
		if (m_PathItemCollision != null) {
			m_PathItemCollision.EnableColliders(false);
		}
	}

	protected override void UpdateTimeValues() {
		base.UpdateTimeValues();
		// For example, a buffer roll of 0.5 gives a threshold of 2.5 seconds.
		m_TimeThreshold = m_FallingBuffer.GetRandomValue() + ASTEROID_FLY_TIME;
	}

	protected override void TriggerObstacle() {
		base.TriggerObstacle();

		m_Skin.gameObject.SetActive(true);
		if (m_Asteroid != null) {
			// The landing spot is the item's position at trigger time; a later move of the item
			// does not change it.
			m_Asteroid.StartFalling(m_Item.position, OnAsteroidLanded);
		}
	}

	//---------------------------------------------------------------------//
	// Private methods
	//---------------------------------------------------------------------//
	private void OnAsteroidLanded() {
		// Only an AsteroidObstacleSkin can shake; any other skin type skips this step.
		if (m_Skin is AsteroidObstacleSkin) {
			((AsteroidObstacleSkin)m_Skin).ShakeObject();
		}
		GameEvents.Fire(GameEvent.OnDynamicObstacleTriggered, this);

		AudioManager.Instance.PlayRandomSFX(m_AsteroidSFXs.ToArray());

		if (m_OnCollisionSystem != null) {
			m_OnCollisionSystem.Play();
		}

		// Enabling the colliders only after impact keeps the falling asteroid from hitting
		// anything mid-air.
		m_PathItemCollision.EnableColliders(true);
	}



}
