using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Used to animate a parallax items in a zoom parallax scene.
/// 
/// Each element and its components are animated separately using ZoomParallaxInfos.
/// There is also a way to make the calling function/class wait for the end of the sequence.
/// </summary>
public class ZoomParallaxController : MonoBehaviour
{
    /// <summary>
    /// Serialized infos come first; Initialize(list) appends more to them.
    /// </summary>
    [SerializeField] private List<ZoomParallaxInfo> m_ZoomInfos = new List<ZoomParallaxInfo> ();
    System.Action m_OnSequenceEnded;
    
    [SerializeField] private bool m_LoopCallbacks;

    private int m_NbCompletedSequences = 0;
    private int m_NbSequencesToComplete = 0;
    private bool m_IsRunning = false;

    public bool IsRunning { get { return m_IsRunning; } }
    
    
    public System.Action OnSequenceEnded
    {
        get 
        { 
            return m_OnSequenceEnded;
        }
        set
        {
            m_OnSequenceEnded = value;
        }
    }

    protected virtual void OnDestroy ()
    {
        if (m_OnSequenceEnded != null)
        {
            m_OnSequenceEnded = null;
        }
    }

    /// <summary>
    /// Initializes all the zoom infos, including the ones passed by a calling method
    /// </summary>
    public void Initialize (List<ZoomParallaxInfo> additionalZoomInfos)
    {
        // Entries are added on every call, so calling this twice adds the same infos twice.
        m_ZoomInfos.AddRange (additionalZoomInfos);
        Initialize ();
    }

    public void Initialize ()
    {
        foreach (ZoomParallaxInfo zoomInfo in m_ZoomInfos)
        {
            zoomInfo.Initialize ();
        }
    }

    /// <summary>
    /// Triggers animation of all infos in the list.
    /// There is also a way to track the sequence end with a callback passed on as parameter.
    /// </summary>
    public void StartSequence (System.Action onSequenceEnded = null)
    {
        if (!m_IsRunning)
        {
            m_IsRunning = true;
            // Counts this controller's infos; every one of them must report back before the
            // sequence ends.
            m_NbSequencesToComplete = m_ZoomInfos.Count;

            // A callback that is already set, for example kept by m_LoopCallbacks, takes
            // precedence over the argument.
            if (m_OnSequenceEnded == null)
            {
                m_OnSequenceEnded = onSequenceEnded;
            }

            foreach (ZoomParallaxInfo zoomInfo in m_ZoomInfos)
            {
                zoomInfo.StartSequence (OnInfoSequenceEnded);
            }
        }
    }

    /// <summary>
    /// Triggers animation of a list of ZoomParallaxInfo.
    /// There is also a way to track the sequence end with a callback passed on as parameter.
    /// </summary>
    public void StartSequence (List<ZoomParallaxInfo> zoomParallaxInfos, System.Action onSequenceEnded = null)
    {
        // An empty list completes at once when nothing is running.
        if (!m_IsRunning && zoomParallaxInfos.Count > 0)
        {
            m_IsRunning = true;
            // Overwrites any callback already waiting.
            m_OnSequenceEnded = onSequenceEnded;
            m_NbSequencesToComplete = zoomParallaxInfos.Count;

            foreach (ZoomParallaxInfo zoomInfo in zoomParallaxInfos)
            {
                zoomInfo.StartSequence (OnInfoSequenceEnded);
            }
        }
        else if (!m_IsRunning)
        {
            m_OnSequenceEnded = onSequenceEnded;
            OnInfoSequenceEnded ();
        }
    }

    /// <summary>
    /// Once the count is reached, state is reset before the callback so that it can start a new
    /// sequence.
    /// </summary>
    private void OnInfoSequenceEnded ()
    {
        m_NbCompletedSequences++;
        if (m_NbCompletedSequences >= m_NbSequencesToComplete)
        {
            m_NbSequencesToComplete = 0;
            m_NbCompletedSequences = 0;
            m_IsRunning = false;
            if (m_OnSequenceEnded != null)
            {
                System.Action onSequenceEnded = m_OnSequenceEnded;
                
                // With m_LoopCallbacks set, the same callback fires at the end of every later
                // sequence.
                if (!m_LoopCallbacks)
                {
                    m_OnSequenceEnded = null;
                }

                onSequenceEnded ();
            }
        }
    }
}
