// Stand-in for the ad networks behind the game's ads (Chartboost, MoPub, Vungle): there is never an ad to show; requests are only recorded and logged.
using System;
using System.Collections.Generic;

public static class AdNetwork
{
    private static readonly List<string> s_Requests = new List<string>();

    /// <summary>
    /// Every request, oldest first: "CACHE location" or "SHOW location".
    /// </summary>
    public static IList<string> Requests
    {
        get { return s_Requests.AsReadOnly(); }
    }

    /// <summary>
    /// Whether an ad is loaded for the location: never here.
    /// </summary>
    public static bool HasAd(string location)
    {
        return false;
    }

    /// <summary>
    /// Asks the network to load an ad for the location.
    /// </summary>
    public static void Cache(string location)
    {
        s_Requests.Add("CACHE " + location);
    }

    /// <summary>
    /// Shows the location's ad; onClosed(watchedToEnd) would run when it closes. False when there
    /// is no ad, which is always the case here.
    /// </summary>
    public static bool Show(string location, Action<bool> onClosed)
    {
        s_Requests.Add("SHOW " + location);
        UnityEngine.Debug.Log("Ad network: no ad to show for " + location);
        return false;
    }

    public static void Reset()
    {
        s_Requests.Clear();
    }
}
