// Stand-in for UnityEngine.Debug (Unity engine): log messages go through Debug.unityLogger to the host's log; drawing helpers draw nothing.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static Logger unityLogger { get; } = new Logger();

        public static void Log(object message)
        {
            unityLogger.Write(LogType.Log, message);
        }

        /// <summary>
        /// The context object is ignored here; Unity links it to the log entry.
        /// </summary>
        public static void Log(object message, Object context)
        {
            unityLogger.Write(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            unityLogger.Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            unityLogger.Write(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            unityLogger.Write(LogType.Exception, exception);
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }
    }
}
