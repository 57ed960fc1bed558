using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The settings popup that the info button opens behind the age gate: "reset" resets the whole
/// game (GenericFunctions.ResetGame), "close" closes the popup.
/// </summary>
public class SettingsView : View
{
    [SerializeField] private UIButton m_ResetButton;
    [SerializeField] private UIButton m_CloseButton;

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        m_ResetButton.ButtonFiredResponse += GenericFunctions.ResetGame;
        m_CloseButton.ButtonFiredResponse += OnCloseButtonFired;
        base.OnViewLoaded(parameters);
    }

    protected override void OnViewClosed()
    {
        m_ResetButton.ButtonFiredResponse -= GenericFunctions.ResetGame;
        m_CloseButton.ButtonFiredResponse -= OnCloseButtonFired;
        base.OnViewClosed();
    }

    private void OnCloseButtonFired()
    {
        FlowManager.Instance.TriggerAction(FlowManager.CLOSE_ACTION);
    }
}
