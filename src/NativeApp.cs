using UnityEngine;

/// <summary>
/// Bridge to the native app: native callbacks are sent to the listener, the screen that is in
/// front.
/// </summary>
public static class NativeApp
{
    public static MonoBehaviour Listener { get; private set; }

    public static void SetListener(MonoBehaviour listener)
    {
        Listener = listener;
    }
}
