using System;
using System.Collections.Generic;

namespace TelraTia.BelnoTra.Views.Dialogs
{
    /// <summary>
    /// Collects a dialog's texts and handlers and opens it through FlowManager as a popup: a
    /// message box, or a yes/no box when it has cancel text. Confirmed and Cancelled follow the
    /// buttons; Closed follows the dialog closing, whatever closed it.
    /// </summary>
    public class DialogBuilder
    {
        /// <summary>
        /// The view parameter that carries the builder to the dialog view.
        /// </summary>
        public const string PARAMETER_KEY = "DIALOG";

        private const string MESSAGE_BOX_ACTION = "GO_TO_MESSAGE_BOX_POPUP";
        private const string YES_NO_MESSAGE_BOX_ACTION = "GO_TO_YES_NO_MESSAGE_BOX_POPUP";

        public event Action Confirmed;
        public event Action Cancelled;
        public event Action Closed;

        public string TitleText { get; set; }

        public string MessageText { get; set; }

        public string ConfirmButtonText { get; set; }

        public string CancelButtonText { get; set; }

        public bool HasCancelButton
        {
            get { return !string.IsNullOrEmpty(CancelButtonText); }
        }

        public void ShowDialog()
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add(PARAMETER_KEY, this);
            FlowManager.Instance.TriggerAction(HasCancelButton ? YES_NO_MESSAGE_BOX_ACTION : MESSAGE_BOX_ACTION, parameters);
        }

        internal void Confirm()
        {
            if (Confirmed != null)
            {
                Confirmed();
            }
        }

        internal void Cancel()
        {
            if (Cancelled != null)
            {
                Cancelled();
            }
        }

        internal void Close()
        {
            if (Closed != null)
            {
                Closed();
            }
        }
    }
}
