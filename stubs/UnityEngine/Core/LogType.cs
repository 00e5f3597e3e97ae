// Stand-in for UnityEngine.LogType (Unity engine): severity of a log message.
namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }
}
