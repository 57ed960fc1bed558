// Stand-in for the platform store app (Google Play / App Store) that shows the game's page: opening a page only records the app id and logs it.
using System.Collections.Generic;

public static class StorePage
{
    private static readonly List<string> m_Opened = new List<string>();

    /// <summary>
    /// The app ids whose store page was opened, oldest first.
    /// </summary>
    public static IList<string> Opened
    {
        get { return m_Opened.AsReadOnly(); }
    }

    public static void Open(string appId)
    {
        m_Opened.Add(appId);
        UnityEngine.Debug.Log("Store page: " + appId);
    }

    public static void Reset()
    {
        m_Opened.Clear();
    }
}
