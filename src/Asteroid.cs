/*
 * Moves an object from a spawn point above and ahead of the shared centered position toward a
 * target, one step per movement update, and calls an optional callback when it arrives.
 * StartFalling stores the target and callback, places the object with a random sideways offset,
 * subscribes to FrameUpdateVariables.OnMovementUpdated and starts the trail. Each update runs
 * MoveToTarget. Once the target is within one frame's travel, the asteroid unsubscribes, snaps to
 * the target and runs the callback. OnDestroy also unsubscribes, so an asteroid destroyed mid-fall
 * stops receiving updates.
 */
using UnityEngine;

public class Asteroid : MonoBehaviour {

	// Delegates.
	private System.Action m_OnImpact = null;

	// Components.
	[Header("Asteroid Components")]
	[SerializeField] private ParticleSystem m_Trail = null;
	/// <summary>
	/// Cached in Awake from m_Trail, so m_Trail must be assigned in the inspector before
	/// StartFalling can enable it.
	/// </summary>
	private Renderer m_TrailRenderer = null;

	// Parameters.
	[SerializeField] private Vector3 m_StartingPosition = new Vector3(0, 100, 500);
	[SerializeField] private float m_MaxHorizontalOffset = 100;
	[SerializeField] private float m_Speed = 200;

	// Allocations.
	private Vector3 m_TargetPosition = Vector3.zero;





	private void Awake() {
		m_TrailRenderer = m_Trail.GetComponent<Renderer>();
	}

	private void OnDestroy() {
		FrameUpdateVariables.OnMovementUpdated -= OnMovementUpdated;
	}
	//---------------------------------------------------------------------//
	// General Methods
	//---------------------------------------------------------------------//
	public void StartFalling(Vector3 target, System.Action onImpact = null) {
		m_TargetPosition = target;
		m_OnImpact = onImpact;
		// With the default parameters and a random roll of -40, the spawn point is
		// CenteredPosition + (-40, 100, 500).
		transform.position = FrameUpdateVariables.CenteredPosition + m_StartingPosition + new Vector3(Random.Range(-m_MaxHorizontalOffset, m_MaxHorizontalOffset), 0, 0);
		FrameUpdateVariables.OnMovementUpdated += OnMovementUpdated;
		m_TrailRenderer.enabled = true;
		m_Trail.Play();
	}

	//---------------------------------------------------------------------//
	// Listener Methods
	//---------------------------------------------------------------------//
	private void OnMovementUpdated(Vector3 displacement) {
		// The displacement argument is ignored; the step comes from m_Speed and Time.deltaTime.
		MoveToTarget();
	}
	//---------------------------------------------------------------------//
	// Private Methods
	//---------------------------------------------------------------------//
	private void MoveToTarget() {
		
		// Arrival means being within one frame's step. At speed 200 and deltaTime 0.02 the step is
		// 4, so any distance of 4 or less lands instead of overshooting.
		if (Vector3.Distance(m_TargetPosition, transform.position) <= m_Speed * Time.deltaTime) {
			// Unsubscribing before the callback stops further updates from moving the landed
			// asteroid.
			FrameUpdateVariables.OnMovementUpdated -= OnMovementUpdated;
			StartImpactAnimation();
			return;
		}
		Vector3 direction = (m_TargetPosition - transform.position).normalized;
		transform.position += direction * m_Speed * Time.deltaTime;
	}

	private void StartImpactAnimation() {
		// Snaps exactly onto the target, because the remaining distance was shorter than a full
		// step.
		transform.position = m_TargetPosition;
		if (m_OnImpact != null) {
			m_OnImpact();
		}
	}

}
