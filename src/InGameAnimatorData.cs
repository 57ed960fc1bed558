/*
 * Extends the shared animator data with the running-game parameter names, their cached hashes, the
 * trot and gallop speed thresholds, and the jump and lane-change animation lengths. Each hash
 * property calls Animator.StringToHash for its parameter on first read and caches the result in a
 * field that starts at zero, so later reads skip the string hashing. The two duration properties
 * turn frame counts into seconds using the base class frame rate. The tag constants are public for
 * callers comparing against animation state tags. The thresholds and frame counts keep their
 * defaults, because nothing in the class assigns them after construction.
 */
using UnityEngine;

/// <summary>
///  Contains animation constant values
/// </summary>
public class InGameAnimatorData : AnimatorData
{
    // CONSTS ================================================
    
    // animation tag
    public const string JUMP_ANIMATION_TAG = "JUMPING";
    public const string AIRBORN_ANIMATION_TAG = "AIRBORN";
    public const string FLY_ANIMATION_TAG = "FLYING";

	// Animation constance values
	public const float FAILED_RUN_VALUE = 2f;
	/// <summary>
	/// Frame count at the base rate of 30 frames per second; JumpingDuration converts it to 23 /
	/// 30, about 0.767 seconds.
	/// </summary>
	private const int DEFAULT_NB_JUMP_FRAMES = 23;
	/// <summary>
	/// Converted by LaneChangeDuration to 12 / 30 = 0.4 seconds.
	/// </summary>
	private const int DEFAULT_NB_LANE_CHANGE_FRAMES = 12;

	// Animation Parameter keys
    
    // Trigger params
    private const string ANIMATOR_PARAM_JUMP_START = "JumpStart";
    private const string ANIMATOR_PARAM_FALL_START = "FallStart";
    private const string ANIMATOR_PARAM_JUMP_LAND = "JumpLand";

    /// <summary>
    /// Registered on the animator as a bool, unlike the three triggers above it; the comment on
    /// each hash field records that parameter's type.
    /// </summary>
    private const string ANIMATOR_PARAM_HEAVY_LAND = "IsHeavyLand";
    private const string ANIMATOR_PARAM_IS_SLIDING = "IsSliding";
    private const string ANIMATOR_PARAM_CAN_SLIDE_JUMP = "CanSlideJump";
    private const string ANIMATOR_PARAM_COLLISION = "Collision";
    private const string ANIMATOR_PARAM_LANE_CHANGE = "ChangeLanes";
    private const string ANIMATOR_PARAM_DIRECTION = "Direction";
    private const string ANIMATOR_PARAM_IS_FAILED_RUN = "IsFailedRun";
    private const string ANIMATOR_PARAM_FLY_START = "FlyStart";
    private const string ANIMATOR_PARAM_FLY_END = "FlyEnd";
    
    // Values
    private const float DEFAULT_TROTTING_SPEED_THRESHOLD = 4.5f;
	private const float DEFAULT_GALLOPING_SPEED_THRESHOLD = 9f;
	
	// CONFIG KEYS ===========================================
	
	private const string CONFIG_KEY_TROTTING_THRESHOLD = "TrottingThreshold";
	private const string CONFIG_KEY_GALLOPING_THRESHOLD = "GallopingThrehold";
	
	// VARIABLES =============================================

	// Runtime hashes
    private int m_JumpStartHash = 0; // Trigger
    private int m_FallStartHash = 0; // Trigger
    private int m_JumpLandHash = 0; // Trigger
    private int m_JumpHeavyLandHash = 0; // Bool
    private int m_IsSlidingHash = 0; // Bool
    private int m_CanSlideJumpHash = 0; // Bool
    private int m_CollisionHash = 0; // Trigger
    private int m_LaneChangeHash = 0; // Int
    private int m_DirectionHash = 0; // Int
    private int m_IsFailedRunHash = 0; // Bool
    private int m_FlyStartHash = 0; // Trigger
    private int m_FlyEndHash = 0; // Trigger

	// animator data
	private float m_TrottingThreshold = DEFAULT_TROTTING_SPEED_THRESHOLD;
	private float m_GallopingThreshold = DEFAULT_GALLOPING_SPEED_THRESHOLD;

	/// <summary>
	/// These fields are private and have no setter, so JumpingDuration and LaneChangeDuration
	/// always use these default counts.
	/// </summary>
	private int m_JumpingFrames = InGameAnimatorData.DEFAULT_NB_JUMP_FRAMES;
	private int m_LaneChangeFrames = InGameAnimatorData.DEFAULT_NB_LANE_CHANGE_FRAMES;
    
    // PROPERTIES ==================================================
    
	public float TrottingThreshold { get { return m_TrottingThreshold; } }
	public float GallopingThreshold { get { return m_GallopingThreshold; } }

	/// <summary>
	/// The float constant makes this a float division: with the default 23 frames, 23 / 30f returns
	/// about 0.767, where an int divisor would return 0.
	/// </summary>
	public float JumpingDuration { get { return m_JumpingFrames / DEFAULT_ANIM_FRAME_RATE; } }
    /// <summary>
    /// The same conversion for a lane change: 12 frames / 30f gives 0.4 seconds.
    /// </summary>
    public float LaneChangeDuration { get { return  m_LaneChangeFrames / DEFAULT_ANIM_FRAME_RATE; } }
   
    public int JumpStartHash
    {
        get
        {
            // A zero field means the hash has not been requested yet; the same pattern repeats
            // unchanged for every hash property below.
            if (m_JumpStartHash == 0)
            {
                // Animator.StringToHash maps the parameter name to the integer id that the
                // Animator setters accept, avoiding a string lookup on each call.
                m_JumpStartHash = Animator.StringToHash(ANIMATOR_PARAM_JUMP_START);
            }
            return m_JumpStartHash;
        }
    }
    
    public int FallStartHash
    {
        get
        {
            if (m_FallStartHash == 0)
            {
                m_FallStartHash = Animator.StringToHash(ANIMATOR_PARAM_FALL_START);
            }
            return m_FallStartHash;
        }
    }
    
    public int JumpLandHash
    {
        get
        {
            if (m_JumpLandHash == 0)
            {
                m_JumpLandHash = Animator.StringToHash(ANIMATOR_PARAM_JUMP_LAND);
            }
            return m_JumpLandHash;
        }
    }
    
    public int JumpHeavyLandHash
    {
        get
        {
            if (m_JumpHeavyLandHash == 0)
            {
                m_JumpHeavyLandHash = Animator.StringToHash(ANIMATOR_PARAM_HEAVY_LAND);
            }
            return m_JumpHeavyLandHash;
        }
    }
    
    public int IsSlidingHash
    {
        get
        {
            if (m_IsSlidingHash == 0)
            {
                m_IsSlidingHash = Animator.StringToHash(ANIMATOR_PARAM_IS_SLIDING);
            }
            return m_IsSlidingHash;
        }
    }
    
    public int CanSlideJumpHash
    {
        get
        {
            if (m_CanSlideJumpHash == 0)
            {
                m_CanSlideJumpHash = Animator.StringToHash(ANIMATOR_PARAM_CAN_SLIDE_JUMP);
            }
            return m_CanSlideJumpHash;
        }
    }
    
    public int CollisionHash
    {
        get
        {
            if (m_CollisionHash == 0)
            {
                m_CollisionHash = Animator.StringToHash(ANIMATOR_PARAM_COLLISION);
            }
            return m_CollisionHash;
        }
    }

    public int LaneChangeHash
    {
        get
        {
            if (m_LaneChangeHash == 0)
            {
                m_LaneChangeHash = Animator.StringToHash(ANIMATOR_PARAM_LANE_CHANGE);
            }
            return m_LaneChangeHash;
        }
    }

    public int DirectionHash
    {
        get
        {
            if (m_DirectionHash == 0)
            {
                m_DirectionHash = Animator.StringToHash(ANIMATOR_PARAM_DIRECTION);
            }
            return m_DirectionHash;
        }
    }
    
    public int IsFailedRunHash
    {
        get
        {
            if (m_IsFailedRunHash == 0)
            {
                m_IsFailedRunHash = Animator.StringToHash(ANIMATOR_PARAM_IS_FAILED_RUN);
            }
            return m_IsFailedRunHash;
        }
    }
    
    public int FlyStartHash
    {
        get
        {
            if (m_FlyStartHash == 0)
            {
                m_FlyStartHash = Animator.StringToHash(ANIMATOR_PARAM_FLY_START);
            }
            return m_FlyStartHash;
        }
    }
    
    public int FlyEndHash
    {
        get
        {
            if (m_FlyEndHash == 0)
            {
                m_FlyEndHash = Animator.StringToHash(ANIMATOR_PARAM_FLY_END);
            }
            return m_FlyEndHash;
        }
    }
}
