// Stand-in for Unity.Netcode.NetworkVariable<T> (Netcode for GameObjects): holds a value and raises OnValueChanged when it really changes.
namespace Unity.Netcode
{
    public class NetworkVariable<T> : NetworkVariableBase
    {
        public delegate void OnValueChangedDelegate(T previousValue, T newValue);

        public OnValueChangedDelegate OnValueChanged;

        private T _internalValue;

        public NetworkVariable(T value = default,
            NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server)
            : base(readPerm, writePerm)
        {
            _internalValue = value;
        }

        public virtual T Value
        {
            get => _internalValue;
            set
            {
                if (NetworkVariableSerialization<T>.AreEqual(_internalValue, value))
                {
                    return;
                }
                CheckLocalWrite();
                Set(value);
            }
        }

        private void Set(T value)
        {
            T previousValue = _internalValue;
            _internalValue = value;
            SetDirty(true);
            OnValueChanged?.Invoke(previousValue, _internalValue);
        }

        public override void WriteField(FastBufferWriter writer)
        {
            NetworkVariableSerialization<T>.Write(writer, _internalValue);
        }

        public override void ReadField(FastBufferReader reader)
        {
            NetworkVariableSerialization<T>.Read(reader, out _internalValue);
        }

        public override void WriteDelta(FastBufferWriter writer)
        {
            WriteField(writer);
        }

        public override void ReadDelta(FastBufferReader reader, bool keepDirtyDelta)
        {
            T previousValue = _internalValue;
            NetworkVariableSerialization<T>.Read(reader, out _internalValue);
            if (keepDirtyDelta)
            {
                SetDirty(true);
            }
            if (!NetworkVariableSerialization<T>.AreEqual(previousValue, _internalValue))
            {
                OnValueChanged?.Invoke(previousValue, _internalValue);
            }
        }
    }
}
