using System;

/// <summary>
/// Hooks around the Chartboost ads: CustomUnPauseAction runs when an ad closes and the game
/// resumes, for views that must stay paused behind it.
/// </summary>
public static class CBWrapper
{
    public static Action CustomUnPauseAction;

    internal static void OnAdClosed()
    {
        if (CustomUnPauseAction != null)
        {
            CustomUnPauseAction();
        }
    }
}
