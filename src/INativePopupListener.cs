/*
 * Callback contract for native popup results; button indexes arrive as strings.
 */
using UnityEngine;

public interface INativePopupListener
{
	void OnNativePopupCancel(string buttonIndex);
	void OnNativePopupOtherButton(string buttonIndex);
}
