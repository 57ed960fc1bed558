/*
 * Forwards an animation event to its observers, passing its ID so they can tell triggers apart.
 */
using UnityEngine;

public class AnimationEventTrigger : Subject
{
	public const string ANIMATION_EVENT_FUNCTION_NAME = "OnAnimationEvent";

	public int ID { get; set; }

	public void OnAnimationEvent()
	{
		NotifyObservers(ID);
	}
}
