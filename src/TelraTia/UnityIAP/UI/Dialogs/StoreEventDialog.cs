using System;
using TelraTia.BelnoTra.Views.Dialogs;

namespace TelraTia.UnityIAP.UI.Dialogs
{
    /// <summary>
    /// Base of the store's message dialogs: subclasses set the localisation keys of the title,
    /// message and confirm button; Show opens the dialog with the localised texts.
    /// </summary>
    internal abstract class StoreEventDialog
    {
        protected string m_TitleText;
        protected string m_MessageText;
        protected string m_ConfirmButtonText;

        internal void Show(Action onClosed = null)
        {
            DialogBuilder dialogBuilder = new DialogBuilder();
            dialogBuilder.TitleText = Localize(m_TitleText);
            dialogBuilder.MessageText = Localize(m_MessageText);
            dialogBuilder.ConfirmButtonText = Localize(m_ConfirmButtonText);
            dialogBuilder.Confirmed += () => { FlowManager.Instance.TriggerAction(FlowManager.CLOSE_ACTION); };

            if (onClosed != null)
            {
                dialogBuilder.Closed += onClosed;
            }

            dialogBuilder.ShowDialog();
        }

        private static string Localize(string key)
        {
            return string.IsNullOrEmpty(key) ? null : LocalizationManager.Instance.GetLocalizedString(key);
        }
    }
}
