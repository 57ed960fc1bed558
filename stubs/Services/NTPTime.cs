// Stand-in for the NTP internet-time client (no network here): it answers with this machine's clock, in GMT.
using System;

public static class NTPTime
{
    /// <summary>
    /// Asks for the internet time; onReceived gets it (GMT). onTimeout is called instead when no
    /// answer comes within timeoutMilliseconds, which cannot happen with the local clock.
    /// </summary>
    public static void RequestInternetTime(Action<DateTime> onReceived, Action onTimeout = null, double timeoutMilliseconds = 5000d)
    {
        if (onReceived != null)
        {
            onReceived(DateTime.UtcNow);
        }
    }
}
