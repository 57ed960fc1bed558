using UnityEngine;

/// <summary>
/// Lethal obstacle that sets itself off when the rider is a given time away from it (it falls,
/// strikes or lands in front of the rider).
/// </summary>
public class TimeToReachObstacle : LethalObstacle
{
    /// <summary>
    /// Seconds before the rider reaches the obstacle when it sets off, unless a derived obstacle
    /// computes its own.
    /// </summary>
    [Header("Time To Reach")]
    [SerializeField] private float m_TriggerTime = 1f;

    protected float m_TimeThreshold;

    private bool m_IsTriggered;
    private bool m_IsListening;

    /// <summary>
    /// Seconds until the rider reaches the obstacle at its current speed.
    /// </summary>
    public float TimeToReach
    {
        get
        {
            float speed = FrameUpdateVariables.Speed;
            return speed > 0f ? FrameUpdateVariables.FindDistanceFromCentre(m_Item.position) / speed : float.MaxValue;
        }
    }

    public override void Reposition(Vector3 worldPosition, Vector3 lookAt, Vector3 laneOffset)
    {
        base.Reposition(worldPosition, lookAt, laneOffset);

        m_IsTriggered = false;
        UpdateTimeValues();
        Listen(true);
    }

    public override void OnDespawnEvent()
    {
        Listen(false);

        base.OnDespawnEvent();
    }

    protected override void OnDestroy()
    {
        Listen(false);

        base.OnDestroy();
    }

    protected virtual void UpdateTimeValues()
    {
        m_TimeThreshold = m_TriggerTime;
    }

    protected virtual void TriggerObstacle()
    {
        m_IsTriggered = true;
    }

    /// <summary>
    /// Called each frame the rider moves.
    /// </summary>
    protected virtual void OnPlayerDisplacement(Vector3 movementVector)
    {
        if (!m_IsTriggered && !m_IsHit && TimeToReach <= m_TimeThreshold)
        {
            TriggerObstacle();
        }
    }

    private void Listen(bool isListening)
    {
        if (isListening != m_IsListening)
        {
            m_IsListening = isListening;

            if (isListening)
            {
                FrameUpdateVariables.OnMovementUpdated += OnPlayerDisplacement;
            }
            else
            {
                FrameUpdateVariables.OnMovementUpdated -= OnPlayerDisplacement;
            }
        }
    }
}
