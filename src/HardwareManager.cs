using UnityEngine;

/// <summary>
/// Facts about the device the game runs on.
/// </summary>
public class HardwareManager
{
    /// <summary>
    /// Diagonal of a 9.7 inch tablet, assumed when the screen density is unknown.
    /// </summary>
    private const float DEFAULT_SCREEN_SIZE = 9.7f;

    private static HardwareManager m_Instance;

    public static HardwareManager Instance
    {
        get { return m_Instance ?? (m_Instance = new HardwareManager()); }
    }

    /// <summary>
    /// Diagonal of the screen, in inches.
    /// </summary>
    public float GetDeviceScreenSize()
    {
        if (Screen.dpi <= 0f)
        {
            return DEFAULT_SCREEN_SIZE;
        }

        return Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / Screen.dpi;
    }
}
