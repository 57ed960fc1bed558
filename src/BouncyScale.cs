/*
 * Plays a chain of iTween scale tweens on a target object: it snaps to the start scale, tweens
 * through each bounce value in list order, then tweens to the end scale and calls the caller's
 * callback. Each tween's completion is delivered by method name as a message to this GameObject,
 * which moves on to the next step, so the handler names passed in GoToNextBounce must match the
 * methods. Initialize can flatten all scales to z 1 for 2D use and has to run before StartBounce
 * for that to apply.
 */
using UnityEngine;
using System.Collections.Generic;

public class BouncyScale : MonoBehaviour
{
    //=========================================
    // constants
    //=========================================

    //=========================================
    // enums
    //=========================================

    //=========================================
    // delegates
    //=========================================

    //=========================================
    // callbacks
    //=========================================

    //=========================================
    // events
    //=========================================

    //=========================================
    // properties
    //=========================================
    public GameObject ItemToScale
    {
        get { return m_ItemToScale; }
    }

    public Vector3 StartScale
    {
        get { return m_StartScale; }
    }

    //=========================================
    // public
    //=========================================

    //=========================================
    // protected
    //=========================================

    //=========================================
    // private
    //=========================================
    [System.Serializable]
    class BounceValue
    {
        /// <summary>
        /// Target scale of one step, reached over TimeToBounce seconds with EaseType.
        /// </summary>
        public Vector3 Scale = Vector3.zero;
        public float TimeToBounce;
        public iTween.EaseType EaseType;
    }

    private System.Action m_OnBounceDone;
    /// <summary>
    /// Index of the next bounce step; when it equals the list count, the end tween is next.
    /// </summary>
    private int m_CurrentBounceIndex;
    private BounceValue m_CurrentBounceValue;

    [Header("Item to Scale")]   
    [SerializeField] private GameObject m_ItemToScale;

    [Header("Bounce Properties")]
    
    //first scale
    [Header("Start")]
    [SerializeField] private Vector3 m_StartScale;

    //bounce scales
    [Header("Middle")]
    [SerializeField] private List<BounceValue> m_BounceValues;

    //end scale
    [Header("End Properties")]
    [SerializeField] private Vector3 m_EndScale;
    [SerializeField] private float m_TimeBounceToEnd;
    [SerializeField] private iTween.EaseType m_EndEaseType;

    // dimensions
    [Header("Dimensions")]
    [SerializeField] private bool m_Is2D = true;

    //=========================================
    // Methods
    //=========================================
    void OnDestroy()
    {
        // Stops any tween still running on the item, which would otherwise outlive this component.
        if(m_ItemToScale != null)
            iTween.Stop(m_ItemToScale);
    }

    public void Initialize(bool initializeScale = false)
    {
        if(m_Is2D)
        {
            // In 2D mode every stored scale gets z 1; the list entries are edited in place, so
            // they stay changed.
            m_StartScale.z = 1;
            m_EndScale.z = 1;

            foreach(BounceValue value in m_BounceValues)
            {
                value.Scale.z = 1;
            }
        }

        // Snaps the item only when asked and when it exists.
        if(m_ItemToScale != null && initializeScale)
        {
            m_ItemToScale.transform.localScale = m_StartScale;
        }
    }

    public void StartBounce(System.Action OnBounceDone = null)
    {
        m_CurrentBounceIndex = 0;
        m_CurrentBounceValue = null;
        // Restarting resets the step index and snaps to the start scale; the item and the bounce
        // list must be set, as neither is null-checked here.
        m_ItemToScale.transform.localScale = m_StartScale;

        m_OnBounceDone = OnBounceDone;

        GoToNextBounce();
    }

    void OnIntermediaryBounceDone()
    {
        // Setting the exact target scale before the next step means each step starts from its
        // nominal value.
        m_ItemToScale.transform.localScale = m_CurrentBounceValue.Scale;

        ++m_CurrentBounceIndex;
        GoToNextBounce();
    }

    void OnBounceEndDone()
    {
        m_ItemToScale.transform.localScale = m_EndScale;

        if(m_OnBounceDone != null)
        {
            // Cleared before the call so one StartBounce gives at most one callback.
            System.Action onBounceDone = m_OnBounceDone;
            m_OnBounceDone = null;
            onBounceDone();
        }
    }

    void GoToNextBounce()
    {
        // With an empty list the first call goes straight to the end tween; with two entries the
        // order is entry 0, entry 1, then the end scale.
        if(m_CurrentBounceIndex < m_BounceValues.Count)
        {
            m_CurrentBounceValue = m_BounceValues[m_CurrentBounceIndex];

            iTween.ScaleTo( m_ItemToScale, iTween.Hash("time", m_CurrentBounceValue.TimeToBounce,
                                                       "scale", m_CurrentBounceValue.Scale,
                                                       "oncomplete", "OnIntermediaryBounceDone",
                                                       "oncompletetarget", gameObject,
                                                       "easetype", m_CurrentBounceValue.EaseType));
        }
        else // on to end bounce
        {
            iTween.ScaleTo(m_ItemToScale, iTween.Hash("time", m_TimeBounceToEnd,
                                                      "scale", m_EndScale,
                                                      "oncomplete", "OnBounceEndDone",
                                                      "oncompletetarget", gameObject,
                                                      "easetype", m_EndEaseType));
        }
    }
}
