using UnityEngine;


/// <summary>
/// Interface for standard buttons.
/// </summary>
public  interface IButton
{
    	/// <summary>
	/// Call this method when the button is pressed to make the button 
	/// play its down sound and animation.
	/// </summary>
	bool OnButtonDown();
	
	/// <summary>
	/// Call this method when the user decides to release the mouse and 
	/// activate the button.
	/// </summary>
	void OnButtonUp();
	
	/// <summary>
	/// Call this method when the user decides to release the mouse and 
	/// activate the button.
	/// </summary>
	void OnButtonFire();
	
		
	/// <summary>
	/// Calling this method will cancel the button's down visuals.
	/// </summary>
	void OnButtonCancel();
}
