using UnityEngine;

/// <summary>
/// Declares that this class wants to handle touching events.
/// </summary>
public interface ITouchHandler
{	
	/// <summary>
	/// Called when a finger begins touching.
	/// </summary>
	bool FingerBegin(TouchEvent evt);
	
	/// <summary>
	/// Called when a finger moves around.
	/// </summary>
	void FingerMove(TouchEvent evt);
	
	/// <summary>
	/// Called when a finger stops touching.
	/// </summary>
	void FingerEnd(TouchEvent evt);
	
	/// <summary>
	/// Called when a finger stops touching but we don't want to ignore any 
	/// action as if it was a final decision. No rewards, puzzles completed
	/// should be made here.
	/// </summary>
	void FingerCancel(TouchEvent evt);
	
	/// <summary>
	/// Owner of this touch event.
	/// </summary>
	GameObject Owner { get; }
	
}
