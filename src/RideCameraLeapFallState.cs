/*
 * Ends when the player, after rising above m_EndStateHeight, drops back below it or lands. The
 * fall end state follows.
 */
using UnityEngine;

public class RideCameraLeapFallState : RideCameraState
{
    [Header("Height")]
    [Range(0f, 10f)]
    [SerializeField] private float m_EndStateHeight;

    private bool m_HasPassedEndHeight = false;

    public override void OnBegin()
    {
        base.OnBegin();
        m_HasPassedEndHeight = false;
    }

    public override void UpdateState()
    {
        base.UpdateState();

        // Because of the flag, starting below the threshold does not end the state; the player
        // must first rise above it. OnBegin clears the flag on each entry.
        if (m_CameraContext.Player.CurrentHeightAboveGround > m_EndStateHeight)
        {
            m_HasPassedEndHeight = true;
        }

        if ((m_HasPassedEndHeight && m_CameraContext.Player.CurrentHeightAboveGround < m_EndStateHeight)
            || !m_CameraContext.Player.IsAirborne)
        {
            m_IsDone = true;
        }
    }

    public override string GetNextStateId()
    {
        return eCameraStateId.LEAP_OF_FAITH_FALL_END_STATE;
    }
}
