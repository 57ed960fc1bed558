using UnityEngine;
using System.Collections.Generic;

public class TreetopFairyGuideBehaviour : FairyGuideBehaviour
{
	public enum eState
	{
		IDLE,                       // The Fairy Guide is idling on some Treetop node
		MOVING_OFFSCREEN,           // The Fairy Guide is moving offscreen
	}

    //==============================================================================================
    // Constants
    //==============================================================================================

    public const string EVENT_FAIRY_GUIDE_CHANGE_IDLE = "EventTapFairyGuide";

    // Views where the intro video is playing.
    private static readonly List<string> INTRO_VIDEO_VIEWS = new List<string>
	{ 
        "CHARTBOOST_INTRO_VIDEO",
		"INTRO",
		"NATIVE_MOVIE_PLAYER",
		"SPLASH"
	 };

    // Fairy scales.
    private static readonly Vector3 FAIRY_GUIDE_SCALE = new Vector3(100.0f, 100.0f, 100.0f);

    // Fairy guide movement speeds.
    private const float IDLE_FAIRY_GUIDE_SPEED = 300.0f;
    private const float FAST_FAIRY_GUIDE_SPEED = 500.0f;

    // Timers.
    private const float IDLE_TIME = 5.0f;
    private const float RIPPLE_TIME = 3.0f;

    // Apex height range.
    private static readonly Vector2 APEX_RANGE = new Vector2(-200.0f, 200.0f);

	//==============================================================================================
	// Inspector Variables
	//==============================================================================================

    [SerializeField] private List<Transform> m_IdlePositions = new List<Transform>();
	[Header("Positions")]
    [SerializeField] private Transform m_OffscreenAnchor;
	[SerializeField] private Vector2 m_IdleHorizontalOffsetRange;
	[SerializeField] private Vector2 m_IdleVerticalOffsetRange;
	[Header("SFX")]
	[SerializeField] private AudioClip m_FairySwoosh;

    //==============================================================================================
    // Instance Variables
	//==============================================================================================

	private eState m_State = eState.IDLE;

	private Timer m_IdleTimer = new Timer(0.0f);
	private Timer m_TouchRippleTimer = new Timer(0.0f);

	private int m_CurrentPosIndex = 0;

    //==============================================================================================
    // Monobehaviours Functions
	//==============================================================================================
	
	void Update()
	{
		// Timers don't run while the game is paused.
		if (PauseManager.Instance.IsPaused)
		{
			return;
		}

		// Both timers fire their callbacks from inside these calls, so pausing also delays any
		// pending move or ripple.
		m_IdleTimer.Update();
		m_TouchRippleTimer.Update();
	}
	
	//==============================================================================================
	// Public Functions
	//==============================================================================================

	/// <summary>
	/// Call this once right after instantiation.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();

		// Check if we're in the intro video scene - we need to account for the fairy appearing on its own, and have different timings.
		if (INTRO_VIDEO_VIEWS.Contains(FlowManager.Instance.LastActiveViewKey))
		{
			ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
			if (particleSystems != null)
			{
				for (int i = 0; i < particleSystems.Length; i++)
				{
					// The glow is found by its GameObject name, so renaming that child in the
					// prefab stops both the glow and the ripple hint.
					if (particleSystems[i].gameObject.name == "FairyGlow")
					{
						particleSystems[i].Play();

						// The glow and the repeating ripple hint only start when the last view was
						// one of the intro video views; the first ripple plays after RIPPLE_TIME,
						// i.e. 3 seconds.
						m_TouchRippleTimer.Start(RIPPLE_TIME);
						m_TouchRippleTimer.m_OnDone = OnRippleTimerDone;
						break;
					}
				}
			}
		}

		m_FairyGuide.ResizeFairyGuide(FAIRY_GUIDE_SCALE);
		// This fast speed lasts only until the first idle move, which switches to
		// IDLE_FAIRY_GUIDE_SPEED.
		m_FairyGuide.FlightSpeed = FAST_FAIRY_GUIDE_SPEED;

		// Only do this if we haven't already entered payoff mode
		if (!PayoffController.IsInPayoff)
		{
			// Reposition our fairy guide to be offscreen, above.
			m_FairyGuide.IdleAt(m_OffscreenAnchor.transform.position, true);

			// Immediately begin our idle timer.
			m_IdleTimer.m_OnDone = OnIdleTimerDone;
			// The first move out from the offscreen anchor happens IDLE_TIME (5 seconds) after
			// initialization. In payoff mode no timer starts, so the fairy never begins idling by
			// itself.
			m_IdleTimer.Start(IDLE_TIME);
		}
    }

	/// <summary>
	/// Move the fairy guide to its next idle position.
	/// </summary>
	/// <param name="startTimer">If set to <c>true</c> start timer.</param>
	public void MoveToNextIdle(bool startTimer = false)
	{
		if (startTimer)
		{
			m_IdleTimer.m_OnDone = OnIdleTimerDone;
            m_IdleTimer.Start(IDLE_TIME);
		}

		// Update the fairy guide's speeds.
		m_FairyGuide.FlightSpeed = IDLE_FAIRY_GUIDE_SPEED;

        // Move to the next idle position
        Vector3 pos = m_IdlePositions[m_CurrentPosIndex].position;

		// Perturb the position slightly according to our serialized offset ranges.
		pos = pos + new Vector3(Random.Range(m_IdleHorizontalOffsetRange.x, m_IdleHorizontalOffsetRange.y),
								  Random.Range(m_IdleVerticalOffsetRange.x, m_IdleVerticalOffsetRange.y),
								  0.0f);

		// Play swish sound effect.
		if (m_FairySwoosh != null)
		{
			AudioManager.Instance.PlaySFX(m_FairySwoosh);
		}

		// Move the fairy.
		m_FairyGuide.MoveToPosition(pos, Random.Range(APEX_RANGE.x, APEX_RANGE.y), eFairyGuideStateId.IDLE_STATE);

		// Rotate our position index.
        m_CurrentPosIndex = (m_CurrentPosIndex + 1) % m_IdlePositions.Count;
    }

	/// <summary>
	/// Idles the fairy guide at a position in world space.
	/// </summary>
	/// <param name="position">Position.</param>
	/// <param name="force">If set to <c>true</c> the move will happen regardless of the state the fairy guide is in.</param>
	public void IdleAtPosition(Vector3 position, bool force = false)
	{
		m_FairyGuide.IdleAt(position, force);
	}

	/// <summary>
	/// Moves the fairy guide off-screen to its initial position at the top of the screen.
	/// </summary>
	/// <param name="onDone">Callback when the fairy reaches its position.</param>
	public void MoveOffscreen(System.Action onDone = null)
	{
		// Changing state is what halts the idle cycle, because OnIdleTimerDone returns early
		// outside IDLE; the idle timer itself is left running.
		m_State = eState.MOVING_OFFSCREEN;

		m_FairyGuide.FlightSpeed = FAST_FAIRY_GUIDE_SPEED;

		// Ending the ripple hint here stops it for good, since nothing shown here starts it again.
		if (m_TouchRippleTimer.IsStarted)
		{
			m_TouchRippleTimer.Stop();
		}

		// Move the fairy.
		m_FairyGuide.MoveToPosition(m_OffscreenAnchor.position, eFairyGuideStateId.IDLE_STATE, onDone);
    }

	/// <summary>
	/// Moves the fairy to a target position.
	/// </summary>
	public void MoveToPosition(Vector3 position, System.Action onDone = null)
	{
		// Stopping the idle timer keeps OnIdleTimerDone from sending the fairy back to an idle
		// spot while it flies to this target.
		m_IdleTimer.Stop();

        // Walk to the node
        m_FairyGuide.MoveToPosition(position, eFairyGuideStateId.IDLE_STATE, onDone);
    }

	/// <summary>
	/// Moves along a predefined path in UI.
	/// </summary>
	public void MoveAlongPath(BezierPath path, System.Action onDone = null)
	{
		m_FairyGuide.FollowPath(path, eFairyGuideStateId.IDLE_STATE, onDone);
	}

	//==============================================================================================
	// Private Functions
	//==============================================================================================

	/// <summary>
	/// Called when the idle timer is done.
	/// </summary>
	private void OnIdleTimerDone()
	{
		// Once MoveOffscreen has set MOVING_OFFSCREEN nothing shown here sets IDLE again, so from
		// then on the idle cycle stops here for good.
		if (m_State != eState.IDLE)
		{
			return;
		}

		// Start our timer again - in case there's a delay when the fairy guide moves.
		m_IdleTimer.Start(IDLE_TIME);

        // Move to the next position.
        MoveToNextIdle();

        // Observers get this event once per automatic idle move; a direct MoveToNextIdle call does
        // not send it.
        NotifyObservers(VoiceoverEventHandler.BuildParameters(EVENT_FAIRY_GUIDE_CHANGE_IDLE));
    }

	/// <summary>
	/// Called when the ripple timer is done.
	/// </summary>
	private void OnRippleTimerDone()
	{
		// Play the touch kick on the fairy ring.
		FairyGuideTouchHint hint = GetComponentInChildren<FairyGuideTouchHint>();
		if (hint != null)
		{
			hint.PlayTouchRipple();
		}

		// Start the timer again.
		m_TouchRippleTimer.Start();
    }
}
