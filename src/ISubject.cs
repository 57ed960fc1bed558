using UnityEngine;

/// <summary>
/// Keeps observers and forwards an args object to each of them in NotifyObservers.
/// </summary>
public interface ISubject
{
	/// <summary>
	/// Add an observer to be notified when the subject changes.
	/// </summary>
	void RegisterObserver(IObserver aObserver);
	
	/// <summary>
	/// Removes an observer from the list of interested parties.
	/// </summary>
	void UnregisterObserver(IObserver aObserver);

	/// <summary>
	/// Broadcast the change to all interested observers.
	/// </summary>
	void NotifyObservers(object args = null);
}
