/*
 * Three location awareness modes; an unset field defaults to TRUNCATED.
 */
using UnityEngine;

public enum MoPubLocationAwareness
{
		TRUNCATED,
		DISABLED,
		NORMAL
}
