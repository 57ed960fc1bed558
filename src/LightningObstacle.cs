/*
 * Timed obstacle that strikes with a lightning bolt once triggered, then destroys itself after a
 * short delay. Each reposition places the bolt's end at the item's height plus a fixed offset. The
 * trigger threshold is redrawn at random from the strike buffer.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Obstacle that needs to get to close before striking with lightning (timer)
/// </summary>
public class LightningObstacle : TimeToReachObstacle
{
    [Header("Lightning")]
    [SerializeField]
    private MinMaxFloat m_StrikeBuffer = null;
    [SerializeField]
    private LightningBolt m_LightningBolt = null;
    [SerializeField]
    private Vector3 m_LightningEndOffset = Vector3.zero;
    [SerializeField]
    private Transform m_LightningEnd = null;
    [SerializeField]
    private float m_DestructionDelay = 0.2f;

    [Header("SFXs")]
    [SerializeField]
    private List<AudioClip> m_LightningSFXs = new List<AudioClip>();

    private Timer m_DestructionTimer = new Timer(0);

    public override void Reposition(Vector3 worldPosition, Vector3 lookAt, Vector3 laneOffset)
    {
        base.Reposition(worldPosition, lookAt, laneOffset);

        // Keeps the lane's x and z but takes y from the item: lane offset (2, 0, 0), item height
        // 1.5 and end offset (0, 0.5, 0) give (2, 2, 0).
        laneOffset.y = m_Item.localPosition.y;
        laneOffset += m_LightningEndOffset;
        m_LightningEnd.transform.localPosition = laneOffset;
    }

    public override void DestroyObstacle(bool immediate = false)
    {
        base.DestroyObstacle(immediate);

        // Unhooks the destruction callback so a timer still running does not call DestroyObstacle
        // again.
        m_DestructionTimer.m_OnDone -= OnDestructionTimerDone;
    }

    protected override void UpdateTimeValues()
    {
        base.UpdateTimeValues();

        m_TimeThreshold = m_StrikeBuffer.GetRandomValue();
    }

    protected override void OnPlayerDisplacement(Vector3 movementVector)
    {
        base.OnPlayerDisplacement(movementVector);

        // The destruction timer only advances on player displacement.
        m_DestructionTimer.Update();
    }

    protected override void TriggerObstacle()
    {
        base.TriggerObstacle();

        // The bolt lasts exactly as long as the delay before destruction.
        m_LightningBolt.Duration = m_DestructionDelay;
        m_LightningBolt.Trigger();
        GameEvents.Fire(GameEvent.OnLightningObstacleStruck, this);

        m_DestructionTimer.m_OnDone = OnDestructionTimerDone;
        m_DestructionTimer.Start(m_DestructionDelay);
    }

    private void OnDestructionTimerDone()
    {
        // break down after the strike
        GameEvents.Fire(GameEvent.OnDynamicObstacleTriggered, this);
        AudioManager.Instance.PlayRandomSFX(m_LightningSFXs.ToArray());
        DestroyObstacle(false);
    }
}
