// Stand-in for Unity.Netcode.NetworkList<T> (Netcode for GameObjects): a list kept by a NetworkBehaviour that raises OnListChanged on each change.
using System.Collections.Generic;

namespace Unity.Netcode
{
    public class NetworkList<T> : NetworkVariableBase where T : unmanaged, System.IEquatable<T>
    {
        public delegate void OnListChangedDelegate(NetworkListEvent<T> changeEvent);

        public event OnListChangedDelegate OnListChanged;

        private readonly List<T> _list = new List<T>();

        public NetworkList(IEnumerable<T> values = default,
            NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server)
            : base(readPerm, writePerm)
        {
            if (values != null)
            {
                _list.AddRange(values);
            }
        }

        public int Count => _list.Count;

        public T this[int index]
        {
            get => _list[index];
            set
            {
                T previousValue = _list[index];
                CheckLocalWrite();
                _list[index] = value;
                Raise(NetworkListEvent<T>.EventType.Value, value, previousValue, index);
            }
        }

        public List<T>.Enumerator GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        public void Add(T item)
        {
            CheckLocalWrite();
            _list.Add(item);
            Raise(NetworkListEvent<T>.EventType.Add, item, default, _list.Count - 1);
        }

        public bool Remove(T item)
        {
            int index = _list.IndexOf(item);
            if (index < 0)
            {
                return false;
            }
            CheckLocalWrite();
            _list.RemoveAt(index);
            Raise(NetworkListEvent<T>.EventType.Remove, item, default, index);
            return true;
        }

        public void RemoveAt(int index)
        {
            CheckLocalWrite();
            T value = _list[index];
            _list.RemoveAt(index);
            Raise(NetworkListEvent<T>.EventType.RemoveAt, value, default, index);
        }

        public void Clear()
        {
            CheckLocalWrite();
            _list.Clear();
            Raise(NetworkListEvent<T>.EventType.Clear, default, default, 0);
        }

        public bool Contains(T item)
        {
            return _list.Contains(item);
        }

        public int IndexOf(T item)
        {
            return _list.IndexOf(item);
        }

        private void Raise(NetworkListEvent<T>.EventType type, T value, T previousValue, int index)
        {
            SetDirty(true);
            OnListChanged?.Invoke(new NetworkListEvent<T>
            {
                Type = type,
                Value = value,
                PreviousValue = previousValue,
                Index = index
            });
        }

        public override void WriteField(FastBufferWriter writer)
        {
            writer.WriteValueSafe(_list.Count);
            foreach (T item in _list)
            {
                writer.WriteValueSafe(item);
            }
        }

        public override void ReadField(FastBufferReader reader)
        {
            _list.Clear();
            reader.ReadValueSafe(out int count);
            for (int i = 0; i < count; i++)
            {
                reader.ReadValueSafe(out T item);
                _list.Add(item);
            }
        }

        public override void WriteDelta(FastBufferWriter writer)
        {
            WriteField(writer);
        }

        public override void ReadDelta(FastBufferReader reader, bool keepDirtyDelta)
        {
            ReadField(reader);
            if (keepDirtyDelta)
            {
                SetDirty(true);
            }
            Raise(NetworkListEvent<T>.EventType.Full, default, default, 0);
        }
    }
}
