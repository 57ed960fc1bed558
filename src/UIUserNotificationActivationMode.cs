/*
 * Two notification activation modes; an unset field reads as the foreground mode.
 */
using UnityEngine;
 
public enum UIUserNotificationActivationMode {
	UIUserNotificationActivationModeForeground,
	UIUserNotificationActivationModeBackground
}
