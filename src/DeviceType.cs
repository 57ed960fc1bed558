using UnityEngine;

/// <summary>
/// The order of members sets their int values, so adding a member anywhere but the end changes any
/// stored values.
/// </summary>
public enum DeviceType
{
	Android,			// Generic Android device (M or N for Android M and Android N)
	iPhone,				// Unknown iPhone
	iPhone3G,			// iPhone 3G
	iPodTouch1Gen,		// iPod touch 1st generation
	iPodTouch2Gen,		// iPod touch 2nd generation
	iPhone3GS,			// iPhone 3GS
	iPodTouch3Gen,		// iPod touch 3rd generation
	iPodTouch4Gen,		// iPod touch 4th generation
	iPad1Gen,			// iPad 1st generation
	iPodTouch5Gen,		// iPod touch 5th generation
	iPodTouchUnknown,	// Unknown iPod Touch
	iPhone4,			// iPhone 4
	iPhone4S,			// iPhone 4S
	iPad2Gen,			// iPad 2nd generation
	iPadMini1Gen,		// iPad mini 1st generation
	iPadMini2Gen,		// iPad mini 2nd generation
	iPad3Gen,			// iPad 3rd generation
	iPad4Gen,			// iPad 4th generation
	iPad5Gen,			// iPad 5th generation
	iPadUnknown,		// Unknown iPad
	iPhone5,			// iPhone 5
	iPhone5s,			// iPhone 5s
	iPhone5c,			// iPhone 5c
	iPhone6,			// iPhone 6
	iPhone6Plus,		// iPhone 6 and 6s Plus
	iPhoneUnknown,		// Unknown iPhone
	AppleTV,			// Apple TV (all version)
	iOSUnknown,			// Unknown iOS device with neither iPhone nor iPod touch nor iPad nor Apple TV
	Other				// Unknown other thing
};
