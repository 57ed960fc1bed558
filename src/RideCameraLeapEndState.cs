/*
 * Last camera state of the leap. It slows time on entry, fires the heavy-landing events, plays a
 * dust cloud on touchdown, then returns to base.
 */
using UnityEngine;

public class RideCameraLeapEndState : RideCameraState
{
    private const float NORMAL_TIME_SCALE = 1f;

    [Header("Slow Mo")]
    [Range(0f, 2f)]
    [SerializeField] private float m_TimeScale = 1f;

    [Header("Landing effect")]
    [SerializeField] private ParticleSystem m_DustCloud;

    public override void OnBegin()
    {
        base.OnBegin();

        GameEvents.Fire(GameEvent.TriggerHeavyLanding, this);
        // This is a global setting; OnEnd sets it back to 1.
        Time.timeScale = m_TimeScale;
    }

    public override void UpdateState()
    {
        base.UpdateState();

        if (!m_CameraContext.Player.IsAirborne)
        {
            // RideCamera handles this event with a shake and the landing sound.
            GameEvents.Fire(GameEvent.OnHeavyLanding, this);
            if (m_DustCloud != null)
            {
                m_DustCloud.Play();
            }
            m_IsDone = true;
        }
    }

    public override string GetNextStateId()
    {
        return eCameraStateId.BASE_STATE;
    }

    public override void OnEnd()
    {
        base.OnEnd();

        Time.timeScale = NORMAL_TIME_SCALE;
    }
}
