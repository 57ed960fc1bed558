using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rider has lost all its hearts: it stops, then the insert coins popup offers to go on. The
/// popup sets the next state (running again or the failed run). Once the offers of the ride are
/// used up, the run fails at once.
/// </summary>
public class PlayerInsertCoinsState : PlayerState
{
    private const string GO_TO_INSERT_COINS_ACTION = "GO_TO_INSERT_COINS";
    private const int DEFAULT_INSERT_COINS_PER_RIDE = 1;

    private bool m_HasOpenedPopup;

    public override ePlayerStateId Id { get { return ePlayerStateId.INSERT_COINS_STATE; } }

    public override void OnBegin()
    {
        base.OnBegin();

        m_HasOpenedPopup = false;
        m_PlayerContext.EnableInput(false);

        RideDefinition ride = m_PlayerContext.RideDefinition;
        int offersPerRide = ConfigurationManager.Instance.GetIntValue(InsertCoinsPopupView.CONFIG_KEY_INSERT_COINS_FREQUENCY, DEFAULT_INSERT_COINS_PER_RIDE);

        if (ride.InsertCoinsShowCount >= offersPerRide)
        {
            m_NextStateID = ePlayerStateId.FAILEDRUN_STATE;
            m_IsDone = true;
        }
    }

    public override void UpdateState()
    {
        base.UpdateState();

        if (m_IsDone || m_HasOpenedPopup)
        {
            return;
        }

        m_PlayerContext.Decelerate(PlayerContext.STOPPING_DECELERATION * Time.deltaTime);

        if (FrameUpdateVariables.Speed <= 0f)
        {
            OpenInsertCoins();
        }
    }

    private void OpenInsertCoins()
    {
        m_HasOpenedPopup = true;
        m_PlayerContext.RideDefinition.InsertCoinsShowCount++;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(InsertCoinsPopupView.HEART_CONTROLLER_KEY, m_PlayerContext.HealthUI);
        parameters.Add(InsertCoinsPopupView.PLAYER_CONTEXT_KEY, m_PlayerContext);

        FlowManager.Instance.TriggerAction(GO_TO_INSERT_COINS_ACTION, parameters, null, UnityEngine.SceneManagement.LoadSceneMode.Additive);
    }
}
