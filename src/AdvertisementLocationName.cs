/*
 * Groups constant strings that serve as advertisement location names, such as "MainMenu" or
 * "Reward"; the class is static and holds no state, so callers read the constants directly.
 */
using UnityEngine;
using System.Security.Cryptography;

public static class AdvertisementLocationName
{
    public const string INTRO_VIDEO = "IntroVideo";
	public const string LAUNCH      = "Launch"; 
    public const string MAIN_MENU   = "MainMenu"; 
    public const string HOME_BUTTON = "HomeButton"; 
    public const string IN_GAME     = "InGame"; 
    public const string PARENT      = "Parent"; 
    public const string PAYOFF      = "Payoff";
    public const string ACTIVITY   = "Activity";
    public const string MOREAPPS    = "MoreApps";
    public const string REWARD    = "Reward";
}
