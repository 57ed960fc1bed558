/*
 * Two notification action behaviors; an unset field reads as the default behavior.
 */
using UnityEngine;


public enum UIUserNotificationActionBehavior {
	UIUserNotificationActionBehaviorDefault,
	UIUserNotificationActionBehaviorTextInput
}
