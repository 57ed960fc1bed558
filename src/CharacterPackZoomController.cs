/*
 * Plays an intro sequence once, then alternates endlessly between zoom-out and zoom-in loops. Each
 * loop's end handler starts the other, and the intro's completion starts the first zoom-out.
 */
using UnityEngine;

public class CharacterPackZoomController : MonoBehaviour {
#region FIELDS+PROPERTIES

  [SerializeField] private ZoomParallaxController m_InitialAnimation = null;

  [SerializeField] private ZoomParallaxController m_ZoomOutLoop = null;

  [SerializeField] private ZoomParallaxController m_ZoomInLoop = null;

  private bool m_IsInitialized = false;

#endregion FIELDS+PROPERTIES
#region ZOOM CONTROLLER - API METHODS

  public void StartSequence() {
    Initialize();

    m_InitialAnimation.StartSequence(() => {
      m_ZoomOutLoop.StartSequence(null);
    });
  }

#endregion ZOOM CONTROLLER - API METHODS
#region ZOOM CONTROLLER - INTERNAL HELPERS


  /// <summary>
  /// The flag limits the wiring of the two end handlers to the first StartSequence call.
  /// </summary>
  private void Initialize() {
    if (!m_IsInitialized) {
      m_IsInitialized = true;

      m_ZoomOutLoop.OnSequenceEnded = new System.Action(() => {
        m_ZoomInLoop.StartSequence(null);
      });

      m_ZoomInLoop.OnSequenceEnded = new System.Action(() => {
        m_ZoomOutLoop.StartSequence(null);
      });
    }
  }
#endregion ZOOM CONTROLLER - INTERNAL HELPERS
}
