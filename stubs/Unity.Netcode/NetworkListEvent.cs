// Stand-in for Unity.Netcode.NetworkListEvent<T> (Netcode for GameObjects): one change of a NetworkList.
namespace Unity.Netcode
{
    public struct NetworkListEvent<T>
    {
        public enum EventType : byte
        {
            Add,
            Insert,
            Remove,
            RemoveAt,
            Value,
            Clear,
            Full
        }

        public EventType Type;

        public T Value;

        public T PreviousValue;

        public int Index;
    }
}
