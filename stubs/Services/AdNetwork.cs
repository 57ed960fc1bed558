// Stand-in for the ad networks behind the game's ads (Chartboost, MoPub, Vungle): no ad is ever loaded unless a test's own Load call loads one for a location; shown, that ad plays to the end and is used up. Requests are recorded and logged.
using System;
using System.Collections.Generic;

public static class AdNetwork
{
    private static readonly List<string> m_Requests = new List<string>();
    private static readonly HashSet<string> m_Loaded = new HashSet<string>();

    /// <summary>
    /// Every request, oldest first: "CACHE location" or "SHOW location".
    /// </summary>
    public static IList<string> Requests
    {
        get { return m_Requests.AsReadOnly(); }
    }

    /// <summary>
    /// Whether an ad is loaded for the location: only after a test's Load.
    /// </summary>
    public static bool HasAd(string location)
    {
        return m_Loaded.Contains(location);
    }

    /// <summary>
    /// Asks the network to load an ad for the location.
    /// </summary>
    public static void Cache(string location)
    {
        m_Requests.Add("CACHE " + location);
    }

    /// <summary>
    /// Shows the location's ad: a loaded one plays to the end and is used up, and onClosed(true)
    /// runs. False when there is no ad.
    /// </summary>
    public static bool Show(string location, Action<bool> onClosed)
    {
        m_Requests.Add("SHOW " + location);

        if (!m_Loaded.Remove(location))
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
        m_Loaded.Add(location);
    }

    /// <summary>
    /// For tests: forgets the requests and the loaded ads.
    /// </summary>
    public static void Reset()
    {
        m_Requests.Clear();
        m_Loaded.Clear();
    }
}
