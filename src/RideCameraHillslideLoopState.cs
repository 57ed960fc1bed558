/*
 * Camera state whose exit test is chosen in Awake from the serialized m_State. When the chosen
 * test returns true, it moves to the hillslide check state, setting the next state before
 * base.UpdateState runs.
 */
using System;
using UnityEngine;

public class RideCameraHillslideLoopState : RideCameraState
{
    private enum eHillslideState
    {
        SLIDING,
        FLYING,
        NONE,
    }

    [Header("State Type")]
    [SerializeField] private eHillslideState m_State = eHillslideState.NONE;

    private Func<bool> m_MoveToNextState;

    private void Awake()
    {
        switch(m_State)
        {
            case eHillslideState.SLIDING:
                m_MoveToNextState = CheckIfStillSliding;
                break;
            case eHillslideState.FLYING:
                m_MoveToNextState = CheckIfStillFlying;
                break;
            default:
                m_MoveToNextState = CheckIfSlidingOrFlying;
                break;
        }
    }

    public override void UpdateState()
    {
        if (m_MoveToNextState())
        {
            m_NextStateID = eCameraStateId.HILLSLIDE_CHECK_STATE;
            m_IsDone = true;
        }

        base.UpdateState();
    }

    /// <summary>
    /// Returns true once the player has stopped sliding, which ends the SLIDING variant.
    /// </summary>
    private bool CheckIfStillSliding()
    {
        return !m_CameraContext.Player.IsSliding;
    }

    private bool CheckIfStillFlying()
    {
        return !m_CameraContext.Player.IsFlying;
    }

    /// <summary>
    /// Used for NONE: returns true as soon as the player starts sliding or flying.
    /// </summary>
    private bool CheckIfSlidingOrFlying()
    {
        return m_CameraContext.Player.IsSliding || m_CameraContext.Player.IsFlying;
    }
}
