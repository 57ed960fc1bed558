/*
 * Drives a lane-based runner character each frame. Swipe notifications become jumps and lane
 * changes. The world position is built from a centered path point, a lateral lane offset and, when
 * airborne, a vertical parabola, while turning and incline ease toward a point sampled ahead on
 * the lane. Initialize must run first: it places the object, spawns the character, loads jump
 * configuration, starts the PlayerContext and registers for game events. UpdateSpeed and
 * UpdatePlayer are the public per-frame entry points and read shared values from
 * FrameUpdateVariables; jump and fall state live in timers where -1 means inactive.
 */
using TelraTia.Extensions;
using DataControllers;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class defines the attributes of a player.
/// It edits the properties that are written in player data.
/// This data is deserialized and modified with properties defined in the game mode.
/// </summary>
public class PlayerController : Observer
{
	[Header( "Input" )]
	[SerializeField]
	private SwipeDetector m_SwipeDetector = null;

	[Space]

	[Header( "Movement Anchors" )]
	[SerializeField]
	private Transform m_MovementAnchor = null;
	[SerializeField]
	private Transform m_InclineAnchor = null;

	[Header( "Specialized Anchor" )]
	[SerializeField]
	private Transform m_SpecializedAnchor = null;
	/// <summary>
	/// Reused buffer for the specialized anchor's local position, rewritten each frame by
	/// UpdateSpecializedAnchor.
	/// </summary>
	private Vector3 m_SpecializedAnchorPosition = Vector3.zero;

	[Header( "CharacterAnchor" )]
	[SerializeField]
	private Transform m_CharacterAnchor = null;
	/// <summary>
	/// Spawned from a Resources prefab in BuildCharacter; UpdatePlayer, Slide, GetPosition and the
	/// lane methods use it directly, so they rely on that build having succeeded.
	/// </summary>
	private InGameCharacterBehaviour m_Behaviour = null;
	/// <summary>
	/// Fetched from the spawned character; UpdatePlayer skips the brush effect while this is null.
	/// </summary>
	private CharacterBrushTrail m_BrushTrail = null;

    /// <summary>
    /// Filled lazily by the Context property, so direct reads of the field can be null before
    /// Context or Initialize has run; IsSliding and IsRespawning check for that.
    /// </summary>
    private PlayerContext m_Context = null;

	// Shadow
	[Header( "Shadow" )]
	[SerializeField]
	private Transform m_ShadowTransform = null;
	[SerializeField]
	[Range( 1, 2 )]
	private float m_HeightOffsetMultiplier = 0;
	[SerializeField]
	private Renderer m_ShadowRenderer = null;
	[SerializeField]
	private MinMaxFloat m_ShadowScale = null;
	[SerializeField]
	private CustomSerializableDictionary.StringMinMaxFloatDictionary m_ShadowAlphaDict = null;
	private MinMaxFloat m_ShadowAlpha = null;
	[SerializeField]
	private float m_HeightToRatioFactor = 0f;


	// Jumping
	private const string CONFIG_KEY_JUMP_UPWARDS_VELOCITY_RANGE = "JumpUpwardsVelocityRange";
	/// <summary>
	/// Starting jump velocity range; LoadJumpConfigValues overwrites its bounds from configuration.
	/// </summary>
	private static readonly MinMaxFloat DEFAULT_UPWARDS_VELOCITY_RANGE = new MinMaxFloat( 8f, 11f );
	private float m_UpwardsVelocity = 11f;
	private MinMaxFloat m_JumpVelocityRange = DEFAULT_UPWARDS_VELOCITY_RANGE;
	/// <summary>
	/// Height at takeoff or at the start of a fall, without the path offset; it is the constant
	/// term of the height curves in GetPosition.
	/// </summary>
	private float m_StartHeight = 0f;
	/// <summary>
	/// Coefficient of t squared in the jump curve, so the real downward acceleration is twice this
	/// value.
	/// </summary>
	private const float DEFAULT_GRAVITY = -15f;

	// Sliding
	private bool m_IsLandingTriggered = false;
	/// <summary>
	/// Set by GetPosition during a jump or fall, including the frame it lands on, and cleared on
	/// the next grounded frame, so UpdatePlayer keeps snapping height and suppressing dust for one
	/// frame after landing.
	/// </summary>
	private bool m_WasJumping = false;
	/// <summary>
	/// Seconds since takeoff; -1 means not jumping, which is what IsJumping tests.
	/// </summary>
	private float m_TotalJumpTime = -1;
	/// <summary>
	/// Positive when the centered world elevation dropped since the previous frame.
	/// </summary>
	private float m_DepthChange = 0f;
	/// <summary>
	/// Largest per-frame elevation drop still treated as a slope, and the vertical movement at
	/// which Fall starts a fall.
	/// </summary>
	private float m_MaxDepthChange = 0f;
	private float m_PreviousWorldDepth = 0f;
	private bool m_IsSliding = false;

	// Falling
	public const float FALLING_GRAVITY = -60f;
	/// <summary>
	/// Weaker coefficient used when a fall starts while flying.
	/// </summary>
	private const float FLYING_GRAVITY = -20f;
	private const int MAX_JUMP_CURVE_HISTORY = 20;
	private List<List<Vector3>> m_JumpCurves = new List<List<Vector3>>();
	/// <summary>
	/// Seconds since the fall began; -1 means not falling.
	/// </summary>
	private float m_TotalFallTime = -1f;
	private float m_FallingGravity = FALLING_GRAVITY;

	// Lane Change
	[Header( "Lane Changing" )]
	[SerializeField]
	private InterpolateValue.EaseType m_LaneEaseType = InterpolateValue.EaseType.QuadOut;
	/// <summary>
	/// Tween of the movement anchor's local x between lane offsets, started by OnLaneChange and
	/// sampled every UpdatePlayer.
	/// </summary>
	private InterpolateValue m_LaneInterpolation = new InterpolateValue();
	[SerializeField]
	private float m_LaneHeightChangeSpeed = 10f;
	/// <summary>
	/// Grows every frame and is reset only when UpdateTargetPosition plays a blocked lane-change
	/// animation.
	/// </summary>
	private float m_TimeBetweenLaneChanges = 0;
	/// <summary>
	/// Minimum seconds between two blocked lane-change animations.
	/// </summary>
	private const float LANE_CHANGE_COOL_DOWN = .4f;

	// Rotation
	[Header( "Rotation Speeds" )]
	[SerializeField]
	private float m_InclineSpeed = 1f;
	/// <summary>
	/// Only y is used: the height offset added to the centered path position, eased toward
	/// m_TargetPosition.y while grounded.
	/// </summary>
	private Vector3 m_CurrentLaneHeightOffset = Vector3.zero;
	private float m_TargetInclineAngle = 0f;
	private Vector3 m_TargetInclineRotation = Vector3.zero;
	[SerializeField]
	private float m_TurningSpeed = 1f;
	private float m_TargetTurningAngle = 0f;
	private Vector3 m_TargetTurningRotation = Vector3.zero;

	// Banking
	[Header( "Flying" )]
	[SerializeField]
	private Vector3 m_FlightBankRotation = Vector3.zero;
	[SerializeField]
	[Range( 0f, 1f )]
	private float m_BankRatioSplit = 0.75f;

	[SerializeField]
	private float m_LookAheadDistance = 1.6f;
    /// <summary>
    /// Largest rise from the current height to the neighbouring lane's height that still lets the
    /// player move into that lane.
    /// </summary>
    private const float MAX_ALLOWABLE_ELEVATION_FOR_LANE_CHANGE = 1.8f;

	// Lane Positions
	private Vector3 m_PreviousPosition = Vector3.zero;
	/// <summary>
	/// x is the target lane offset (-LaneWidth, 0 or +LaneWidth); y is the target height of that
	/// lane.
	/// </summary>
	private Vector3 m_TargetPosition = Vector3.zero;

	// Audio
	[Header( "Audio" )]
	[SerializeField]
	private PlayerSFXController m_PlayerSFXController = null;
	/// <summary>
	/// Set when a jump or ground fall starts so the landing sound plays once per airborne period.
	/// </summary>
	private bool m_CanPlayLandingSFX = false;

	// General
	public static readonly Vector3 OFFSET_FROM_PATH = PathMeshGenerator.DEFAULT_POSITION_OFFSET + new Vector3( 0, 0.02f, 0 );

	// Jump Detection
	[Header( "Jumped Item Detection" )]
	[SerializeField]
	private JumpDetectionCollider m_JumpDetection = null;
	/// <summary>
	/// Reused buffer for the jump detection collider's offset from the centered path.
	/// </summary>
	private Vector3 m_JumpDetectionOffset = Vector3.zero;

	// Landing VFX
	[Header( "VFX" )]
	[SerializeField]
	private List<PlayerRunningVFX> m_DustVFX = new List<PlayerRunningVFX>();

    // Get/Set
    public PlayerContext Context
    {
        get
        {
            if ( m_Context == null )
            {
                // Looked up on the same GameObject once and cached.
                m_Context = GetComponent<PlayerContext>();
            }
            return m_Context;
        }
    }
    public Vector3 MovementAnchorPosition              { get { return m_MovementAnchor.position; } }
	public Transform MovementAnchor                    { get { return m_MovementAnchor; } }
	public SwipeDetector SwipeDetector                 { get { return m_SwipeDetector; } }
	public bool IsJumping                              { get { return ( m_TotalJumpTime >= 0 ); } }
	/// <summary>
	/// Needs slope detection and, when a powerup context exists, its permission to hill slide; a
	/// missing context or powerup context counts as permission.
	/// </summary>
	public bool IsSliding                              { get { return ( m_IsSliding && ( m_Context == null || m_Context.PowerupContext == null || m_Context.PowerupContext.CanHillSlide ) ); } }
	public bool IsFalling                              { get { return ( m_TotalFallTime >= 0 ); } }
	/// <summary>
	/// Delegates to the character, so IsFlying and IsAirborne need BuildCharacter to have produced
	/// m_Behaviour.
	/// </summary>
	public bool IsFlying                               { get { return m_Behaviour.IsFlying; } }
	public bool IsAirborne                             { get { return ( IsJumping || IsFalling || IsFlying ); } }
	private bool m_InputDisabled                       = false;
	public bool InputDisabled                          { get { return m_InputDisabled; } set { m_InputDisabled = value; } }
	/// <summary>
	/// Returns the target lane offset, not the animated anchor x.
	/// </summary>
	public float LanePositionOffset                    { get { return m_TargetPosition.x; } }
	public float StartHeight                           { get { return m_StartHeight; } }
	/// <summary>
	/// Anchor height minus the ground height of the target lane, where the ground is the centered
	/// path y plus that lane's entry in CenteredPositionLaneHeights.
	/// </summary>
	public float CurrentHeightAboveGround              { get { return MovementAnchorPosition.y - ( FrameUpdateVariables.CenteredPosition.y + FrameUpdateVariables.CenteredPositionLaneHeights[TargetLaneIndex] ); } }
	public List<PlayerRunningVFX> RunningVFX           { get { return m_DustVFX; } }

	private bool m_IsSideMode = false;
	public bool IsSideMode
	{
		get { return m_IsSideMode; }
		set
		{
			// Acts only on a change, and moves the player only when entering side mode.
			if( m_IsSideMode != value )
			{
				m_IsSideMode = value;	// no need to set it to false, because when player swipes left or right, the swipe will only allow looping through LEFT, RIGHT, UP, and NONE

				// go direction that player is already in, only one lane away from middle
				// only when just switching into sideMode
				if (m_IsSideMode)
				{
					// From the left lane GoRight steps toward the middle and from the right lane
					// GoLeft does; in the middle lane (x exactly 0) nothing moves.
					if (m_TargetPosition.x < 0)	// Left lane
					{
						GoRight();
					}
					else if (m_TargetPosition.x > 0)	// Right lane
					{
						GoLeft();
					}
				}
			}
		}
	}

	/// <summary>
	/// Maps an x offset to a lane index by dividing by LaneWidth, rounding and adding 1: -LaneWidth
	/// gives 0, 0 gives 1 and +LaneWidth gives 2; during a tween the tween's target is used.
	/// </summary>
	protected int TargetLaneIndex                      { get { return ( m_LaneInterpolation.IsInterpolating ? Mathf.RoundToInt( m_LaneInterpolation.TargetValue / FrameUpdateVariables.LaneWidth ) + 1 : Mathf.RoundToInt( m_TargetPosition.x / FrameUpdateVariables.LaneWidth ) + 1 ); } }
	/// <summary>
	/// Read from the tween's start value, so it only has meaning once a tween has started.
	/// </summary>
	protected int StartingLaneIndex                    { get { return Mathf.RoundToInt( m_LaneInterpolation.StartValue / FrameUpdateVariables.LaneWidth ) + 1; } }
	protected float CurrentLaneIndex
	{
		get
		{
			if( m_LaneInterpolation.IsInterpolating )
			{
				// During a tween the index is fractional: the start index plus or minus an eased
				// ratio, so an eased value of 0.5 going from lane 1 to lane 2 gives 1.5.
				float diff = StartingLaneIndex < TargetLaneIndex ? 1 : -1;
				// Uses CircOut when the target height is not below the current height offset and
				// CircIn otherwise, the same choice SetTargetVerticalPosition makes for height.
				bool isMovingUpwards = m_TargetPosition.y >= m_CurrentLaneHeightOffset.y;
				if( isMovingUpwards )
				{
					return StartingLaneIndex + diff * InterpolateValue.CircOut( m_LaneInterpolation.CurrentRatio, 1, 0 );
				}
				else
				{
					return StartingLaneIndex + diff * InterpolateValue.CircIn( m_LaneInterpolation.CurrentRatio, 1, 0 );
				}
			}
			else
			{
				return TargetLaneIndex;
			}
		}
	}

	protected bool IsRespawning
	{
		// Without a context this reads false and writes are dropped.
		get { return ( m_Context == null ? false : m_Context.IsRespawning ); }
		set
		{
			if( m_Context != null )
			{
				m_Context.IsRespawning = value;
			}
		}
	}

	protected void LateUpdate()
	{
		if( m_Behaviour != null )
		{
			// Advances the character after all Update work of the frame.
			m_Behaviour.LateUpdateBehaviour();
		}

		if( m_WasJumping )
		{
			// Runs while a jump or fall is active and on its landing frame.
			UpdateCurrentJumpCurve();
		}
	}
    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Pairs with the three registrations in Initialize.
        GameEvents.Unregister( GameEvent.OnObstacleHit, this );
        GameEvents.Unregister( GameEvent.OnRespawned, this );
        GameEvents.Unregister( GameEvent.OnBreakAwayInitiated, this );

        if ( m_Context != null )
        {
            m_Context.UnregisterObserver( this );
        }
        
        if ( m_Behaviour != null && Context != null )
        {
            // Uses the Context property, which can fetch the component; this removes the handler
            // added in StartContext.
            m_Behaviour.OnCollisionEnterCallback -= Context.OnPathItemCollision;
        }
    }
    public override string ToString()
    {
        string text = "Max Speed: " + (int)Context.MaxSpeed + " m/s";
        text += "\nCurrent Speed: " + FrameUpdateVariables.Speed.ToString( "F1" ) + " m/s";
        text += "\nSpeed Ratio: " + Context.CurrentSpeedRatio.ToString( "F2" );
        // Measured speed is this frame's displacement divided by deltaTime, e.g. 0.5 over 0.02 s
        // gives 25.0 m/s.
        text += "\n\nCurrent Movt: " + ( FrameUpdateVariables.DeltaMovement.magnitude / Time.deltaTime ).ToString( "F1" ) + " m/s";
        return string.Format( "Player Values\n\nSPEED\n{0}", text );
    }

    public void Initialize( RideDefinition rideDefinition, Vector3 initialPosition )
	{
		transform.position = ( initialPosition + OFFSET_FROM_PATH );
		m_SwipeDetector.Initialize();
		
		m_JumpCurves.Clear();
		// Jump and fall timers are not reset here, so a jump or fall still active from before
		// keeps going.
		if( IsJumping || IsFalling )
		{
			AddJumpCurve();
		}

		// Must precede StartContext, which fully initializes the context only when m_Behaviour
		// exists.
		BuildCharacter( rideDefinition.CharacterId, rideDefinition.CharacterData );
		StartContext( rideDefinition );

		if( m_JumpDetection != null )
		{
			m_JumpDetection.Initialize( rideDefinition.CharacterId );
		}

		GameEvents.Register( GameEvent.OnObstacleHit, this );
		GameEvents.Register( GameEvent.OnRespawned, this );
		GameEvents.Register( GameEvent.OnBreakAwayInitiated, this );

		if( m_ShadowAlphaDict.ContainsKey( FrameUpdateVariables.CurrentBiomeId ) )
		{
			m_ShadowAlpha = m_ShadowAlphaDict[FrameUpdateVariables.CurrentBiomeId];
		}
	}

	public void UpdateSpeed()
	{
		// Flags the shared frame state while the vertical position comes from the jump or fall
		// curve.
		FrameUpdateVariables.IgnoreHeightOnDisplacement = IsJumping || IsFalling;

		// Jump/falling update speed
        bool ignoreMinSpeed = !IsFalling && !IsJumping;
        this.Context.UpdateContext( ignoreMinSpeed, IsSliding );
	}

	public void UpdatePlayer()
	{
		// Slope thresholds are computed first so Slide and Fall see this frame's values; with a
		// tangent of 0.5 and forward movement of 0.4, a drop of up to 0.2 counts as a slope.
		m_MaxDepthChange = WorldElevationCache.MAX_TAN_INCLINE * FrameUpdateVariables.DeltaMovement.z;
		m_DepthChange = m_PreviousWorldDepth - FrameUpdateVariables.CenteredWorldElevation;
		m_PreviousWorldDepth = FrameUpdateVariables.CenteredWorldElevation;

		Slide();
		Fall();

		m_TimeBetweenLaneChanges += Time.deltaTime;  // keeps track of time, both on and off ground

		Vector3 movementAnchorPosition = m_MovementAnchor.localPosition;
		// Lateral position comes from the lane tween and the anchor's local height from the flight
		// offset.
		movementAnchorPosition.x = m_LaneInterpolation.GetValue();
		movementAnchorPosition.y = m_Behaviour.FlightOffset;
		m_MovementAnchor.localPosition = movementAnchorPosition;

		// Must run before the height easing below, which reads the m_TargetPosition.y it sets.
		SetTargetVerticalPosition();

		// Airborne, just landed or respawning snaps the height offset; on the ground it moves
		// toward the lane height at m_LaneHeightChangeSpeed scaled by MaxSpeedScale per second.
		if( IsAirborne || m_WasJumping || IsRespawning )
		{
			m_CurrentLaneHeightOffset.y = m_TargetPosition.y;
		}
		else
		{
			m_CurrentLaneHeightOffset.y = Mathf.MoveTowards( m_CurrentLaneHeightOffset.y, m_TargetPosition.y, Time.deltaTime * m_LaneHeightChangeSpeed * m_Context.MaxSpeedScale );
		}

		// Kept for the dust burst distance further down.
		m_PreviousPosition = transform.position;
		transform.position = GetPosition( FrameUpdateVariables.CenteredPosition + m_CurrentLaneHeightOffset );

		OnLaneChange();
		// Gallop sound needs at least neutral gallop speed, no jump, no lane tween and no slide.
		if( FrameUpdateVariables.Speed >= m_Behaviour.AnimatorData.NeutralGallop && !IsJumping && !m_LaneInterpolation.IsInterpolating && !IsSliding )
		{
			m_PlayerSFXController.PlayGallopSFX();
		}
		else
		{
			m_PlayerSFXController.StopGallopSFX( false );
		}

		// rotation

		Vector3 aheadPosition = FrameUpdateVariables.GetPointOnLaneAheadOfCenter( m_LookAheadDistance, TargetLaneIndex );
		// While respawning the aim starts from the centered path point instead of the current
		// position.
		Vector3 direction = ( aheadPosition + OFFSET_FROM_PATH ) - ( IsRespawning ? FrameUpdateVariables.CenteredPosition : transform.position );

		// Turning
		if( direction.x == 0 )
		{
			m_TargetTurningAngle = 0;
		}
		else if( direction.z > 0 )
		{
			m_TargetTurningAngle = Mathf.Atan2( direction.x, direction.z ) * Mathf.Rad2Deg;
		}

		// Inclining
		if( direction.y == 0 )
		{
			m_TargetInclineAngle = 0;
		}
		else
		{
			// Uphill gives a negative x rotation: a rise of 1.6 over the default look-ahead of 1.6
			// gives -45 degrees.
			m_TargetInclineAngle = -Mathf.Atan2( direction.y, m_LookAheadDistance ) * Mathf.Rad2Deg;
		}

		// Respawning snaps the heading; otherwise it turns at m_TurningSpeed times MaxSpeedScale
		// degrees per second.
		if( IsRespawning )
		{
			m_TargetTurningRotation.y = m_TargetTurningAngle;
		}
		else
		{
			m_TargetTurningRotation.y = Mathf.MoveTowardsAngle( m_TargetTurningRotation.y, m_TargetTurningAngle, Time.deltaTime * m_TurningSpeed * m_Context.MaxSpeedScale );
		}
		transform.localEulerAngles = m_TargetTurningRotation;

		if( IsAirborne )
		{
			// In the air the incline levels out toward zero instead of following the ground.
			m_TargetInclineRotation.x = Mathf.MoveTowardsAngle( m_TargetInclineRotation.x, 0, Time.deltaTime * m_InclineSpeed * m_Context.MaxSpeedScale );
		}
		else if( IsRespawning )
		{
			m_TargetInclineRotation.x = m_TargetInclineAngle;
		}
		else
		{
			m_TargetInclineRotation.x = Mathf.MoveTowardsAngle( m_TargetInclineRotation.x, m_TargetInclineAngle, Time.deltaTime * m_InclineSpeed * m_Context.MaxSpeedScale );
		}
		m_InclineAnchor.localEulerAngles = m_TargetInclineRotation;

		UpdateLaneChangeBanking();

		// Picks the outer lane the anchor has passed halfway into: with a lane width of 2, x = 1.2
		// is beyond 1 and gives +2.
		float laneOffset = 0;
		if( m_MovementAnchor.localPosition.x > FrameUpdateVariables.LaneWidth * 0.5f )
		{
			laneOffset = FrameUpdateVariables.LaneWidth;
		}
		else if( m_MovementAnchor.localPosition.x < -FrameUpdateVariables.LaneWidth * 0.5f )
		{
			laneOffset = -FrameUpdateVariables.LaneWidth;
		}

		if( m_Behaviour != null )
		{
			m_Behaviour.UpdateBehaviour( laneOffset, IsSliding, IsJumping || IsFalling );
		}

		// brush trail based on speed
		if( m_BrushTrail != null )
		{
			m_BrushTrail.UpdateBrushEffect( Context.CurrentSpeedRatio, Context.IsInTopSpeedState );
		}

		if( m_JumpDetection != null )
		{
			// The detector follows the animated x but uses the target lane's ground height.
			m_JumpDetectionOffset.x = m_MovementAnchor.localPosition.x;
			m_JumpDetectionOffset.y = FrameUpdateVariables.CenteredPositionLaneHeights[TargetLaneIndex];
			m_JumpDetection.UpdatePosition( FrameUpdateVariables.CenteredPosition + m_JumpDetectionOffset );
		}

		// Dust vfx
		if( !IsAirborne && !m_WasJumping && !IsSliding )
		{
			// Squared distance moved this frame is what each dust effect bursts from.
			float distanceSqr = ( transform.position - m_PreviousPosition ).sqrMagnitude;
			for( int i = 0; i < m_DustVFX.Count; ++i )
			{
				m_DustVFX[i].Burst( distanceSqr );
			}
		}

		UpdateSpecializedAnchor();
		UpdateShadow();
	
		// Clear swipe
		if( !m_SwipeDetector.ShouldHandleSwipe && !IsJumping && !m_LaneInterpolation.IsInterpolating )
		{
			m_SwipeDetector.Reset();
		}

		// Cleared at the end so respawn snapping applies to one UpdatePlayer pass.
		IsRespawning = false;
	}

	// END VIRTUAL FUNCTIONS
	//-----------------------------------------------------------------

	// Update FUNCTIONS CALLED BY COMPONENTS
	//-----------------------------------------------------------------
	
	private void BuildCharacter( eCharacterId characterId, CharacterData characterData )
	{
		// The character is built once; later Initialize calls reuse it and skip the config load.
		if( m_Behaviour == null )
		{
			string name = characterId.ToString().EnumToAssetName();
			// Loads "Prefabs/Characters/InGame/" followed by the asset name and "InGame".
			m_Behaviour = Instantiate( Resources.Load<InGameCharacterBehaviour>( string.Format("Prefabs/Characters/{0}/{1}{0}", "InGame", name) ) );

			if( m_Behaviour != null )
			{
				m_Behaviour.gameObject.name = name + "InGame";

				m_Behaviour.transform.parent = m_CharacterAnchor;
				m_Behaviour.transform.localPosition = Vector3.zero;

				m_Behaviour.Initialize( characterId, characterData );

				m_BrushTrail = m_Behaviour.GetCharacterComponent<CharacterBrushTrail>();
			}

			LoadJumpConfigValues();
		}
	}

	private void LoadJumpConfigValues()
	{
		// Reads the first two configuration entries as min and max; float.TryParse writes 0 for an
		// entry that fails to parse, and missing entries leave that bound as it was.
		object rawValues = GenericFunctions.GetConfigurationArrayList( CONFIG_KEY_JUMP_UPWARDS_VELOCITY_RANGE );
		if( rawValues != null && rawValues is System.Collections.ArrayList )
		{
			System.Collections.ArrayList values = rawValues as System.Collections.ArrayList;
			if( values.Count > 0 )
			{
				float.TryParse( values[0].ToString(), out m_JumpVelocityRange.Min );
			}

			if( values.Count > 1 )
			{
				float.TryParse( values[1].ToString(), out m_JumpVelocityRange.Max );
			}
		}
	}

	private void StartContext( RideDefinition rideDefinition )
	{
		// The first call with no current state initializes and subscribes; any later call only
		// reinitializes scene-specific properties.
		if( m_Behaviour != null && this.Context.CurrentState == null )
		{
			this.Context.Initialize( rideDefinition, m_Behaviour );
			this.Context.RegisterObserver( this );

			m_Behaviour.OnCollisionEnterCallback += this.Context.OnPathItemCollision;
		}
		else
		{
			// This is called everytime the scene changes, reinitialize the scene specific properties.
			this.Context.OnTransitionInitialize();
		}
	}

	//-----------------------------------------------------------------

	private void Slide()
	{
		bool wasSliding = m_IsSliding;
		// Sliding means the ground dropped this frame by a positive amount below the slope
		// threshold while grounded; larger drops are left to Fall.
		if( m_DepthChange > 0 && m_DepthChange < m_MaxDepthChange && !IsAirborne )
		{
			m_IsSliding = true;
		}
		else
		{
			m_IsSliding = false;
		}

		// Only a change of state clears the jump trigger and swaps the slide sound.
		if( wasSliding != m_IsSliding )
		{
			m_Behaviour.ClearJumpTrigger();

			if( m_IsSliding )
			{
				m_PlayerSFXController.PlayButtSlideSFX();
			}
			else
			{
				m_PlayerSFXController.StopButtSlideSFX();
			}
		}
	}
    
	private void Jump()
	{
		// While sliding with slide jumps disabled, only the jump animation trigger fires, and not
		// during a lane tween.
		if( IsSliding && InGameCharacterBehaviour.CAN_SLIDE_JUMP == false )
		{
			if( !m_LaneInterpolation.IsInterpolating )
			{
				m_Behaviour.TriggerJumpStart();
			}
		}
		else if( !IsAirborne )
		{
			// Start Jump
			m_UpwardsVelocity = m_JumpVelocityRange.Lerp( FrameUpdateVariables.Speed / FrameUpdateVariables.MaxSpeed );
			// On a slope the velocity gains or loses speed times the sine of the incline; at speed
			// 20 on a 10 degree uphill (negative angle) about 3.47 is added.
			if( m_TargetInclineAngle < 0 )
			{
				m_UpwardsVelocity += FrameUpdateVariables.Speed * Mathf.Sin( -m_TargetInclineAngle * Mathf.Deg2Rad );
			}
			else if( m_TargetInclineAngle > 0 )
			{
				m_UpwardsVelocity -= FrameUpdateVariables.Speed * Mathf.Sin( m_TargetInclineAngle * Mathf.Deg2Rad );
			}
			
			m_CanPlayLandingSFX = true;
			m_PlayerSFXController.PlayJumpSFX();

			m_IsLandingTriggered = false;
			m_TotalJumpTime = 0;
			// Stored without the path offset because GetPosition adds OFFSET_FROM_PATH back.
			m_StartHeight = transform.position.y - OFFSET_FROM_PATH.y;
			m_Behaviour.TriggerJumpStart();

			AddJumpCurve();

			if( m_JumpDetection != null )
			{
				m_JumpDetection.SetEnabled( true );
			}
		}
        else
        {
            // A jump swipe while airborne is discarded.
            m_SwipeDetector.Reset();
        }
	}

    private void Fall()
    {
        bool falling = false;

        float yVelocity = Mathf.Abs( FrameUpdateVariables.DeltaMovement.y );
        // A fall starts when this frame's vertical movement reaches the slope threshold.
        if ( yVelocity > 0 && yVelocity >= m_MaxDepthChange )
        {
            falling = true;
        }

        // Falling for jump
        if ( !IsFalling && falling )
        {
            // A fall from the ground uses the strong gravity and arms the landing sound; a fall
            // while flying uses the weaker gravity, skips the landing animation and leaves the
            // sound flag alone.
            if ( !IsAirborne )
            {
                m_CanPlayLandingSFX = true;

                m_IsLandingTriggered = false;
                m_TotalFallTime = 0;
                m_FallingGravity = FALLING_GRAVITY;
                m_StartHeight = transform.position.y - OFFSET_FROM_PATH.y;
                m_Behaviour.TriggerFallStart();

                AddJumpCurve();
            }
            else if ( IsFlying )
            {
                m_IsLandingTriggered = true;
                m_TotalFallTime = 0;
                m_FallingGravity = FLYING_GRAVITY;
                m_StartHeight = transform.position.y - OFFSET_FROM_PATH.y;

                AddJumpCurve();
            }
        }
    }

    private void AddJumpCurve()
    {
    }

    private void UpdateCurrentJumpCurve()
    {
    }

    private Vector3 GetPosition( Vector3 position )
    {
		// The landing floor is the higher of the requested height and the lane point one frame of
		// travel ahead.
		float distanceTraveled = FrameUpdateVariables.Speed * Time.deltaTime;
		Vector3 pointOnNewWalkway = FrameUpdateVariables.GetPointOnLaneAheadOfCenter( distanceTraveled, CurrentLaneIndex );
		float currentMinHeight = Mathf.Max( position.y, pointOnNewWalkway.y );

        if ( IsJumping )
        {
			m_TotalJumpTime += Time.deltaTime;

			// Height is -15t² + vt + h0; with v = 11 and h0 = 0 the peak is near t = 0.37 at about
			// 2.02, and t = 0.5 gives 1.75.
			float yPosition = DEFAULT_GRAVITY * m_TotalJumpTime * m_TotalJumpTime + m_UpwardsVelocity * m_TotalJumpTime + m_StartHeight;

			float nextTime = m_TotalJumpTime + Time.deltaTime;
			float nextHeight = DEFAULT_GRAVITY * nextTime * nextTime + m_UpwardsVelocity * nextTime + m_StartHeight;
			// Landing is decided one frame ahead: once the next frame's height would be at or
			// below the floor, the jump ends now.
			if( nextHeight <= currentMinHeight || IsRespawning )
			{
				if( IsRespawning )
				{
					// A respawn drops straight onto the requested path height.
					yPosition = position.y;
				}
				m_TotalJumpTime = -1;
				if( !m_IsLandingTriggered )
				{
					m_Behaviour.TriggerJumpLand();
					m_IsLandingTriggered = true;
				}

				if( m_CanPlayLandingSFX )
				{
					m_CanPlayLandingSFX = false;
					m_PlayerSFXController.PlayLandingSFX();
				}

				if( m_JumpDetection != null )
				{
					m_JumpDetection.SetEnabled( false );
				}
			}

			position.y = yPosition;
            // Stays true on the landing frame even though the timer was reset to -1.
            m_WasJumping = true;
        }
        else if ( IsFalling )
        {
			m_TotalFallTime += Time.deltaTime;

			// Height is gFall·t² + h0; with the ground gravity of -60 the player has dropped 3.75
			// after 0.25 s.
			float yPosition = m_FallingGravity * m_TotalFallTime * m_TotalFallTime + m_StartHeight;

			float nextTime = m_TotalFallTime + Time.deltaTime;
			float nextHeight = m_FallingGravity * nextTime * nextTime + m_StartHeight;
			if( nextHeight <= currentMinHeight || IsRespawning )
			{
				if( IsRespawning )
				{
					yPosition = position.y;
				}
				m_TotalFallTime = -1;
				if( !m_IsLandingTriggered )
				{
					m_Behaviour.TriggerJumpLand();
					m_IsLandingTriggered = true;
				}

				if( m_CanPlayLandingSFX )
				{
					m_CanPlayLandingSFX = false;
					m_PlayerSFXController.PlayLandingSFX();
				}
			}

			position.y = yPosition;
            m_WasJumping = true;
        }
        else
        {
            m_WasJumping = false;
        }

        // The path offset is added only here, matching how m_StartHeight is stored.
        return position + OFFSET_FROM_PATH;
    }

	// BEGIN SPECIALIZED ANCHOR FUNCTIONS
	//-----------------------------------------------------------------

	// For attaching things on the player facing a certain direction (inside top container)
	private void UpdateSpecializedAnchor()
	{
		if( m_SpecializedAnchor != null )
		{
			m_SpecializedAnchorPosition = m_SpecializedAnchor.localPosition;
			// Puts the anchor on the lane surface at its own forward distance, relative to its
			// parent's world height.
			m_SpecializedAnchorPosition.y = FrameUpdateVariables.GetPointOnLaneAheadOfCenter( m_SpecializedAnchor.localPosition.z, CurrentLaneIndex ).y - m_SpecializedAnchor.parent.position.y;

			if( !m_IsSliding )
			{
				// Without a slide, the anchor never goes below its parent.
				m_SpecializedAnchorPosition.y = Mathf.Max( 0, m_SpecializedAnchorPosition.y );
			}

			m_SpecializedAnchor.localPosition = m_SpecializedAnchorPosition;
		}
	}

	//-----------------------------------------------------------------
	// END SPECIALIZED ANCHOR FUNCTIONS

	// BEGIN SHADOW FUNCTIONS
	//-----------------------------------------------------------------

	private void UpdateShadow()
	{
		if( m_ShadowTransform != null && m_ShadowRenderer != null )
		{
			Vector3 position = m_ShadowTransform.position;
			position.x = m_InclineAnchor.transform.position.x;
			// The shadow stays on the eased ground height under the incline anchor, lifted by the
			// scaled path offset.
			position.y = (m_CurrentLaneHeightOffset.y + FrameUpdateVariables.CenteredPosition.y) + (m_HeightOffsetMultiplier * OFFSET_FROM_PATH.y);
			position.z = m_InclineAnchor.transform.position.z;
			m_ShadowTransform.position = position;

			Color shadowColor = m_ShadowRenderer.material.color;
			shadowColor.a = Mathf.Lerp( m_ShadowAlpha.Min, m_ShadowAlpha.Max, CurrentHeightAboveGround / m_HeightToRatioFactor );
			m_ShadowRenderer.material.color = shadowColor;

			m_ShadowTransform.localScale = Vector3.Lerp( m_ShadowScale.Min * Vector3.one, m_ShadowScale.Max * Vector3.one, CurrentHeightAboveGround / m_HeightToRatioFactor );
		}
	}

	//-----------------------------------------------------------------
	// END SHADOW FUNCTIONS

	// BEGIN INPUT FUNCTIONS
	//-----------------------------------------------------------------

	private void GoLeft()
    {     
		// Moves only if the target stays at or right of -LaneWidth, so from the left lane the
		// swipe is reset; OnLaneChange runs either way.
		if( m_TargetPosition.x - FrameUpdateVariables.LaneWidth >= -FrameUpdateVariables.LaneWidth )
        {
			UpdateTargetPosition( -FrameUpdateVariables.LaneWidth );
        }
        else
        {
            m_SwipeDetector.Reset();
        }

		OnLaneChange();
    }

    private void GoRight()
    {        
		// Mirror of GoLeft: the target may not pass +LaneWidth.
		if( m_TargetPosition.x + FrameUpdateVariables.LaneWidth <= FrameUpdateVariables.LaneWidth )
        {
			UpdateTargetPosition( FrameUpdateVariables.LaneWidth );
        }
        else
        {
            m_SwipeDetector.Reset();
        }

		OnLaneChange();
	}

	private void SetTargetVerticalPosition()
	{
		float[] heights = FrameUpdateVariables.CenteredPositionLaneHeights;
		int laneIndex = TargetLaneIndex;
		// Only an index beyond the array is guarded; when it fails the previous target height
		// stays.
		if( laneIndex < heights.Length )
		{
			if( m_LaneInterpolation.IsInterpolating )
			{
				int startingIndex = StartingLaneIndex;
				if( startingIndex < heights.Length )
				{
					if( heights[laneIndex] >= heights[startingIndex] )
					{
						m_TargetPosition.y = Mathf.Lerp( heights[startingIndex], heights[laneIndex], InterpolateValue.CircOut( m_LaneInterpolation.CurrentRatio, 1, 0 ) );
					}
					else
					{
						m_TargetPosition.y = Mathf.Lerp( heights[startingIndex], heights[laneIndex], InterpolateValue.CircIn( m_LaneInterpolation.CurrentRatio, 1, 0 ) );
					}
				}
			}
			else
			{
				m_TargetPosition.y = heights[laneIndex];
			}
		}

		// While flying the target height is lowered by the flight offset and not allowed below
		// zero.
		if( IsFlying )
		{
			m_TargetPosition.y = Mathf.Max( 0, m_TargetPosition.y - m_Behaviour.FlightOffset );
		}
	}

	private void UpdateLaneChangeBanking()
	{
		// Banking applies only while flying during a lane tween; otherwise the anchor rotation is
		// zeroed.
		if( !m_LaneInterpolation.IsInterpolating || !IsFlying )
		{
			m_MovementAnchor.localEulerAngles = Vector3.zero;
			return;
		}

		Vector3 first = Vector3.zero;
		Vector3 second = Vector3.zero;

		second = m_FlightBankRotation;
		// The bank direction flips when the target lies to the left.
		if( m_LaneInterpolation.TargetValue < m_MovementAnchor.transform.position.x )
		{
			second = -second;
		}

		float t = m_LaneInterpolation.CurrentRatio;
		if( t > m_BankRatioSplit )
		{
			first = second;
			second = Vector3.zero;
		}

		// With a split of 0.75, t = 0.3 gives 0.4 of the way into the bank and t = 0.9 gives 0.6
		// of the way back to zero.
		float ratio = t < m_BankRatioSplit ? ( t / m_BankRatioSplit ) : ( t - m_BankRatioSplit ) / ( 1 - m_BankRatioSplit );
		m_MovementAnchor.localEulerAngles = Vector3.Lerp( first, second, ratio );
	}

	private void UpdateTargetPosition( float offset )
	{
		// Current height relative to the centered path is compared with the next lane's height,
		// which counts as 0 when its index is beyond the array.
		float yPosition = transform.position.y - FrameUpdateVariables.CenteredPosition.y;
		float[] heights = FrameUpdateVariables.CenteredPositionLaneHeights;
		int nextIndex = Mathf.RoundToInt( ( m_TargetPosition.x + offset ) / FrameUpdateVariables.LaneWidth ) + 1;
		float nextYPosition = 0;
		if( nextIndex < heights.Length )
		{
			nextYPosition = heights[nextIndex];
		}

		// If next position has a smaller/equal height or is in the range, switch lanes over time.
		if( nextYPosition <= yPosition || Mathf.Abs(nextYPosition - yPosition) <= MAX_ALLOWABLE_ELEVATION_FOR_LANE_CHANGE )
		{
			m_TargetPosition.x += offset;
		}
		else if( m_TimeBetweenLaneChanges > LANE_CHANGE_COOL_DOWN )
		{
			m_TimeBetweenLaneChanges = 0;
			m_Behaviour.TriggerLaneChange( offset );
		}
	}

	private void OnLaneChange()
	{
		// A new tween starts only when none is running, the player is not falling and the anchor
		// is not already at the target; its duration comes from the character.
		if( !m_LaneInterpolation.IsInterpolating && !IsFalling )
		{
			if( m_TargetPosition.x != m_MovementAnchor.localPosition.x )
			{
				m_LaneInterpolation.StartDurationInterpolation( m_MovementAnchor.localPosition.x, m_TargetPosition.x, m_Behaviour.LaneChangeTime, m_LaneEaseType );
				
				// don't animate when flying - only bank
				if (!IsFlying)
				{
					m_Behaviour.TriggerLaneChange( m_TargetPosition.x - m_MovementAnchor.localPosition.x );
					m_PlayerSFXController.PlayLaneChangeSFX();
				}
			}
		}

		// Mirrors the tween state to the character every call.
		m_Behaviour.IsChangingLanes = m_LaneInterpolation.IsInterpolating;
	}

	private void HandleInput( SwipeDetector.eSwipeDirection direction )
	{
		switch( direction )
		{
			case SwipeDetector.eSwipeDirection.UP:		Jump(); break;
			// In side mode left and right swipes do nothing and do not reset the detector.
			case SwipeDetector.eSwipeDirection.LEFT:	if( !m_IsSideMode ) { GoLeft(); } break;
			case SwipeDetector.eSwipeDirection.RIGHT:	if( !m_IsSideMode ) { GoRight(); } break;
			default: m_SwipeDetector.Reset(); break;
		}
	}
    
	public override void OnNotify( ISubject subject, object args ) 
	{
		base.OnNotify( subject, args );

		// Notifications from the wait-for-input state pass even when input is disabled or
		// respawning.
		bool isInputBlocked = m_InputDisabled || IsRespawning;
		if( ( subject is SwipeDetector && !isInputBlocked ) || subject is SegmentFTUXWaitForInputState )
		{
			if( args is SwipeDetector.eSwipeDirection )
			{
				HandleInput( (SwipeDetector.eSwipeDirection)args );
			}
		}
	}

	//-----------------------------------------------------------------
	// END INPUT FUNCTIONS

	// BEGIN GAME EVENTS
	//-----------------------------------------------------------------
	
	private void OnObstacleHit( object sender, params object[] args )
	{
		if( m_Behaviour != null )
		{
			// While the flying animation plays, a hit only blinks the character.
			if( !m_Behaviour.IsFlyingAnimPlaying )
			{
				m_Behaviour.TriggerCollision();
			}
			else
			{
				m_Behaviour.StartBlink();
			}
		}
	}

	private void OnRespawned( object sender, params object[] args )
	{
		if (m_LaneInterpolation.IsInterpolating)
		{
            // A lane change cut short by a respawn settles on whichever lane the tween was closer
            // to.
            if( m_LaneInterpolation.CurrentRatio > 0.5f )
            {
                m_TargetPosition.x = m_LaneInterpolation.TargetValue;
            }
            else
            {
                m_TargetPosition.x = m_LaneInterpolation.StartValue;
            }
			m_LaneInterpolation.StopInterpolation();
		}

		if( m_Behaviour != null )
		{
			m_Behaviour.StartBlink();
		}
	}

	private void OnBreakAwayInitiated( object sender, params object[] args )
	{
		// Stops the gallop sound and keeps it from starting again.
		m_PlayerSFXController.StopGallopSFX( false );
		m_PlayerSFXController.ShouldGallop = false;
	}

	//-----------------------------------------------------------------
	// END GAME EVENTS
}
