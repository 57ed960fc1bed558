using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using TelraTia.Extensions;
using TelraTia.Extensions.CustomTelemetry;
using TouchScript;
using System;
using Speedy.Atlas;
using System.ComponentModel;
using JalriZa.Extensions;


/// <summary>
/// Container class for static generic functions for anything that isn't specific to a specific view
/// </summary>
public class GenericFunctions {

	/// <summary>
	/// Key of the remote resource that GetConfigurationArrayList reads configuration overrides
	/// from.
	/// </summary>
	const string CONFIGURATION_FILE_KEY = "Configurations";
	const string GO_TO_GAME_FLOW_KEY = "GO_TO_GAME_SCENE";
	const string DAILY_REWARD_INTERVAL_MINUTES_KEY = "Daily_RewardIntervalMinutes";
	const float DAILY_REWARD_INTERVAL_DEFAULT_MINUTES = 1440;
	const float MIN_TO_SEC_CONVERSION = 60;
	const float HOUR_TO_SEC_CONVERSION = 3600;
	const float DAY_TO_SEC_CONVERSION = 86400;


	/// <summary>
	/// Shows a message box with some basic options
	/// </summary>
	/// <param name="message">The message to show</param>
	/// <param name="confirmText">The text for the confirmation button.  <b>Leave as <c>null</c> to hide the button. (default: null)</b></param>
	/// <param name="cancelText">The text for the cancellation button.  <b>Leave as <c>null</c> to hide the button. (default: null)</b></param>
	/// <param name="title">The title of the message box.  <b>Leave as <c>null</c> to exclude the title. (default: null)</b></param>
	/// <param name="confirmAction">A callback to call when the confirmation button is pressed.  <b>Leave as <c>null</c> to perform no action. (default: null)</b></param>
	/// <param name="closeAction">A callback to call when the message box is closed.  <b>Leave as <c>null</c> to perform no action. (default: null)</b></param>
	public static void ShowMessageBox(string message, string confirmText = null, string cancelText = null, string title = null, Action confirmAction = null, Action closeAction = null)
    {
        JalriZa.Extensions.PopupExtensions.ShowMessageBox(message, confirmText, cancelText, title, confirmAction, closeAction);
    }

    /// <summary>
    /// Converts an array of strings to a comma separated string
    /// </summary>
    /// <param name="stringArray">The array of strings to convert</param>
    /// <returns>The comma separated string value</returns>
    /// <seealso cref="ConvertStringToStringArray"/>
    public static string ConvertStringArrayToString(string[] stringArray)
    {
        // Every element gets a trailing comma, so {"a","b"} becomes "a,b," and null or empty input
        // gives an empty string. ConvertStringToStringArray drops the empty last entry, so the two
        // round-trip.
        string stringValue = string.Empty;

        if (stringArray != null)
        {
            for (int i = 0; i < stringArray.Length; i++)
            {
                stringValue += stringArray[i] + ",";
            }
        }

        return stringValue;
    }

    /// <summary>
    /// Converts a comma separated string to an array of strings
    /// </summary>
    /// <param name="stringValue">The comma separated string value to convert</param>
    /// <returns></returns>
    /// <seealso cref="ConvertStringArrayToString"/>
    public static string[] ConvertStringToStringArray(string stringValue)
    {
        // RemoveEmptyEntries drops trailing and doubled commas, so "a,,b," gives {"a","b"}.
        // Entries are not trimmed, and a null argument throws here.
        string[] stringArray = stringValue.Split(new char[]{','}, System.StringSplitOptions.RemoveEmptyEntries); ;       

        return stringArray;
    }

    /// <summary>
    /// Helper to deal with different values and split on "," from resource mgr
    /// </summary>
    /// <returns></returns>
    public static ArrayList GetConfigurationArrayList(string key, ArrayList defaultValue = null)
    {
        ArrayList returnValues = defaultValue;
        // The local configuration value is the fallback, and it in turn falls back to
        // defaultValue.
        object value = ConfigurationManager.Instance.GetObjectValue(key, defaultValue);

        // The remote value overrides the local one only when the SDK is initialised and user
        // resources exist. The resource manager is passed the local value as its own default.
        if (SwrveComponent.Instance.SDK.Initialised && (object)SwrveComponent.Instance.SDK.ResourceManager.UserResources != null)
            value = SwrveComponent.Instance.SDK.ResourceManager.GetResourceAttribute<object>(CONFIGURATION_FILE_KEY, key, value);

        // An ArrayList is used as is. A string is split and typed per entry. Any other type, or
        // null, returns defaultValue.
        if (value is ArrayList)
            returnValues = value as ArrayList;
        else if (value is string)
        {
            // Split on ","
            returnValues = new ArrayList();
            string[] values = value.ToString().Split(new string[]{ "," }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < values.Length; ++i)
            {
                string val = values[i].Trim();
                int intVal = 0;

                // Types are tried from narrowest to widest: "3" becomes int 3, "1.5" float 1.5,
                // "true" bool, anything else stays a trimmed string.
                if (int.TryParse(val, out intVal))
                    returnValues.Add(intVal);
                else
                {
                    float floatVal = 0f;

                    if (float.TryParse(val, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out floatVal))
                        returnValues.Add(floatVal);
                    else
                    {
                        bool boolVal = false;

                        if (bool.TryParse(val, out boolVal))
                            returnValues.Add(boolVal);
                        else
                            returnValues.Add(val);
                    }
                }
            }                
        }

        return returnValues;
    }

    /// <summary>
    /// Builds a cubic Bezier from two or three nodes. With two, the apex sits above their midpoint
    /// at the first node's height plus apexHeight. With three, the middle node is the apex.
    /// </summary>
    public static void GenerateFourPointBezier(BezierPath bezier, List<Vector3> nodes, float apexHeight = 0, Space space = Space.Self)
    {
        // Check the nodes list
        if (nodes.Count < 2)
            return;

        // Any other node count leaves the curve untouched.
        if (nodes.Count > 3)
            return;

        // Cache the bezier position
        Vector3 worldPosition = Vector3.zero;

        // In world space the points are stored relative to the bezier's transform, so its position
        // is subtracted from each point.
        if (space == Space.World)
            worldPosition = bezier.transform.position;

        // Create new points for the new bezier curve
        Vector3 p1 = nodes[0];
        Vector3 p2 = Vector3.zero;
        Vector3 p3 = Vector3.zero;
        Vector3 p4 = Vector3.zero;
        Vector3 apex = Vector3.zero;

        // Do we have two or three nodes?
        if (nodes.Count == 2)
        {
            p4 = nodes[1];
            apex = new Vector3((nodes[0].x + nodes[1].x) / 2.0f, nodes[0].y + apexHeight, (nodes[0].z + nodes[1].z) / 2.0f);
        }
        else
        {
            p4 = nodes[2];
            apex = nodes[1];
        }

        // Control points two thirds of the way toward the apex turn the apex into a quadratic
        // curve raised to cubic form. The curve passes near the apex but not through it.
        p2 = p1 + (2.0f / 3.0f) * (apex - p1);
        p3 = p4 + (2.0f / 3.0f) * (apex - p4);

        // Set the points
        bezier.Points[0] = p1 - worldPosition;
        bezier.Points[1] = p2 - worldPosition;
        bezier.Points[2] = p3 - worldPosition;
        // The first four points are written by index, so the path must already hold at least four
        // points.
        bezier.Points[3] = p4 - worldPosition;

        // Remove the extra points
        bezier.Points.RemoveRange(4, bezier.Points.Count - 4);

		// Recomputed after the points change so the cached length matches the new curve.
		bezier.UpdateLength();
    }

    /// <summary>
    /// A simple coroutine that will run a callback after a specified delay
    /// </summary>
    /// <param name="delay">The delay before the callback is invoked</param>
    /// <param name="callback">The action to invoke after the delay</param>
    public static IEnumerator DelayedCallback(float delay, Action callback)
    {
        yield return new WaitForSeconds(delay);

        if (callback != null)
            callback();
    }

    /// <summary>
    /// A simple coroutine that will run whenever the next frame occurs
    /// </summary>
    public static IEnumerator YieldCallback(Action callback)
    {
        // Yielding null resumes after one frame.
        yield return null;

        if (callback != null)
            callback();
    }

    /// <summary>
    /// Resets everything in the game back to it's template state
    /// </summary>
    public static void ResetGame()
    {
        // Resets save data, stable, achievements, statistics and trophies before the confirmation
        // appears, so the popup reflects a completed reset.
        SaveManager.Instance.ResetGame();
        SaveManager.Instance.ResetStable();
        AchievementManager.Instance.Reset();
        TrophySystem.GameStatistics.Instance.ResetAll();
        TrophySystem.TrophyManager.Instance.ResetAll();

        string message = LocalizationManager.Instance.GetLocalizedOrDefaultString("RESET_ALL_COMPLETE", "RESET_ALL_COMPLETE");

        // The game flow is only triggered when the popup closes, so the player has to dismiss the
        // message first.
        JalriZa.Extensions.PopupExtensions.ShowMessageBox(message, null, null, null, null, delegate { FlowManager.Instance.TriggerAction(GO_TO_GAME_FLOW_KEY, null, null, LoadSceneMode.Additive); });
    }

    /// <summary>
    /// Shows a reward ad on the interstitial screen, and "reloads" the ad so it can be shown again
    /// </summary>
    /// <param name="location">The interstitial location string</param>
    /// <param name="reward">The reward given for viewing the ad</param>
    /// <param name="locationPrefix">The prefix to add to the action name + triggered name</param>
    public static void ShowRewardAd(string location, float reward = 0, string locationPrefix = "")
    {
        // The event is logged before the ad is shown, so a click is recorded even if the ad then
        // fails.
        string rewardAdTrackingTriggeredName = "ADIMPRESSION.REWARD." + location + ".CLICKED";
        TelemetryEvent adImpressionEvent = new TelemetryEvent(rewardAdTrackingTriggeredName);
        adImpressionEvent.AddParameter ("view", FlowManager.Instance.CurrentView.name);
		adImpressionEvent.AddParameter ("custom", "True");
        LandanoTelemetryWrapper.Instance.LogEvent(adImpressionEvent, true);

        AdvertisementHelper.ShowInterstitial(location, reward, locationPrefix);
    }

    /// <summary>
    /// Divides the hue range into numColorRamps equal slots and takes the middle of slot index,
    /// stepping from red downward. Example: 4 ramps, index 1 gives 1 - (0.25 + 0.125) = 0.625.
    /// numColorRamps must be above zero.
    /// </summary>
    public static Color GetMultiColorRampColor(int index, int numColorRamps)
    {
        // Shift the hue of the color based on the index
		// Base hue = 1.0f(red) - 0.0f(red).
		// Each index gets a range of [0, colorRampDivisorAmount]
		// Each color will be the middle number in the range so that hues do not overlap
		float hue = 1.0f - Mathf.Clamp01(index/(float)numColorRamps + 1.0f/numColorRamps/2.0f);
    	return new Color(hue, 1.0f, 1.0f, 1.0f);
    }

    /// <summary>
    /// Hides or unhides a set of GameObjects primarily used for setting the viewable state of the Main Menu depending on the current use state
    /// </summary>
    /// <param name="uiElements">The list of GameObject elements that contain UI elements</param>
    /// <param name="enableColliders">True if we need to show the elements in game elements</param>
    /// <param name="fadeTime">The time to fade up the UI elements</param>
    /// <param name="immediate">Whether or not to display immediately (ignore the default time)</param>
    public static IEnumerator DisplayUI(List<GameObject> uiElements, bool enableColliders, float fadeTime, bool immediate = false, List<string> layersToIgnore = null, List<string> tagsToIgnore = null)
    {
        List<Renderer> renderers = new List<Renderer>();

        foreach (GameObject uiElement in uiElements)
        {
            if (uiElement == null)
                continue;

            // Search for collider on the children and enabled them
            foreach (Collider collider in uiElement.GetComponentsInChildren<Collider>(true))
                collider.enabled = enableColliders;

            foreach (Collider2D collider2D in uiElement.GetComponentsInChildren<Collider2D>(true))
                collider2D.enabled = enableColliders;

            // Null ignore lists are replaced by empty lists once, and these are reused for the
            // rest of the elements.
            if (layersToIgnore == null) 
                layersToIgnore = new List<string>();

            if (tagsToIgnore == null)
                tagsToIgnore = new List<string>();

            // Search for renderers, excluding the ones with the excluded layers or tags
            foreach (Renderer renderer in uiElement.GetComponentsInChildren<Renderer>(true))
            {
                // A renderer is excluded if its layer name or tag is listed. Colliders are toggled
                // regardless of these lists.
                if (!layersToIgnore.Contains(LayerMask.LayerToName(renderer.gameObject.layer)) && !tagsToIgnore.Contains(renderer.tag))
                {
                    renderers.Add(renderer);
                }
            }
        }       

        float time = immediate ? 0 : fadeTime;
        // enableColliders also selects the direction of the fade: in when true, out when false.
        float targetAlpha = enableColliders ? 1 : 0;

        yield return renderers.FadeRenderer(targetAlpha, time);
    }    

    /// <summary>
    /// Calculates the vector distance between the boundingbox and the GameObject's collider (either 2D or 3D)
    /// </summary>
    /// <param name="clampmingObject">The GameObject requiring the clamped position</param>
    /// <param name="boundingBox">The containing box for the element</param>
    /// <returns>The distance vector that should be subtracted from the GameObject's position</returns>
    public static Vector3 ClampObjectPosition(GameObject clampmingObject, Collider2D boundingBox)
    {
        Collider collider = clampmingObject.GetComponentInChildren<Collider>();
        Collider2D collider2d = clampmingObject.GetComponentInChildren<Collider2D>();
        Vector3 distance = Vector3.zero;

        // A 3D collider takes precedence over a 2D one. Only the X and Y of the bounds centre are
        // clamped, and Z stays zero.
        if (collider2d != null || collider != null)
        {
            // Get Bounds
            Bounds bounds = collider != null ? collider.bounds : collider2d.bounds;

            // Clamp the bounds of the items
            if (bounds.center.y > boundingBox.bounds.max.y)
            {
                // The result is negative when the centre lies above the box and positive when it
                // lies below, so it is the offset that brings the centre onto the nearest edge.
                distance.y = boundingBox.bounds.max.y - bounds.center.y;
            }
            else if (bounds.center.y < boundingBox.bounds.min.y)
            {
                distance.y = boundingBox.bounds.min.y - bounds.center.y;
            }

            if (bounds.center.x > boundingBox.bounds.max.x)
            {
                distance.x = boundingBox.bounds.max.x - bounds.center.x;
            }
            else if (bounds.center.x < boundingBox.bounds.min.x)
            {
                distance.x = boundingBox.bounds.min.x - bounds.center.x;
            }
        }

        return distance;
    }   

    /// <summary>
    /// Checks the device if the device has less than 5mb of free space
    /// </summary>
    /// <returns><c>true</c>, if device full was ised, <c>false</c> otherwise.</returns>
	public static bool IsDeviceFull()
	{
        // The threshold of 5 is in the units Utils.GetDeviceFreeSpace returns.
        return Utils.GetDeviceFreeSpace() <= 5;
	}

    /// <summary>
    /// Increments the daily reward by a minutes amount (default 24 hours).
    /// </summary>
    /// <param name="currentTime">Current time. This is the base time you want to add to.</param>
    public static void IncrementDailyRewardTime(DateTime currentTime)
    {
        // Falls back to 1440 minutes, which is 24 hours, when the key is absent.
        double minutes = ConfigurationManager.Instance.GetFloatValue(DAILY_REWARD_INTERVAL_MINUTES_KEY, DAILY_REWARD_INTERVAL_DEFAULT_MINUTES);

        // Increment the next daily reward time
        currentTime = currentTime.AddMinutes(minutes);
        // The new time is saved directly. The parameter is only the base time, and the caller's
        // value is unchanged.
        SaveManager.Instance.NextDailyRewardTime = currentTime;
    }

    public static string GetFormattedTime(float timeInSeconds, bool forceDoubleDigit = true, bool alwaysShowSeconds = false)
    {
        int days = Mathf.FloorToInt(timeInSeconds / DAY_TO_SEC_CONVERSION);
        // hours is a total, not the remainder after whole days. Days are returned first, so hours
        // is only used when it is below 24.
        int hours = Mathf.FloorToInt(timeInSeconds / HOUR_TO_SEC_CONVERSION);
        int minute = Mathf.FloorToInt((timeInSeconds % HOUR_TO_SEC_CONVERSION) / MIN_TO_SEC_CONVERSION);
        int seconds = Mathf.FloorToInt(timeInSeconds % MIN_TO_SEC_CONVERSION);

        // Day count
        if (days > 0)
        {
            // From one day up only whole days are shown. Example: 90000 s gives "1 d".
            return days.ToString() + " d";
        }
        // Hour count
        else if (hours > 0)
        {
            // Example: 3725 s gives "1:02", or "1:02:05" when alwaysShowSeconds is set.
            string formattedTime = hours.ToString() + ":" + minute.ToString("00");

            if (alwaysShowSeconds)
            {
                formattedTime = formattedTime + ":" + seconds.ToString("00");
            }
            
            return formattedTime;
        }
        // Force double minimum digit on minutes
        else if (forceDoubleDigit)
        {
            return minute.ToString("00") + ":" + seconds.ToString("00");
        }
        // Display only one digit for minutes
        else
        {
            // Example: 65 s gives "1:05" here, or "01:05" when forceDoubleDigit is set.
            return minute.ToString("0") + ":" + seconds.ToString("00");
        }
    }
}
