/*
 * Two notification action contexts; an unset field reads as the default context.
 */
using UnityEngine;


public enum UIUserNotificationActionContext {
	UIUserNotificationActionContextDefault,
	UIUserNotificationActionContextMinimal
}
