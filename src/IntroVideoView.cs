using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays the intro video once the device has enough free storage.
/// </summary>
public class IntroVideoView : VideoView
{
#region Members
private const string NO_MEMORY_LOCALIZATION = "NoMemory_PopUp";
private Dictionary<string, object> m_InitialParameters;
#endregion

#region VideoView implementation

/// <summary>
/// Set parameters for the view and show the view.
/// </summary>
/// <param name="parameters">The view parameters.</param>
public override void OnViewLoaded(Dictionary<string, object> parameters)
{
	// Parameters are kept so the video can still start later, from focus regain, once space has
	// been freed.
	m_InitialParameters = parameters;
	ShowMessageIfDeviceIsFull();
}

protected override void OnFocusGain()
{
	base.OnFocusGain();
	// Returning to the app, for example after deleting files, runs the storage check again.
	ShowMessageIfDeviceIsFull();
}
#endregion

#region Members

/// <summary>
/// Checks if the device is full and shows a message to the user requesting more space if applicable.
/// </summary>
private void ShowMessageIfDeviceIsFull()
{
	if (GenericFunctions.IsDeviceFull() == true)
	{
		// Both close callbacks go to OnClose; the box is shown again on the next focus gain if the
		// device is still full.
		GenericFunctions.ShowMessageBox(LocalizationManager.Instance.GetLocalizedString(NO_MEMORY_LOCALIZATION), null, null, null, OnClose, OnClose);
	}
	else
	{
		// The video only starts through the base load once the device has enough space.
		base.OnViewLoaded(m_InitialParameters);
	}
}

/// <summary>
/// Trigger FTUX flow to close current window. 
/// </summary>
private void OnClose()
{
	// Closing does nothing while storage is still full, so the player cannot move on without
	// freeing space.
	if (GenericFunctions.IsDeviceFull() == false)
	{
		FlowManager.Instance.TriggerAction("CLOSE", null, null, LoadSceneMode.Additive);
	}
}
#endregion
}
