using System.IO;
using UnityEngine;

/// <summary>
/// Device and build information.
/// </summary>
public static class Utils
{
    /// <summary>
    /// Free space, in megabytes, on the drive that holds the save data.
    /// </summary>
    public static long GetDeviceFreeSpace()
    {
        return new DriveInfo(Path.GetFullPath(Application.persistentDataPath)).AvailableFreeSpace / (1024 * 1024);
    }

    public static string GetVersionLabelString()
    {
        return Application.version;
    }
}
