using UnityEngine;

/// <summary>
/// Declares a game object as being tappable.
/// </summary>
public interface ITappable
{
	/// <summary>
	/// Does whatever needs to get done when this object is tapped. It can 
	/// return false in case that there is something wrong.
	/// </summary>
	bool OnTapped(TouchEvent evt);
}
