/*
 * Keeps the Animator parameter name for speed with a lazily cached hash, and default gait speeds
 * for walk, trot and gallop exposed through read-only properties. The neutral values start from
 * the constants. Deserialize reads nothing and Serialize writes nothing, so the values change only
 * through the protected fields.
 */
using UnityEngine;
using System.Collections;

/// <summary>
///  Contains animation constant values
/// </summary>
public class AnimatorData
{
	// animation constance values
	protected const float DEFAULT_ANIM_FRAME_RATE = 30f;
	
	// CONSTS ================================================

	// Animation Parameter keys

    // Float params
    protected const string ANIMATOR_PARAM_SPEED = "Speed";
    
    // Values
    public const float DEFAULT_NEUTRAL_WALK = 3f;
	public const float DEFAULT_NEUTRAL_TROT = 6f;
	public const float DEFAULT_NEUTRAL_GALLOP = 12f;
	public const float IDLE_SPEED_THRESHOLD = 0.2f;
    
	// CONFIG KEYS ===========================================
	
	protected const string CONFIG_KEY_NEUTRAL_WALK = "NeutralWalk";
	protected const string CONFIG_KEY_NEUTRAL_TROT = "NeutralTrot";
	protected const string CONFIG_KEY_NEUTRAL_GALLOP = "NeutralGallop";
	
	// VARIABLES =============================================

	// Runtime hashes

    protected int m_SpeedHash = 0; // Float
    
	// animator data
	protected float m_NeutralWalk = DEFAULT_NEUTRAL_WALK;
	protected float m_NeutralTrot = DEFAULT_NEUTRAL_TROT;
	protected float m_NeutralGallop = DEFAULT_NEUTRAL_GALLOP;

    // PROPERTIES ==================================================
    
	public float NeutralWalk { get { return m_NeutralWalk; } }
	public float NeutralTrot { get { return m_NeutralTrot; } }
	public float NeutralGallop { get { return m_NeutralGallop; } }
    
    public int SpeedHash
    {
        get
        {
            // Zero marks the hash as not yet computed, so StringToHash runs on the first read and
            // the cached value is returned afterwards.
            if (m_SpeedHash == 0)
            {
                m_SpeedHash = Animator.StringToHash(ANIMATOR_PARAM_SPEED);
            }
            return m_SpeedHash;
        }
    }
    
    // SERIALIZATION  ================================================

    public void Deserialize(Hashtable hashTable)
    { }

    public Hashtable Serialize()
    {
        // A new empty table is returned on each call; no field of the instance is written into it.
        return new Hashtable();
    }
}
