/// <summary>
/// Keys shared by the first-run flow and the screens it passes through.
/// </summary>
public static class FtuxConstants
{
    /// <summary>
    /// Localisation key of the title of the collected-embers panel at the end of a run.
    /// </summary>
    public const string EMBER_COLLECTING_TITLE_KEY = "EMBERS_COLLECTED";
}
