/*
 * Extends the rate-this-app view with a static check for returning from the age gate popup. A
 * success action there runs the rate manager's rate-it handler, and any other action closes the
 * view. GainFocus only defers to the base.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CustomRateThisAppView : RateThisAppView
{
	private const string AGE_GATE_VIEW_NAME = @"AGE_GATE_POPUP";
    private const string AGE_GATE_OPEN_ACTION = @"GO_TO_AGE_GATE";
	private const string AGE_GATE_SUCCESS_TAG = @"SUCCESS";

    protected const int NUM_AGE_GATE_FAILS_FOR_FORCE_CLOSE = 2;

    [SerializeField] protected int m_NumAgeGateFails = 1;

    /// <summary>
    /// Returns true only when the last active view is the age gate and its last action is the
    /// success tag; forceCloseView also closes the view after the rate handler runs. A failed gate
    /// closes the view and returns false.
    /// </summary>
    public static bool OnReturnFromRateThisAppAgeGate(bool forceCloseView = false)
    {
        if (FlowManager.Instance.LastActiveViewKey.CompareTo(AGE_GATE_VIEW_NAME) == 0)
        {
            if (FlowManager.Instance.LastUsedActionKey.CompareTo(AGE_GATE_SUCCESS_TAG) == 0)
            {
                SingletonComponent<RateThisAppManager>.Instance.HandleRateItPressed();
                if (forceCloseView == true)
                {
                    FlowManager.Instance.TriggerAction("CLOSE", null, null, LoadSceneMode.Additive);
                }
                return true;
            }
            else
            {
                FlowManager.Instance.TriggerAction("CLOSE", null, null, LoadSceneMode.Additive);
            }
        }
        return false;
    }

    public override void GainFocus(System.Collections.Generic.Dictionary<string, object> parameters)
    {
        base.GainFocus(parameters);
    }
}
