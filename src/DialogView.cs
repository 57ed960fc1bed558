using System.Collections.Generic;
using UnityEngine;
using TelraTia.BelnoTra.Views.Dialogs;

/// <summary>
/// The dialog popup that DialogBuilder opens: a title, a message, a confirm button and, when the
/// dialog has cancel text, a cancel button. A button tells the builder, whose handlers close the
/// popup; the builder hears when the popup has closed.
/// </summary>
public class DialogView : View
{
    private const string DEFAULT_CONFIRM_TEXT_KEY = "CONFIRM_BUTTON_MSG";

    [SerializeField] private TextMesh m_TitleText;
    [SerializeField] private TextMesh m_MessageText;
    [SerializeField] private UIButton m_ConfirmButton;
    [SerializeField] private TextMesh m_ConfirmButtonText;
    [SerializeField] private UIButton m_CancelButton;
    [SerializeField] private TextMesh m_CancelButtonText;

    private DialogBuilder m_Builder;
    private bool m_HasAnswered;

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        object builder;
        parameters.TryGetValue(DialogBuilder.PARAMETER_KEY, out builder);
        m_Builder = builder as DialogBuilder ?? new DialogBuilder();

        bool hasTitle = !string.IsNullOrEmpty(m_Builder.TitleText);
        m_TitleText.gameObject.SetActive(hasTitle);

        if (hasTitle)
        {
            SetText(m_TitleText, m_Builder.TitleText);
        }

        SetText(m_MessageText, m_Builder.MessageText);
        SetText(m_ConfirmButtonText, string.IsNullOrEmpty(m_Builder.ConfirmButtonText) ? LocalizationManager.Instance.GetLocalizedString(DEFAULT_CONFIRM_TEXT_KEY) : m_Builder.ConfirmButtonText);

        m_CancelButton.gameObject.SetActive(m_Builder.HasCancelButton);
        m_CancelButtonText.gameObject.SetActive(m_Builder.HasCancelButton);

        if (m_Builder.HasCancelButton)
        {
            SetText(m_CancelButtonText, m_Builder.CancelButtonText);
        }

        m_ConfirmButton.ButtonFiredResponse += OnConfirmButtonFired;
        m_CancelButton.ButtonFiredResponse += OnCancelButtonFired;

        base.OnViewLoaded(parameters);
    }

    protected virtual void SetText(TextMesh textMesh, string text)
    {
        if (textMesh != null)
        {
            textMesh.text = text;
        }
    }

    protected override void OnViewClosed()
    {
        m_ConfirmButton.ButtonFiredResponse -= OnConfirmButtonFired;
        m_CancelButton.ButtonFiredResponse -= OnCancelButtonFired;

        base.OnViewClosed();
        m_Builder.Close();
    }

    private void OnConfirmButtonFired()
    {
        // Only the first answer counts; the popup may take a moment to close.
        if (!m_HasAnswered)
        {
            m_HasAnswered = true;
            m_Builder.Confirm();
        }
    }

    private void OnCancelButtonFired()
    {
        if (!m_HasAnswered)
        {
            m_HasAnswered = true;
            m_Builder.Cancel();
        }
    }
}
