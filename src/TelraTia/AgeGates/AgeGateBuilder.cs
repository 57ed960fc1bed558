using System;
using System.Collections.Generic;

namespace TelraTia.AgeGates
{
    /// <summary>
    /// Opens the age gate popup and raises Succeeded, Failed or Cancelled once it has closed.
    /// </summary>
    public class AgeGateBuilder
    {
        private const string OPEN_ACTION = "GO_TO_AGE_GATE";

        public event Action Succeeded;
        public event Action Failed;
        public event Action Cancelled;

        public AgeGate.eChallengeType ChallengeType { get; set; } = AgeGate.eChallengeType.MATH;

        /// <summary>
        /// Tells the player that passing the gate leaves the game.
        /// </summary>
        public bool ShowLeavingAgeGate { get; set; }

        public void ShowAgeGate()
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add(AgeGateView.PARAMETER_KEY, ChallengeType);
            parameters.Add(AgeGate.LEAVING_KEY, ShowLeavingAgeGate);
            parameters.Add(AgeGateView.VIEW_CLOSED_ACTION, new Action<AgeGateView.eAgeGateResult>(OnAgeGateClosed));
            FlowManager.Instance.TriggerAction(OPEN_ACTION, parameters);
        }

        private void OnAgeGateClosed(AgeGateView.eAgeGateResult result)
        {
            Action handler = result == AgeGateView.eAgeGateResult.SUCCESS ? Succeeded : result == AgeGateView.eAgeGateResult.FAILED ? Failed : Cancelled;

            if (handler != null)
            {
                handler();
            }
        }
    }
}
