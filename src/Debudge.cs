using UnityEngine;

/// <summary>
/// The company's debug logger.
/// </summary>
public static class Debudge
{
    public static void LogError(string message)
    {
        Debug.LogError(message);
    }
}
