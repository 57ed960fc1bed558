using System;
using UnityEngine;

/// <summary>
/// Pace of a companion rider: hidden; catching up from behind faster than the player; running
/// beside the player; and taking off ahead, after which it is hidden again.
/// </summary>
public class ExtraGuardianContext : MonoBehaviour
{
    [Header("Catch Up")]
    [Tooltip("Distance the player covers while a companion closes the gap it starts with.")]
    [SerializeField] private float m_CatchUpDistance = 24f;

    [Header("Matching")]
    [Tooltip("Extra speed per unit of distance to the player, to stay level with the player.")]
    [SerializeField] private float m_MatchingCorrection = 2f;

    [Header("Take Off")]
    [SerializeField] private float m_TakeOffSpeedMultiplier = 2f;
    [SerializeField] private float m_TakeOffDuration = 2f;

    private string m_StateId = eExtraGuardianStateId.HIDDEN_STATE;
    private float m_Speed;
    private float m_CatchUpSpeedMultiplier;
    private float m_TakeOffTime;
    private Action m_OnHide;

    /// <summary>
    /// Speed along the lane, world units per second.
    /// </summary>
    public float Speed
    {
        get { return m_Speed; }
    }

    public bool IsInMatchingState
    {
        get { return m_StateId == (string)eExtraGuardianStateId.MATCHING_STATE; }
    }

    public void Initialize(Action onHide)
    {
        m_OnHide = onHide;
        m_StateId = eExtraGuardianStateId.HIDDEN_STATE;
        m_Speed = 0f;
    }

    public void SetCurrentState(string stateId)
    {
        // A rider that is not out has nothing to take off from.
        if (stateId == (string)eExtraGuardianStateId.TAKEOFF_STATE && m_StateId == (string)eExtraGuardianStateId.HIDDEN_STATE)
        {
            return;
        }

        m_StateId = stateId;
        m_TakeOffTime = 0f;

        // The companion starts at the path's first point, however far behind the player that is,
        // and comes alongside once the player has covered m_CatchUpDistance.
        if (m_StateId == (string)eExtraGuardianStateId.CATCHUP_STATE)
        {
            m_CatchUpSpeedMultiplier = 1f + (FrameUpdateVariables.CenteredPosition.z - transform.position.z) / m_CatchUpDistance;
        }
        else if (m_StateId == (string)eExtraGuardianStateId.HIDDEN_STATE)
        {
            m_Speed = 0f;

            if (m_OnHide != null)
            {
                m_OnHide();
            }
        }
    }

    /// <summary>
    /// Works out this frame's speed and moves on when a state is over.
    /// </summary>
    public void UpdateContext()
    {
        float playerSpeed = FrameUpdateVariables.Speed;
        float distanceToPlayer = FrameUpdateVariables.CenteredPosition.z - transform.position.z;

        if (m_StateId == (string)eExtraGuardianStateId.CATCHUP_STATE)
        {
            m_Speed = playerSpeed * m_CatchUpSpeedMultiplier;

            if (distanceToPlayer <= 0f)
            {
                SetCurrentState(eExtraGuardianStateId.MATCHING_STATE);
            }
        }
        else if (m_StateId == (string)eExtraGuardianStateId.MATCHING_STATE)
        {
            m_Speed = Mathf.Max(0f, playerSpeed + distanceToPlayer * m_MatchingCorrection);
        }
        else if (m_StateId == (string)eExtraGuardianStateId.TAKEOFF_STATE)
        {
            m_Speed = playerSpeed * m_TakeOffSpeedMultiplier;
            m_TakeOffTime += Time.deltaTime;

            if (m_TakeOffTime >= m_TakeOffDuration)
            {
                SetCurrentState(eExtraGuardianStateId.HIDDEN_STATE);
            }
        }
        else
        {
            m_Speed = 0f;
        }
    }
}
