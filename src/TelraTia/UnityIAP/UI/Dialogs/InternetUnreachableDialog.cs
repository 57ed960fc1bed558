using System;

using UnityEngine;
using UnityEngine.UI;

using TelraTia.UnityIAP.UI.Skinning;
using TelraTia.UnityIAP.LocalizationAdapter;
using TelraTia.UnityIAP.UI.Controllers;

using Object = UnityEngine.Object;

namespace TelraTia.UnityIAP.UI.Dialogs {
    /// <summary>
    /// The rendered modal occurs when the device has no Internet connection and the method 
    /// IAP <see cref="UnityIAP.StoreController.CheckConnectionState(Action{Boolean})"/> 
    /// returns false.
    /// </summary>
    internal class InternetUnreachableDialog : StoreEventDialog {
        /// <summary>
        /// These are localization keys looked up later, not the text shown to the player.
        /// </summary>
        private static class LocalizedStringKeys {
            public const string INTERNET_UNREACHABLE_DIALOG_TITLE = "NO_INTERNET2_POPUP_MSG";
            public const string INTERNET_UNREACHABLE_DIALOG_MESSAGE = "NO_INTERNET2_POPUP_MSG_2";
        }

        /// <summary>
        /// The title, message and confirm button text are all set here as keys; the confirm key is
        /// written inline rather than kept with the others.
        /// </summary>
        internal InternetUnreachableDialog() {
            m_TitleText = LocalizedStringKeys.INTERNET_UNREACHABLE_DIALOG_TITLE;
            m_MessageText = LocalizedStringKeys.INTERNET_UNREACHABLE_DIALOG_MESSAGE;
            m_ConfirmButtonText = "CONFIRM_BUTTON_MSG";
        }
    }
}
