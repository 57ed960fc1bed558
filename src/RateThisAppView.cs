using System.Collections.Generic;
using UnityEngine;
using TelraTia.AgeGates;

/// <summary>
/// The rating popup: "rate" asks a grown-up through the age gate; back from the gate,
/// CustomRateThisAppView.OnReturnFromRateThisAppAgeGate opens the store page on a pass and closes
/// the popup either way. "later" closes it.
/// </summary>
public class RateThisAppView : View
{
    private const string TITLE_KEY = "RATE_THIS_APP_TITLE";
    private const string MESSAGE_KEY = "RATE_THIS_APP_MSG";

    [SerializeField] private TextMesh m_TitleText;
    [SerializeField] private TextMesh m_MessageText;
    [SerializeField] private UIButton m_RateButton;
    [SerializeField] private UIButton m_LaterButton;

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        m_TitleText.text = LocalizationManager.Instance.GetLocalizedString(TITLE_KEY);
        m_MessageText.text = LocalizationManager.Instance.GetLocalizedString(MESSAGE_KEY);
        m_RateButton.ButtonFiredResponse += OnRateButtonFired;
        m_LaterButton.ButtonFiredResponse += OnLaterButtonFired;
        base.OnViewLoaded(parameters);
    }

    protected override void OnViewClosed()
    {
        m_RateButton.ButtonFiredResponse -= OnRateButtonFired;
        m_LaterButton.ButtonFiredResponse -= OnLaterButtonFired;
        base.OnViewClosed();
    }

    private void OnRateButtonFired()
    {
        AgeGateBuilder ageGate = new AgeGateBuilder();
        ageGate.ShowLeavingAgeGate = true;
        ageGate.ShowAgeGate();
    }

    protected override void OnFocusGain()
    {
        base.OnFocusGain();
        CustomRateThisAppView.OnReturnFromRateThisAppAgeGate(true);
    }

    private void OnLaterButtonFired()
    {
        FlowManager.Instance.TriggerAction(FlowManager.CLOSE_ACTION);
    }
}
