using System.Collections;
using TelraTia.Extensions;
using UnityEngine;

/// <summary>
/// Class that handles the paths the ember petals take during the ride end.
/// </summary>
public class RideEndPetalPath : MonoBehaviour
{
    private static readonly Vector3 FAIRY_GUIDE_SCALE = new Vector3(1.0f, 1.0f, 1.0f);

    private const float PETAL_SPEED = 4.25f;

	private const float FAIRY_GUIDE_SPEED = 13.5f;

	private const float LEFT_SIDE_CHECK = -3f;
    #region Inspector Variables
	#region Objects
	/// <summary>The petal object that moves along the path.</summary>
	[Header("Objects")]
	[SerializeField]
	private ParticleSystem m_PetalObject = null;

    /// <summary>Fairy guide added after the path is completed.</summary>
	[SerializeField]
	private FairyGuideContext m_Fairy = null;
	#endregion // Objects

    #region Paths
    /// <summary>First path petals take before looping and looping forever.</summary>
    [Header("Paths")]
    [SerializeField]
    private BezierPath m_StartPath = null;

    /// <summary>Final path that fairy guide moves along. Petals follow fairy guide as she moves about.</summary>
    [SerializeField]
    private BezierPath m_FairyPath = null;
    #endregion // Paths

	#region Moving Transforms
	/// <summary>Transform that moves up and down during the ride end flow.</summary>
	[Header("Moving Transforms")]
	[SerializeField]
	private Transform m_UpDownTransform = null;

	/// <summary>Transform that moves the ember petal in a circular up/down motion that matches the UpDownTransform.</summary>
	[SerializeField]
	private Transform m_CirclingTransform = null;

	/// <summary>The amount the moving transforms can go up and down during each motion</summary>
	[SerializeField]
	private float m_Amplitude;

	/// <summary>The speed the moving transforms will move up and down</summary>
	[SerializeField]
	private float m_Speed;

	/// <summary>How fast will the moving transform spin</summary>
	[SerializeField]
	private float m_RotationSpeed;
	#endregion Moving Transforms
    #endregion // Inspector Variables

    #region Member Variables
	/// <summary>Reference to the saved start time from start path starting.</summary>
	private float m_StartTime = 0;

    /// <summary>Reference to the start position used in the update functions.</summary>
    private Vector3 m_StartPosition = Vector3.zero;

    /// <summary>Reference to whether the moving transforms are updating or not.</summary>
    private bool m_UpdateMovingTransforms = false;

    /// <summary>Reference to whether or not the petals should follow the fairy guide around.</summary>
    private bool m_MovePetalsToFairy = false;
    #endregion // Member Variables

    #region Timers
    private Timer m_Timer = new Timer(0);
    #endregion // Timers

	#region Update Fields
	private Vector3 m_TempPosition = Vector3.zero;
	#endregion Update Fields

    private void Update()
    {
	    if (m_MovePetalsToFairy)
        {
		    // Petals follow the fairy only once she has passed them to the right; this runs before
		    // the pause check, so it continues while paused.
		    if (m_Fairy.FairyGuide.transform.position.x > m_PetalObject.transform.position.x)
            {
                if (m_UpdateMovingTransforms)
                {
                    // Bobbing and inherited velocity are switched off once, the first time the
                    // petals start chasing the fairy.
                    m_UpdateMovingTransforms = false;
                    ParticleSystem.InheritVelocityModule iv = m_PetalObject.inheritVelocity;
				    iv.enabled = false;
                }
			    MovePetalsToFairy();
		    }
	    }

        if (PauseManager.Instance.IsPaused)
        {
            return;
        }

        if (m_UpdateMovingTransforms)
        {
            UpdateMovingTransforms();
        }
        m_Timer.Update();
    }

    private void OnDestroy()
    {
        if (m_PetalObject != null)
        {
            iTween.Stop(m_PetalObject.gameObject);
	    }
    }

    /// <summary>
    /// Sets up the object to play the ride end flow.
    /// </summary>
    public void Initialize()
    {
	    m_Fairy.gameObject.ChangeLayersRecursively("Character");

        m_StartPath.PreCalculatePoints();
        m_FairyPath.PreCalculatePoints();

	    m_Fairy.ResizeFairyGuide(FAIRY_GUIDE_SCALE);
	    // The fairy waits at the first point of her flight path until MoveFairy is called.
	    m_Fairy.IdleAt(m_FairyPath.PathWorldPoints[0], true);
    }

    /// <summary>
    /// Starts moving along the paths.
    /// </summary>
    public void StartMoving(float delay)
    {
        // A delay of zero or less starts the path at once; otherwise the paused-aware timer delays
        // it.
        if (delay > 0)
        {
            m_Timer.m_OnDone = StartMoving;
            m_Timer.Start(delay);
        }
        else
        {
            StartMoving();
        }
    }

    /// <summary>
    /// Starts the fairy guide following her flight path. Petals are going to
    /// follow her.
    /// </summary>
    public void MoveFairy()
    {
        m_MovePetalsToFairy = true;
        m_Fairy.FlightSpeed = FAIRY_GUIDE_SPEED;
        m_Fairy.FollowPath(m_FairyPath, eFairyGuideStateId.IDLE_STATE);
    }

    /// <summary>
    /// Starts the petals following the next path.
    /// </summary>
    private void StartMoving()
    {
        Hashtable moveHashtable = new Hashtable();
        Vector3[] pathArray = m_StartPath.PathWorldPoints.ToArray();
        moveHashtable.Add("path", pathArray);
        moveHashtable.Add("speed", PETAL_SPEED);
        moveHashtable.Add("easetype", iTween.EaseType.linear);
        moveHashtable.Add("movetopath", false);

        // iTween calls Loop by name when the start path ends; it begins the bobbing rather than
        // replaying the path.
        moveHashtable.Add("oncomplete", "Loop");
        moveHashtable.Add("oncompletetarget", gameObject);

        iTween.MoveTo(m_PetalObject.gameObject, moveHashtable);
    }

    private void Loop()
    {
        m_UpdateMovingTransforms = true;
        m_StartTime = Time.time;
        m_StartPosition = m_UpDownTransform.transform.position;
		ParticleSystem.InheritVelocityModule iv = m_PetalObject.inheritVelocity;
		iv.enabled = true;
    }

    private void UpdateMovingTransforms()
    {
		m_TempPosition = m_UpDownTransform.position;
		// The sine is shifted by −π/2 and mapped into 0..1, so height starts at the saved position
		// and rises up to m_Amplitude above it.
		m_TempPosition.y = m_StartPosition.y + (Mathf.Sin(((Time.time - m_StartTime) * m_Speed) - (Mathf.PI / 2)) + 1) / 2 * m_Amplitude;
		m_UpDownTransform.position = m_TempPosition;

		m_UpDownTransform.Rotate(0f, m_RotationSpeed * Time.deltaTime, 0f);

		// Petals are placed on the circling child, so they trace the bobbing, rotating parent's
		// motion.
		m_PetalObject.transform.position = m_CirclingTransform.position;
    }

	private void MovePetalsToFairy()
	{
		m_TempPosition = m_Fairy.FairyGuide.transform.position;
		// Halving the gap each frame makes petals ease after the fairy at a frame-rate-dependent
		// pace.
		m_TempPosition = Vector3.Lerp(m_PetalObject.transform.position, m_TempPosition, 0.5f);
		m_PetalObject.transform.position = m_TempPosition;
	}
}
