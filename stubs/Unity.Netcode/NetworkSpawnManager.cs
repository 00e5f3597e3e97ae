// Stand-in for Unity.Netcode.NetworkSpawnManager (Netcode for GameObjects): the spawned objects of a session, by id.
using System.Collections.Generic;

namespace Unity.Netcode
{
    public class NetworkSpawnManager
    {
        private ulong _nextNetworkObjectId = 1;

        public readonly Dictionary<ulong, NetworkObject> SpawnedObjects = new Dictionary<ulong, NetworkObject>();

        internal ulong Register(NetworkObject networkObject)
        {
            // Ids here only count up and are never given out again, while Netcode can recycle
            // released ids after a delay.
            ulong id = _nextNetworkObjectId++;
            SpawnedObjects[id] = networkObject;
            return id;
        }

        internal void Unregister(NetworkObject networkObject)
        {
            if (SpawnedObjects.TryGetValue(networkObject.NetworkObjectId, out NetworkObject registered) && ReferenceEquals(registered, networkObject))
            {
                SpawnedObjects.Remove(networkObject.NetworkObjectId);
            }
        }
    }
}
