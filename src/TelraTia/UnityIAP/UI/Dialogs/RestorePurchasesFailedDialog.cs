using UnityEngine;

namespace TelraTia.UnityIAP.UI.Dialogs
{
	/// <summary>
	/// Restore purchases failed dialog.
	/// </summary>
	internal class RestorePurchasesFailedDialog : StoreEventDialog
	{
		/// <summary>
		/// Localisation key resolved by the dialog, not literal message text.
		/// </summary>
		internal RestorePurchasesFailedDialog() {
			m_MessageText = @"STORE_RESTORE_NOPURCHASES_MSG";
		}
	}
}
