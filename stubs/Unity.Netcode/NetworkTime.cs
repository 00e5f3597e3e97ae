// Stand-in for Unity.Netcode.NetworkTime (Netcode for GameObjects): the session's time in seconds.
namespace Unity.Netcode
{
    public struct NetworkTime
    {
        private readonly double _time;

        internal NetworkTime(double time)
        {
            _time = time;
        }

        public double Time => _time;
    }
}
