// Stand-in for the company's data server (no network here): it serves the default data files that ship in Resources.
public static class DataServer
{
    /// <summary>
    /// The server's copy of the data file at the given Resources path; null when it has none.
    /// </summary>
    public static string Fetch(string path)
    {
        UnityEngine.TextAsset served = UnityEngine.Resources.Load<UnityEngine.TextAsset>(path);
        return served != null ? served.text : null;
    }
}
