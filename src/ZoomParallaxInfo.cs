using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stores an element's infos for the animation of a zoom parallax scene.
/// 
/// This stores each element's target ( gameobject), animation time, delay, start/end alpha, start/end scale, start/end position, easetype ( iTween.EaseType)
/// </summary>
public class ZoomParallaxInfo : MonoBehaviour
{
    /// <summary>
    /// Cleared just before it fires, so each start reports only once and the callback may start
    /// this info again with a new one.
    /// </summary>
    System.Action m_OnSequenceEnded;

    [SerializeField]
    private GameObject m_Target;
    /// <summary>
    /// Optional; without it alpha is neither set nor animated.
    /// </summary>
    private LandanoSprite m_TargetLandanoSprite;

    [SerializeField]
    private float m_Delay;

    [SerializeField]
    private float m_Time;

    [SerializeField]
    private Vector3 m_StartPosition;

    [SerializeField]
    private Vector3 m_EndPosition;

    [SerializeField]
    private string m_Id = string.Empty;

    [SerializeField]
    private Vector3 m_StartScale = Vector3.one;

    [SerializeField]
    private Vector3 m_EndScale = Vector3.one;

    [SerializeField]
    private float m_StartAlpha = 1.0f;

    [SerializeField]
    private float m_EndAlpha = 1.0f;

    [SerializeField]
    private iTween.EaseType m_EaseType = iTween.EaseType.easeInOutQuad;

    public string ID
    {
        get { return m_Id; }
        set { m_Id = value; }
    }

    public GameObject Target
    {
        get { return m_Target; }
        set { m_Target = value; }
    }

    public Vector3 StartPosition
    {
        get { return m_StartPosition; }
        set { m_StartPosition = value; }
    }

    public Vector3 EndPosition
    {
        get { return m_EndPosition; }
        set { m_EndPosition = value; }
    }

    public Vector3 StartScale
    {
        get { return m_StartScale; }
        set { m_StartScale = value; }
    }

    public Vector3 EndScale
    {
        get { return m_EndScale; }
        set { m_EndScale = value; }
    }

    /// <summary>
    /// Initializes the infos from the ones that are set in the editor.
    /// </summary>
    public void Initialize ()
    {
        // Falls back to this object when no target is set.
        if (m_Target == null)
        {
            m_Target = gameObject;
        }

        // Resets position, scale and alpha to their start values, so every run replays from the
        // start.
        m_Target.transform.localPosition = m_StartPosition;
        m_Target.transform.localScale = m_StartScale;
        m_TargetLandanoSprite = m_Target.GetComponent<LandanoSprite> ();
        if (m_TargetLandanoSprite != null)
        {
            m_TargetLandanoSprite.Alpha = m_StartAlpha;
        }
    }

    /// <summary>
    /// Triggers animation of the scale, alpha and position.
    /// There is also a way to track the sequence end with a callback passed on as parameter.
    /// </summary>
    public void StartSequence (System.Action onSequenceEnded)
    {
        // Re-applies the start state before tweening so that restarts do not begin in the middle
        // of a tween.
        Initialize ();

        m_OnSequenceEnded = onSequenceEnded;
        // One hashtable is reused for three tweens; keys are removed so the next tween only gets
        // its own.
        Hashtable itweenParams = new Hashtable ();

        itweenParams.Add ("scale", m_EndScale);
        itweenParams.Add ("time", m_Time);
        itweenParams.Add ("delay", m_Delay);
        itweenParams.Add ("easetype", m_EaseType);

        iTween.ScaleTo (m_Target.gameObject, itweenParams);

        itweenParams.Remove ("scale");
        itweenParams.Add ("from", m_StartAlpha);
        itweenParams.Add ("to", m_EndAlpha);
        System.Action<float> updateAlpha = UpdateAlpha;
        // iTween calls the method by name, so renaming UpdateAlpha keeps working through
        // Method.Name.
        itweenParams.Add ("onupdate", updateAlpha.Method.Name);
        itweenParams.Add ("onupdatetarget", gameObject);

        // The alpha value tween runs on this object and not on m_Target.
        iTween.ValueTo (gameObject, itweenParams);

        itweenParams.Remove ("from");
        itweenParams.Remove ("to");
        itweenParams.Remove ("onupdate");
        itweenParams.Remove ("onupdatetarget");
        itweenParams.Add ("position", m_EndPosition);
        itweenParams.Add ("islocal", true);
        itweenParams.Add ("oncompletetarget", gameObject);
        System.Action onCompleteAction = OnSequenceEnded;
        itweenParams.Add ("oncomplete", onCompleteAction.Method.Name);

        // Only the move tween calls back; it shares time and delay with the others, so it marks
        // the end of all three.
        iTween.MoveTo (m_Target.gameObject, itweenParams);
    }

    private void OnSequenceEnded ()
    {
        if (m_OnSequenceEnded != null)
        {
            System.Action onSequenceEnded = m_OnSequenceEnded;
            m_OnSequenceEnded = null;
            onSequenceEnded ();
        }
    }

    /// <summary>
    /// Receives the tweened value going from m_StartAlpha to m_EndAlpha, not a ratio from 0 to 1.
    /// </summary>
    private void UpdateAlpha (float ratio)
    {
        if (m_TargetLandanoSprite != null)
        {
            m_TargetLandanoSprite.Alpha = ratio;
        }
    }
}
