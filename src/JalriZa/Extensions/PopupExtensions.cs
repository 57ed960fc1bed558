/*
 * Opens message dialogs through DialogBuilder and starts an age-gate flow action through
 * FlowManager. ShowMessageBox builds every dialog shown here. It fills the builder texts, makes
 * confirm and cancel trigger the CLOSE action additively, adds the optional callbacks, and then
 * shows the dialog. ShowNoWifiPopup and ShowYesNoMessageBox only fetch localized strings before
 * calling it, and TryTriggerAgeGate falls back to the no-internet box when the reachability check
 * fails.
 */
using TelraTia.BelnoTra.Views.Dialogs;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace JalriZa.Extensions
{
    public class PopupExtensions
    {
        public const string YES_NO_POPUP_KEY = "GO_TO_YES_NO_MESSAGE_BOX_POPUP";
        public const string MESSAGE_BOX_POPUP_KEY = "GO_TO_MESSAGE_BOX_POPUP";

        private const string TITLE_MESSAGE_BOX_KEY = "TITLE";
        private const string MESSAGE_BOX_TEXT_KEY = "MESSAGE";

        private const string NO_BUTTON_KEY = "NO_BUTTON";
        private const string NO_BUTTON_MSG = "CANCEL_BUTTON_MSG";
        private const string YES_BUTTON_KEY = "YES_BUTTON";
        private const string YES_BUTTON_MSG = "CONFIRM_BUTTON_MSG";

        private const string NO_INTERNET_POPUP_TITLE_KEY = "NO_INTERNET_POPUP_TITLE";
        private const string NO_INTERNET_POPUP_MSG_KEY = "NO_INTERNET_POPUP_MSG";

        public static void ShowMessageBox(string message, string confirmText = null, string cancelText = null, string title = null, Action confirmAction = null, Action closeAction = null)
        {
            DialogBuilder dialogBuilder = new DialogBuilder();
            dialogBuilder.MessageText = message;
            dialogBuilder.TitleText = title;
            dialogBuilder.ConfirmButtonText = confirmText;
            dialogBuilder.CancelButtonText = cancelText;
            // confirmAction is added to Confirmed after this handler, so it joins the CLOSE
            // trigger rather than replacing it.
            dialogBuilder.Confirmed += () => { FlowManager.Instance.TriggerAction("CLOSE", null, null, LoadSceneMode.Additive); };
            dialogBuilder.Cancelled += () => { FlowManager.Instance.TriggerAction("CLOSE", null, null, LoadSceneMode.Additive); };
            // Closed gets a handler only when closeAction is given; cancel has no caller hook,
            // only the CLOSE trigger.
            if (null != closeAction)
                dialogBuilder.Closed += closeAction;
            if (null != confirmAction)
                dialogBuilder.Confirmed += confirmAction;

            dialogBuilder.ShowDialog();
        }

        public static void ShowNoWifiPopup()
        {
            string msg = LocalizationManager.Instance.GetLocalizedString(NO_INTERNET_POPUP_MSG_KEY);

            // The box gets only this message; title and button texts are left null.
            ShowMessageBox(msg);
        }

        public static void ShowYesNoMessageBox(string message)
        {
            // The button texts come from the CONFIRM and CANCEL message keys. No actions are
            // attached, so either button only triggers CLOSE.
            string yes = LocalizationManager.Instance.GetLocalizedString(YES_BUTTON_MSG);
            string no = LocalizationManager.Instance.GetLocalizedString(NO_BUTTON_MSG);
            ShowMessageBox(message, yes, no);
        }

        /// <summary>
        /// Triggers an age gate if the user has internet. If there is no internet, then it will pop up an internet error message.
        /// </summary>
        /// <param name="ageGateKey">Key for the age gate you wish to use.</param>
        /// <param name="parameters">Parameters for the age gate (optional).</param>
        public static void TryTriggerAgeGate(string ageGateKey, Dictionary<string, object> parameters=null, FlowManager.OnViewDisplayed onViewDisplayed = null)
        {
            // Reachability is read once, at call time. When it is false, no flow action is
            // triggered, and only the message box appears.
            if(LandanoInternetReachability.Instance.IsInternetReachable)
            {
                FlowManager.Instance.TriggerAction(ageGateKey, parameters, onViewDisplayed, LoadSceneMode.Additive);
            }
            else
            {
                ShowNoWifiPopup();
            }
        }
    }
}
