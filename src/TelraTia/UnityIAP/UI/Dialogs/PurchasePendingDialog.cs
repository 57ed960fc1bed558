using UnityEngine;

namespace TelraTia.UnityIAP.UI.Dialogs
{
	/// <summary>
	/// Purchase pending dialog.
	/// </summary>
	internal class PurchasePendingDialog : StoreEventDialog
	{
		/// <summary>
		/// Localisation key, not displayed text.
		/// </summary>
		internal PurchasePendingDialog() {
			m_MessageText = @"STORE_TAKINGLONGER_MSG";
		}
	}
}
