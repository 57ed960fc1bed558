using UnityEngine;

/// <summary>
/// Whatever OnPause changes, OnResume must undo.
/// </summary>
public interface IPausable
{
	/// <summary>
	/// Handles disabling, pausing, hiding whatever it may be.
	/// </summary>
	void OnPause();
	
	/// <summary>
	/// Undoes all the changes made on pause.
	/// </summary>
	void OnResume();
}
