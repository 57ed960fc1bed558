/*
 * Zooms the view by tweening a character's local position and a background anchor's local scale
 * together with iTween, and turns TouchManager touch handling off while a public zoom runs. The
 * public Zoom stores a callback and starts the tweens. iTween then calls OnZoomDone when the
 * character move ends, which turns touches back on and fires the callback once. StopZoom halts
 * both tweens and drops the callback, and it also runs on destroy. Awake must run before any zoom.
 */
using System.Collections;
using UnityEngine;

public class StableZoomController : MonoBehaviour {
    [Header("Ideal Resolution")]
    [SerializeField]
    private float m_Resolution     = 1.0f;

    [Header("Zoom Time")]
    [SerializeField]
    private float m_ZoomTime       = 1.5f;

    [Header("Background Zoom")]
    [SerializeField]
    private GameObject m_BackGroundZoomAnchor;
    [SerializeField]
    private Vector3 m_BackgroundInZoomScale;
    [SerializeField]
    private Vector3 m_BackgroundOutZoomScale;

    [Header("Character Zoom")]
    [SerializeField]
    private GameObject m_ZoomCharacter;
    [SerializeField]
    private Vector3 m_CharacterZoomInPosition;
    [SerializeField]
    private Vector3 m_CharacterOutZoomPosition;

    private bool m_IsZoomed         = false;
    private bool m_IsZooming        = false;

    private System.Action m_OnZoomDone;
    private float m_Total;

    public float IdealResolution {
        get {
            return m_Resolution;
        }
    }

    public bool IsZoomedIn {
        get {
            return m_IsZoomed;
        }
    }

    #region UNITY_METHODS

    public void Awake() {
        // The serialized out position is replaced by the character's starting local position.
        m_CharacterOutZoomPosition = m_ZoomCharacter.transform.localPosition;
        // The Vector3 scales become Vector2 here, so only x and y count toward the full span used
        // to time zooms.
        m_Total  = Vector2.Distance(m_BackgroundOutZoomScale, m_BackgroundInZoomScale);
    }

    public void OnDestroy() {
        StopZoom();
    }

    #endregion     // UNITY_METHODS

    public void Zoom(System.Action onDone, bool zoomIn) {
        m_OnZoomDone = onDone;

        Zoom(zoomIn);

        // OnZoomDone or StopZoom turn touches back on.
        TouchManager.Instance.IsHandlingTouches = false;
    }

    public void StopZoom() {
        m_OnZoomDone = null;

        m_IsZooming = false;

        iTween.Stop(m_ZoomCharacter);
        iTween.Stop(m_BackGroundZoomAnchor);
        TouchManager.Instance.IsHandlingTouches = true;

    }

    private void Zoom(bool zoomIn) {
        if (zoomIn == m_IsZoomed) {
            if(m_OnZoomDone != null) {
                m_OnZoomDone();
                m_OnZoomDone = null;
            }
        }
        
        // A zoom already running is stopped, so the new tweens start from the current position and
        // scale.
        if(m_IsZooming) {
            iTween.Stop(m_ZoomCharacter);
            iTween.Stop(m_BackGroundZoomAnchor);
        }

        m_IsZooming = true;
        m_IsZoomed  = zoomIn;


        // The duration scales with the distance left to travel. For example, with a zoom time of
        // 1.5, a background halfway between the two scales takes 0.75 seconds.
        var distance = (Vector2.Distance(m_BackGroundZoomAnchor.transform.localScale,  zoomIn ? m_BackgroundInZoomScale : m_BackgroundOutZoomScale) / m_Total) * m_ZoomTime;

        iTween.MoveTo(m_ZoomCharacter, new Hashtable() {
            {"islocal", true },
            {"time", distance },
            {"easetype", iTween.EaseType.easeInOutQuad },
            {"position", zoomIn ? m_CharacterZoomInPosition : m_CharacterOutZoomPosition },
            {"oncomplete", nameof(OnZoomDone) },
            {"oncompletetarget", gameObject }
        });

        iTween.ScaleTo(m_BackGroundZoomAnchor, new Hashtable() {
            {"islocal", true },
            {"time", distance },
            {"easetype", iTween.EaseType.easeInOutQuad },
            {"scale", zoomIn ? m_BackgroundInZoomScale : m_BackgroundOutZoomScale },
        });
    }



    private void OnZoomDone() {
        m_IsZooming = false;

        TouchManager.Instance.IsHandlingTouches = true;

        if (m_OnZoomDone != null) {
            m_OnZoomDone();
            m_OnZoomDone = null;
        }
    }
}
