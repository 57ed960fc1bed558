using UnityEngine;

/// <summary>
/// A generic touchable a lot like ButtonGenerator except that it is more generic.
/// For buttons.
/// </summary>
public interface ITouchable
{	
	/// <summary>
	/// Call this method when the user decides to press down the mouse..
	/// </summary>
   bool OnTouchBegan(TouchEvent evt);

   /// <summary>
   /// Call this when the mouse is moved during a touch
   /// </summary>
   void OnTouchMoved(TouchEvent evt);
	
	/// <summary>
	/// Call this method when the user decides to release the mouse and 
	/// activate the button.
	/// </summary>
	void OnTouchEnded(TouchEvent evt);
}
