/*
 * Slow-motion camera state. On entry it sets the time scale and can start the big-air sound. It
 * ends once the player's height above ground starts to drop, and it restores normal time on exit.
 */
using UnityEngine;

public class RideCameraSlowmoState : RideCameraState
{
    [Header("Next State")]
    [TypeSafeEnum(typeof(eCameraStateId))]
    [SerializeField] private string m_NextCameraState;

    [Header("Slowmo")]
    [Range(0f, 1f)]
    [SerializeField] private float m_SlowTimeScale = 1f;

    [Header("Interrupt")]
    [SerializeField] private bool m_AllowCameraTriggers;

    [Header("SFX")]
    [SerializeField] private bool m_PlaySFX;

    private float m_PreviousHeight;

    public override void OnBegin()
    {
        base.OnBegin();

        Time.timeScale = m_SlowTimeScale;
        m_PreviousHeight = m_CameraContext.Player.CurrentHeightAboveGround;
        if (m_PlaySFX)
        {
            m_CameraContext.PlayBigAirSFX();
        }
    }

    public override void UpdateState()
    {
        base.UpdateState();

        // Height is compared frame to frame, so the state ends on the first frame the player is
        // lower than on the frame before.
        if (m_CameraContext.Player.CurrentHeightAboveGround < m_PreviousHeight)
        {
            m_IsDone = true;
        }
        else
        {
            m_PreviousHeight = m_CameraContext.Player.CurrentHeightAboveGround;
        }
    }

    public override void OnEnd()
    {
        base.OnEnd();

        Time.timeScale = 1f;
    }

    public override string GetNextStateId()
    {
        return m_NextCameraState;
    }

    public override void CameraTrigger(eCameraStateId cameraState)
    {
        // With m_AllowCameraTriggers off, camera obstacles forwarded by RideCamera cannot
        // interrupt the slow motion.
        if (m_AllowCameraTriggers)
        {
            base.CameraTrigger(cameraState);
        }
    }
}
