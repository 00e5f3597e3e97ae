// Stand-in for UnityEngine.Logger (Unity engine): filters log messages by type and hands them to the host's log (StandIn.Engine).
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Logger
    {
        internal Logger()
        {
        }

        public LogType filterLogType { get; set; } = LogType.Log;

        internal bool IsLogTypeAllowed(LogType logType)
        {
            if (logType == LogType.Exception)
            {
                return true;
            }
            return filterLogType != LogType.Exception && logType <= filterLogType;
        }

        internal void Write(LogType logType, object message)
        {
            if (IsLogTypeAllowed(logType))
            {
                Engine.WriteLog(logType, message == null ? "Null" : message.ToString());
            }
        }
    }
}
