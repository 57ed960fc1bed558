/*
 * Defines a collectible path item that keeps its orb anchor billboarded toward the perspective
 * camera each LateUpdate. Awake gives its orbit particles a random start delay so that
 * neighbouring embers do not spin in step. A hit stops and clears those particles at once. Tier
 * callbacks choose between the orbiting particle system and a separate low-end particle object.
 * Only the low-end Android tier uses the low-end one; the three other tier methods all apply the
 * high-end setup. The ember type defaults to EMBER until Initialize sets it.
 */
using UnityEngine;

/// <summary>
/// Ember item of the game, which the player
/// aim to collect.
/// </summary>
public class Ember : PathItem, ITieredOptimization {

	// Fields.
	private Camera m_Camera = null;

	[Header("Ember Components")]
	[SerializeField] private Transform m_OrbAnchor = null;
	/// <summary>
	/// Exactly one of these two particle objects is active after any tier method runs.
	/// </summary>
	[SerializeField] private ParticleSystem m_OrbitingParticle = null;
	[SerializeField] private EmberParticle m_LowEndParticleSystem = null;
	[Header("Ember Effects")]
	[SerializeField] private ParticleSystem m_PlacedParticles = null;

	private SegmentLaneCell.eType m_EmberType = SegmentLaneCell.eType.EMBER;
	public SegmentLaneCell.eType EmberType { get { return m_EmberType; } }

	// Properties.
	protected Camera Camera {
		get {
			if (m_Camera == null) {
				// Looked up once by name and cached; the lookup repeats only while the result is
				// null.
				m_Camera = CameraManager.Instance["PerspectiveCamera"];
			}
			return m_Camera;
		}
	}
	/// <summary>
	/// A fade-out time of zero.
	/// </summary>
	protected override float FadeOutTime { get { return 0; } }

	//---------------------------------------------------------------------//
	// Implementation of Monobehaviour
	//---------------------------------------------------------------------//
	private void Awake() {
		TieredOptimizationHelper.Optimize(this);

		// Random delay between 0 and 2 seconds.
		float particleDelay = Random.Range(0, 2f);
		// Avoiding the orbits to spin similarly.
		ParticleSystem.MainModule main = m_OrbitingParticle.main;
		// The main module and its curve are struct copies, so the modified curve has to be
		// assigned back to take effect.
		ParticleSystem.MinMaxCurve curve = main.startDelay;
		curve.constant = particleDelay;
		main.startDelay = curve;
	}

	private void LateUpdate() {
		// Look at camera
		if (gameObject.activeSelf) {
			// Running in LateUpdate faces the anchor away from the camera's forward after movement
			// for the frame has been applied.
			LookAtCamera();
		}
	}

	//---------------------------------------------------------------------//
	// General Methods
	//---------------------------------------------------------------------//
	/// <summary>
	/// Initialize the type of the Ember displayed.
	/// </summary>
	public void Initialize(SegmentLaneCell.eType emberType) {
		m_EmberType = emberType;
	}

	public override void OnHit(bool gameOver = false) {
		base.OnHit(gameOver);

		m_OrbitingParticle.Stop();
		// Clear after Stop removes particles that are still alive, so the orbit disappears on the
		// same frame.
		m_OrbitingParticle.Clear();
	}

	public void PlayVFX() {
		if (m_PlacedParticles != null) {
			m_PlacedParticles.Play();
		}
	}

	//---------------------------------------------------------------------//
	// Private Methods
	//---------------------------------------------------------------------//
	private void LookAtCamera() {
		// Set orb anchor for billboarding.
		m_OrbAnchor.transform.forward = -Camera.transform.forward;
	}

	//---------------------------------------------------------------------//
	// Tier Optimization
	//---------------------------------------------------------------------//
	public void LowEndOptimization() {
		// The low-end and mid-end tiers intentionally share the high-end setup.
		HighEndOptimization();
	}

	public void MidEndOptimization() {
		HighEndOptimization();
	}

	public void HighEndOptimization() {
		m_OrbitingParticle.gameObject.SetActive(true);
		m_LowEndParticleSystem.gameObject.SetActive(false);
	}

	/// <summary>
	/// The only tier that swaps in the low-end particle object.
	/// </summary>
	public void LowEndAndroidOptimization() {
		m_OrbitingParticle.gameObject.SetActive(false);
		m_LowEndParticleSystem.gameObject.SetActive(true);
	}
}
