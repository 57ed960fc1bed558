/*
 * On a camera trigger, runs the base handling and then stops the speed burst sequence.
 */
using UnityEngine;

public class RideCameraSpeedBurstState : RideCameraState
{
    [Header("Speed Burst")]
    [SerializeField] private SpeedBurstContext m_SpeedBurst;

    public override void CameraTrigger(eCameraStateId cameraState)
    {
        base.CameraTrigger(cameraState);

        m_SpeedBurst.StopSequence();
    }
}
