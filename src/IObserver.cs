using UnityEngine;

/// <summary>
/// Receives broadcasts from an ISubject it is registered with.
/// </summary>
public interface IObserver
{
	/// <summary>
	/// Views that need to be updated when the model changes need to implement 
	/// this function.
	/// </summary>
	void OnNotify(ISubject aSubject, object aArgs);
	
}
