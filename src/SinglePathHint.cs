using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TelraTia.Extensions;
using Was.Systems.Extensions;

/// <summary>
/// Path hint for a specific path.
/// </summary>
public class SinglePathHint : HandHint
{
    public const string PARAM_IMMEDIATE = "immediate";
    public const string PARAM_ISLOCAL = "islocal";
    public const string PARAM_NODES = "nodeList";

    [Header("Path Variables")]
    [SerializeField]
    private float m_MovementSpeed = 300.0f;

    [SerializeField]
    private float m_BezierRatio = 0.01f;

    [SerializeField]
    private float m_ArcApex = 180f;

    private BezierPath m_Bezier;

    protected override void Awake()
    {
        base.Awake();

        if (m_Bezier == null)
        {
            m_Bezier = GetComponentInChildren<BezierPath>();
        }
    }

    /// <summary>
    /// Setup and begin the hint.
    /// </summary>
    public override void StartHint()
    {
        StopHint();

        m_IsPlaying = true;

        Vector3 scale = this.transform.lossyScale;
        scale.x = scale.x < 0 ? -1 : 1;
        scale.y = scale.y < 0 ? -1 : 1;
        scale.z = 1;
        this.transform.SetLossyScale(scale);

        Hint();
    }

    public override void StartHint(Dictionary<string, object> parameters)
    {
        bool immediate = false, isLocal = false;

        // temporarily move the object to 0,0,0 to calculate relative positions from its parent
        Vector3 originalPos = this.transform.position;
        // Only z comes from the current position, so a recentred hint keeps its depth.
        m_CenteredOffset.z = originalPos.z;
        // Nodes are taken as positions relative to the parent, so the object sits at the origin
        // while they are written into the curve.
        this.transform.position = Vector3.zero;

        // apply the path between the nodes, so we don't have to have a separate curve for each ember path
        if (parameters.ContainsKey(PARAM_NODES) && parameters[PARAM_NODES] is List<Vector3>)
        {
            List<Vector3> nodes = (List<Vector3>)parameters[PARAM_NODES];
            // With fewer than two nodes this returns early, and the transform stays at the origin
            // it was moved to above.
            if (nodes.Count < 2) { return; }

            // if we have more spline points than we need, fix it and force cleanup
            if (nodes.Count < m_Bezier.Points.Count)
            {
                // The path is never cut below four points, so a four-point curve is always left to
                // rebuild from.
                while (m_Bezier.Points.Count > nodes.Count && m_Bezier.Points.Count > 4) { m_Bezier.Reduce(); }
            }

            for (int i = 0; i < nodes.Count; i++)
            {
                if (i < m_Bezier.Points.Count)
                {
                    m_Bezier.Points[i] = nodes[i];
                }
                else
                {
                    m_Bezier.Points.Add(nodes[i]);
                }
            }

            // fix the other 2 points so we don't get pig tails if it's just the 2 nodes given
            if (nodes.Count < 4)
            {
                // With two or three nodes the curve is rebuilt as four points arched by m_ArcApex;
                // four or more nodes are used as given and only the length is refreshed.
                GenericFunctions.GenerateFourPointBezier(m_Bezier, nodes, m_ArcApex, Space.Self);
            }
            else
            {
                m_Bezier.UpdateLength();
            }
        }

        if (parameters.ContainsKey(PARAM_ISLOCAL) && parameters[PARAM_ISLOCAL] is bool)
        {
            isLocal = (bool)parameters[PARAM_ISLOCAL];
        }

        // reposition the bezier InCenter
        if (!isLocal)
        {
            this.transform.position = m_CenteredOffset;
        }
        else
        {
            this.transform.position = originalPos;
        }

        if (parameters.ContainsKey(PARAM_IMMEDIATE) && parameters[PARAM_IMMEDIATE] is bool)
        {
            immediate = (bool)parameters[PARAM_IMMEDIATE];
        }

        StartHint(immediate);
    }

    /// <summary>
    /// Start hint.
    /// </summary>
    protected override void Hint()
    {
        // Before you can use the bezier path you need to tell it to calculate its points. 
        // This method simply perform a set number of iterations (for the given curve resolution distance) along the path and stores the results. 
        // The downside of this method is that if the path is moved during runtime these results are lost. 
        // The upside is that it is very fast.
        m_Bezier.PreCalculatePoints();

        m_HandHint.transform.position = m_Bezier.GetPointOnPath(0);
        m_HandHint.SetActive(true);

        m_Animation.Play(ANIM_NAME_TOUCH_START);
        m_Animation.PlayQueued(ANIM_NAME_TOUCHING);

        m_HintTimer = new Timer(m_TimerTime);
        m_HintTimer.m_OnDone = OnHintStarted;
        m_HintTimer.Start();
    }

    /// <summary>
    /// On start of the hint.
    /// </summary>
    protected override void OnHintStarted()
    {
        base.OnHintStarted();

        if (m_ParticleTrail != null && !m_ParticleTrail.isPlaying)
        {
            m_ParticleTrail.Play();
        }

        // move the cursor along the path
        List<Vector3> points = new List<Vector3>();
        float ratio = 0.0f;
        // Sampling stops before ratio reaches 1, so with a ratio of 0.01 there are 100 samples and
        // the exact end point is never added. A ratio of zero or less never ends the loop.
        while (ratio < 1.0f)
        {
            points.Add(m_Bezier.GetPointOnPath(ratio));

            ratio += m_BezierRatio;
        }

        Hashtable param = new Hashtable();
        param.Add("path", points.ToArray());
        // With movetopath off the hand does not tween to the first point; it was already placed
        // there in Hint.
        param.Add("movetopath", false);
        param.Add("axis", "x");
        param.Add("easetype", iTween.EaseType.linear);
        param.Add("speed", m_MovementSpeed);
        param.Add("orienttopath", false);
        param.Add("onupdate", "OnHintUpdated");
        param.Add("onupdatetarget", gameObject);
        param.Add("oncomplete", "OnHintDone");
        param.Add("oncompletetarget", gameObject);

        iTween.MoveTo(m_HandHint, param);
    }

    /// <summary>
    /// On done with this hint.
    /// </summary>
    protected override void OnHintDone()
    {
        m_Animation.Play(ANIM_NAME_TOUCH_END);
        m_Animation.PlayQueued(ANIM_NAME_IDLE);

        if (m_ParticleTrail != null)
        {
            m_ParticleTrail.Stop();
        }

        m_HintTimer = new Timer(m_TimerTime);
        m_HintTimer.m_OnDone = LoopHint;
        m_HintTimer.Start();
    }

    /// <summary>
    /// Loop the current hint.
    /// </summary>
    protected override void LoopHint()
    {
        m_HandHint.SetActive(false);

        base.OnHintDone();

        if (m_IsLooping)
        {
            base.LoopHint();
        }
        else
        {
            StopHint();
        }
    }
}
