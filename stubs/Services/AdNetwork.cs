// Stand-in for the ad networks behind the game's ads (Chartboost, MoPub, Vungle): no ad is ever loaded unless a test's own Load call loads one for a location; shown, that ad plays to the end and is used up. Requests are recorded and logged.
using System;
using System.Collections.Generic;

public static class AdNetwork
{
    private static readonly List<string> s_Requests = new List<string>();
    private static readonly HashSet<string> s_Loaded = new HashSet<string>();

    /// <summary>
    /// Every request, oldest first: "CACHE location" or "SHOW location".
    /// </summary>
    public static IList<string> Requests
    {
        get { return s_Requests.AsReadOnly(); }
    }

    /// <summary>
    /// Whether an ad is loaded for the location: only after a test's Load.
    /// </summary>
    public static bool HasAd(string location)
    {
        return s_Loaded.Contains(location);
    }

    /// <summary>
    /// Asks the network to load an ad for the location.
    /// </summary>
    public static void Cache(string location)
    {
        s_Requests.Add("CACHE " + location);
    }

    /// <summary>
    /// Shows the location's ad: a loaded one plays to the end and is used up, and onClosed(true)
    /// runs. False when there is no ad.
    /// </summary>
    public static bool Show(string location, Action<bool> onClosed)
    {
        s_Requests.Add("SHOW " + location);

        if (!s_Loaded.Remove(location))
        {
            UnityEngine.Debug.Log("Ad network: no ad to show for " + location);
            return false;
        }

        UnityEngine.Debug.Log("Ad network: the ad for " + location + " was watched to the end");
        onClosed(true);
        return true;
    }

    /// <summary>
    /// For tests: loads an ad for the location, as the network would once one is served.
    /// </summary>
    public static void Load(string location)
    {
        s_Loaded.Add(location);
    }

    /// <summary>
    /// For tests: forgets the requests and the loaded ads.
    /// </summary>
    public static void Reset()
    {
        s_Requests.Clear();
        s_Loaded.Clear();
    }
}
