// Stand-in for Unity.Netcode.NetworkVariableBase (Netcode for GameObjects): a value kept by a NetworkBehaviour, with its permissions and dirty state.
using System;

namespace Unity.Netcode
{
    public abstract class NetworkVariableBase
    {
        private readonly NetworkVariableReadPermission _readPerm;
        private readonly NetworkVariableWritePermission _writePerm;
        private NetworkBehaviour _networkBehaviour;
        private bool _isDirty;

        protected NetworkVariableBase(NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server)
        {
            _readPerm = readPerm;
            _writePerm = writePerm;
        }

        // Called when the owning behaviour is spawned.
        internal void Initialize(NetworkBehaviour networkBehaviour)
        {
            _networkBehaviour = networkBehaviour;
        }

        public NetworkBehaviour GetBehaviour()
        {
            return _networkBehaviour;
        }

        public virtual void SetDirty(bool isDirty)
        {
            // This stub only stores the flag, while Netcode, on marking a spawned variable dirty,
            // also queues its object so the change is sent on the next network tick.
            _isDirty = isDirty;
        }

        internal bool CanClientWrite(ulong clientId)
        {
            if (_networkBehaviour == null)
            {
                return true;
            }
            return _writePerm == NetworkVariableWritePermission.Server
                ? clientId == NetworkManager.ServerClientId
                : clientId == _networkBehaviour.OwnerClientId;
        }

        // Once spawned on a running session, only the side named by the write permission may change the value.
        internal void CheckLocalWrite()
        {
            if (_networkBehaviour == null)
            {
                return;
            }
            NetworkManager networkManager = _networkBehaviour.NetworkManager;
            if (networkManager != null && networkManager.IsListening && !CanClientWrite(networkManager.LocalClientId))
            {
                throw new InvalidOperationException($"Client {networkManager.LocalClientId} is not allowed to write to this {GetType().Name} (write permission: {_writePerm})");
            }
        }

        public abstract void WriteField(FastBufferWriter writer);

        public abstract void ReadField(FastBufferReader reader);

        public abstract void WriteDelta(FastBufferWriter writer);

        public abstract void ReadDelta(FastBufferReader reader, bool keepDirtyDelta);
    }
}
