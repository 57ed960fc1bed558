using UnityEngine;

/// <summary>
/// Destroys its GameObject once the particle system has played and then stopped. It never starts
/// the system itself.
/// </summary>
public class OneShotParticles : MonoBehaviour {
    [SerializeField] private ParticleSystem m_Particles;
    private bool m_Played = false;
    //////////////////////////////////////////
    // MonoBehaviour
    //////////////////////////////////////////
    void Awake() {
        if( m_Particles == null ) {
            m_Particles = GetComponent<ParticleSystem>();
        }

        // With no system on the field or the object, only this component is removed, so LateUpdate
        // never reads a null system.
        if( m_Particles == null ) {
            Destroy( this );
        }
    }
    void LateUpdate() {
        //If it's played and it's not playing, kill it.
        if (m_Played && !m_Particles.isPlaying) {
            Destroy(gameObject);
        }
        //Well, it can't blow up if it doesn't play.
        else if (m_Particles.isPlaying) {
            m_Played = true;
        }
    }
}
