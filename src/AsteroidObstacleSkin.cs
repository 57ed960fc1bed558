/*
 * After ShakeObject is called, jitters m_Item's local position around its rest position for m_Time
 * seconds, then puts it back. Update drives the shake each frame and does nothing while the game
 * is paused. Calling ShakeObject again mid-shake restarts the timer but keeps the original rest
 * position.
 */
using UnityEngine;

/// <summary>
/// Skin component of Obstacle Asteroid, shakes 
/// object once impact.
/// </summary>
public class AsteroidObstacleSkin : LethalObstacleSkin {
	//---------------------------------------------------------------------//
	// Parameters
	//---------------------------------------------------------------------//
	[Header("Asteroid")]
	[SerializeField] private GameObject m_Item = null;
	/// <summary>
	/// Range for a random offset on each axis, drawn fresh every frame.
	/// </summary>
	[SerializeField] private MinMaxFloat m_ShakeInensity = null;
	/// <summary>
	/// Duration of one shake, in seconds.
	/// </summary>
	[SerializeField] private float m_Time = 1;

	// Fields.
	private bool m_IsShaking = false;
	/// <summary>
	/// Seconds left in the current shake, counted down in UpdateShake.
	/// </summary>
	private float m_CurrentTime;
	// Pass by ref.
	private Vector3 m_StartLocalPosition = Vector3.zero;

	//---------------------------------------------------------------------//
	// Implementation of Monobehaviour
	//---------------------------------------------------------------------//
	private void Update() {
		// Pausing check.
		if (PauseManager.Instance.IsPaused) { return; }

		if (m_IsShaking) {
			UpdateShake();
		}
	}

	//---------------------------------------------------------------------//
	// Method
	//---------------------------------------------------------------------//
	public void ShakeObject() {
		m_CurrentTime = m_Time;

		if (!m_IsShaking) {
			// The rest position is captured only when no shake is running; otherwise an already
			// displaced position would become the new rest.
			m_StartLocalPosition = m_Item.transform.localPosition;
		}
		m_IsShaking = true;
	}

	//---------------------------------------------------------------------//
	// Private Methods
	//---------------------------------------------------------------------//
	private void UpdateShake() {
		m_CurrentTime -= Time.deltaTime;

		// With m_Time 1 at 60 frames per second, the shake lasts about 60 frames. It then stops
		// and restores the rest position.
		if (m_CurrentTime < 0) {
			m_IsShaking = false;
			m_Item.transform.localPosition = m_StartLocalPosition;
		}else{
			// Each offset is measured from the rest position, not from the previous frame, so the
			// jitter never drifts.
			m_Item.transform.localPosition = m_StartLocalPosition + new Vector3(m_ShakeInensity.GetRandomValue(), m_ShakeInensity.GetRandomValue(), m_ShakeInensity.GetRandomValue());
		}
	}

}
