using UnityEngine;

/// <summary>
/// Transformable controller for decoration objecs
/// </summary>
public class DecorationTransformableController : TransformableController {
    
    /// <summary>
    /// Shared by every instance and flipped on each Awake, so stickers with the same object name
    /// get alternating "False"/"True" tag suffixes and separate looping sound channels.
    /// </summary>
    protected static bool m_DecorSFXTagSuffix = false;


    public DecorationStickerOnStageManager.eStickerType m_StickerType;

    private const string TELEMETRY_TOUCH_ENDED = "touch_ended";



    #region SFX

    [Header("SFX")]
    [SerializeField]
    private AudioClip m_DecorationSFXStart;

    [SerializeField]
    private AudioClip m_DecorationSFX;

    [SerializeField]
    private AudioClip m_DecorationSFXEnd;

    #endregion




    private string m_SFXTag = string.Empty;

    private Vector2 m_StartPosition;

    #region Properties

    /// <summary>How the sticker is tapped from the scroll box</summary>
    public Vector2 TapPosition {
        get {
            return m_TapPosition;
        }
    }

    public Vector3 TapScale {
        get {
            return m_TapScale;
        }
    }

    /// <summary>
    /// How the sticker is rotated when tapped
    /// </summary>
    public float TapRotation {
        get {
            return m_TapRotation;
        }
    }

    #endregion


    /// <summary>
    /// How the sticker is tapped from the scroll box
    /// </summary>
    [SerializeField]
    private Vector2 m_TapPosition;

    [SerializeField]
    private Vector3 m_TapScale;

    [SerializeField]
    private float m_TapRotation;

    protected override void Awake() {
        // The tag identifies this sticker's looping sound in AudioManager; a third object with the
        // same name reuses a tag, since only two suffixes exist.
        m_SFXTag = gameObject.name + m_DecorSFXTagSuffix.ToString();
        m_DecorSFXTagSuffix = !m_DecorSFXTagSuffix;

        base.Awake();
    }

    /// <summary>
    /// Stop playing the currently playing SFX
    /// </summary>
    protected override void OnDestroy() {
        StopLoopingSFX();
        base.OnDestroy();
    }

    /// <summary>
    /// Overriden to determine when a drag has started through the start position
    /// </summary>
    /// <param name="evt"></param>
    public override bool OnTouchBegan(TouchEvent evt) {
        // Stored so OnTouchEnded can tell a drag from a tap.
        m_StartPosition = evt.position;
        return base.OnTouchBegan(evt);
    }

    /// <summary>
    /// Overriden to detemrine when a drag has started throught the start position
    /// </summary>
    /// <param name="evt"></param>
    public override void OnTouchMoved(TouchEvent evt) {
        if(m_IsEnabled) {

            Vector3 pos = new Vector3(evt.position.x, evt.position.y, 0);
            if(IsDraggable()) {
                m_CurrentTouchedPosition = m_Camera.ScreenToWorldPoint(pos);
                // The z is kept so a drag never changes depth; m_Offset keeps the grab point under
                // the finger.
                transform.position = new Vector3(m_CurrentTouchedPosition.x, m_CurrentTouchedPosition.y, transform.position.z) + m_Offset;
            }

            if(m_DraggableObject != null) {
                m_DraggableObject.OnTouchMoved(evt);
            }

            NotifyObservers(TouchStates.TouchMove);
        }
    }

    /// <summary>
    /// Overriden to determine how a touch has ended, detetrming
    /// if a drag or a tap have occured
    /// </summary>
    /// <param name="evt"></param>
    public override void OnTouchEnded(TouchEvent evt) {
        // NOTE: Adding this only for our own sanity for debugging

        base.OnTouchEnded(evt);

        // Compare the touch start point with the touch end to determine the player's intent

        bool isDrag = m_StartPosition != evt.position;

        // Track if drag start and stop are double firing... guess it's a defense, but more a try and see
        Telemetry.RoomDecoration_Steps(TELEMETRY_TOUCH_ENDED, base.name.Replace("(Clone)", string.Empty), isDrag.ToString());
    }

    #region SFX

    public void PlayLoopingSFX() {
        if(!AudioManager.IsInstanceNull) {
            // The loop only plays when a start clip exists and is not already playing under this
            // tag, so repeated calls do not stack loops.
            if(m_DecorationSFXStart != null && !AudioManager.Instance.IsLoopingSFXPlaying(m_SFXTag)) {
                AudioManager.Instance.PlayLoopingSFX(m_SFXTag, m_DecorationSFXStart, m_DecorationSFX, m_DecorationSFXEnd);
            }
        }
    }

    public void StopLoopingSFX() {
        if(!AudioManager.IsInstanceNull) {
            if(AudioManager.Instance.IsLoopingSFXPlaying(m_SFXTag)) {
                AudioManager.Instance.StopLoopingSFX(m_SFXTag);
            }
        }
    }    

    public void PlayOneShotSFX() {
        if(!AudioManager.IsInstanceNull) {
            // The one-shot only plays for stickers without a start clip, so each sticker uses
            // either the looping sound or the one-shot, never both.
            if(m_DecorationSFXStart == null) {
                AudioManager.Instance.PlaySFX(m_DecorationSFX);
            }
        }
    }

    #endregion
}
