// Stand-in for Unity's Application, Screen and SystemInfo (the engine is not rebuilt): a mobile device as seen by the game.
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum RuntimePlatform
    {
        Android = 11
    }

    public enum SystemLanguage
    {
        English = 10
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        public static bool isPlaying
        {
            // Always true here; in Unity it is false in the editor outside play mode.
            get { return true; }
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static string version
        {
            get { return StandIn.Player.BundleVersion; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.English; }
        }

        public static NetworkReachability internetReachability
        {
            // Without a Player value, the fallback gives only NotReachable or LAN, never Unity's
            // carrier-data reachability, which this enum also lacks.
            get { return Player.InternetReachability ?? (System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable); }
        }

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(Player.DataPath);
                return Player.DataPath;
            }
        }
    }

    public static class Screen
    {
        internal static int m_Width = 1920;
        internal static int m_Height = 1080;

        public static int width
        {
            get { return m_Width; }
        }

        public static int height
        {
            get { return m_Height; }
        }

        public static float dpi
        {
            get { return 320f; }
        }
    }

    public static class SystemInfo
    {
        public static bool supportsImageEffects
        {
            get { return true; }
        }
    }
}
