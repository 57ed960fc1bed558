/*
 * Adds a low-energy effect to the happiness meter: a counted pulse and a text bounce that start
 * together.
 */
using TelraTia.Animation;
using TelraTia.Events;
using UnityEngine;

public class LowEnergyHappinessMeter : HappinessMeterController {

	[Header("Low Energy")]
  [SerializeField] private int m_NumPulses;
  [SerializeField] private Pulse m_Pulse;
	[SerializeField] private BouncyScale m_TextBounce;
  
  public override void Initialize (eCharacterId character) {
    base.Initialize (character);

    m_TextBounce.Initialize(true);
  }

	public void LowEnergyPulse(System.Action onPulseDone) {
    // Only the pulse receives the callback, so completion follows the pulse, not the bounce.
    m_Pulse.CountedPulse(m_NumPulses, onPulseDone);
		m_TextBounce.StartBounce();
	}
}
