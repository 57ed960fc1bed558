// Stand-in for Unity's Debug (the engine is not rebuilt): every log goes to Application.logMessageReceived; nothing is printed here.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Send(message, LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Send(message, LogType.Warning);
        }

        public static void LogError(object message)
        {
            Send(message, LogType.Error);
        }

        public static void LogException(Exception exception)
        {
            LogException(exception, null);
        }

        public static void LogException(Exception exception, Object context)
        {
            Application.RaiseLog(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }

        private static void Send(object message, LogType type)
        {
            Application.RaiseLog(message == null ? "Null" : message.ToString(), new StackTrace(2, false).ToString(), type);
        }
    }
}
