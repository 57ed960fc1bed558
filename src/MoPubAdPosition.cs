/*
 * Ad screen anchors; explicit values 0 to 6 fix each member's integer.
 */
using UnityEngine;

public enum MoPubAdPosition
{
		TopLeft = 0,
		TopCenter = 1,
		TopRight = 2,
		Centered = 3,
		BottomLeft = 4,
		BottomCenter = 5,
		BottomRight = 6
}
