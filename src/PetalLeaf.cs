using UnityEngine;

/// <summary>
/// Petal leaf.
/// </summary>
public class PetalLeaf : MonoBehaviour
{
    /// <summary>
    /// The rotation speed.
    /// </summary>
    protected const float ROTATION_SPEED = 300.0F;

    /// <summary>
    /// The initial rotation change threshold.
    /// </summary>
    protected const float INITIAL_ROTATION_CHANGE_THRESHOLD = 60.0F;

    /// <summary>
    /// The Move speed of leaf.
    /// </summary>
    private const float MOVE_SPEED = 0.7F;

    /// <summary>
    /// A leaf within 0.05 units of its target, because 0.05 squared is 0.0025, picks a new target.
    /// </summary>
    private const float MIN_SQR_DISTANCE_FOR_RESET = 0.0025F;

    /// <summary>
    /// The move threshold.
    /// </summary>
    private readonly Vector3 MOVE_THRESHOLD = new Vector3(0.5F, 0.5F, 0.0F);

    /// <summary>
    /// The target position.
    /// </summary>
    private Vector3 m_TargetPosition = Vector3.zero;

    /// <summary>
    /// The local position.
    /// </summary>
    private Vector3 m_InitialPosition = Vector3.zero;
    /// <summary>
    /// The local position is captured in Initialize and later used to reset the leaf and centre its
    /// random targets.
    /// </summary>
    public Vector3 InitialPosition{
        get { return m_InitialPosition; }
        set { m_InitialPosition = value; }
    }

    /// <summary>
    /// The additive rotation.
    /// </summary>
    private Vector3 m_AdditiveRotation = Vector3.zero;

    private bool m_IsInitialized = false;

    /// <summary>
    /// Init from Awake().
    /// </summary>
    protected virtual void Awake()
    {
        Initialize();
    }

	/// <summary>
	/// Initialize this instance.
	/// </summary>
    public void Initialize()
    {
        // The guard makes repeat calls, from Awake and from the petal's reuse, no-ops after the
        // first one.
        if (!m_IsInitialized)
        {
            m_IsInitialized = true;

            // Set inital rotation.
            m_AdditiveRotation.y = Random.Range(-INITIAL_ROTATION_CHANGE_THRESHOLD, INITIAL_ROTATION_CHANGE_THRESHOLD);
            transform.eulerAngles += m_AdditiveRotation;

            // Cache local position.
            m_InitialPosition = transform.localPosition;
            SetTargetPosition();
        }
    }

	/// <summary>
	/// Idles the update.
	/// </summary>
    public virtual void IdleUpdate()
    {
        // The y rotation is overwritten with this frame's step, replacing the initial random
        // value; that gives 300 degrees per second.
        m_AdditiveRotation.y = ROTATION_SPEED * Time.deltaTime;
        transform.eulerAngles += m_AdditiveRotation;

        if ((transform.localPosition - m_TargetPosition).sqrMagnitude < MIN_SQR_DISTANCE_FOR_RESET)
        {
            SetTargetPosition();
        }

        // The leaf moves at a constant 0.7 units per second toward the target; the reset threshold
        // above keeps it from jittering around the target.
        transform.localPosition += (m_TargetPosition - transform.localPosition).normalized * MOVE_SPEED * Time.deltaTime;
    }

	/// <summary>
	/// Sets the target position.
	/// </summary>
    public void SetTargetPosition()
    {
        // Targets stay within ±0.5 on x and y around the initial position, and z is unchanged.
        m_TargetPosition = m_InitialPosition;
        m_TargetPosition.x += Random.Range(-MOVE_THRESHOLD.x, MOVE_THRESHOLD.x);
        m_TargetPosition.y += Random.Range(-MOVE_THRESHOLD.y, MOVE_THRESHOLD.y);
    }
}
