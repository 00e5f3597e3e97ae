// Stand-in for UnityEngine.WaitForSecondsRealtime (Unity engine): a coroutine waits this many seconds of unscaled time (the loop's clock, not the wall clock).
namespace UnityEngine
{
    public class WaitForSecondsRealtime
    {
        internal readonly float _seconds;

        public WaitForSecondsRealtime(float time)
        {
            _seconds = time;
        }
    }
}
