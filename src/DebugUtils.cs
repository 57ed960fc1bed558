using UnityEngine;

/// <summary>
/// Development checks.
/// </summary>
public static class DebugUtils
{
    /// <summary>
    /// Logs message as an error when condition is false.
    /// </summary>
    public static void Assert(bool condition, string message)
    {
        if (!condition)
        {
            Debug.LogError("Assertion failed: " + message);
        }
    }
}
