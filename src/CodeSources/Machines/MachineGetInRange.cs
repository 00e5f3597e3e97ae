/*
 * Finds each distinct spawned networked group within a sphere around this object and passes its
 * game object and group to a callback. The collider buffer, the set used to remove duplicates and
 * the layer mask are static, so every instance shares them, and the callback runs while the set is
 * being filled.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace SpaceCraft
{
    public class MachineGetInRange : MonoBehaviour
    {
        public void GetGroupsInRange(float range, Action<GameObject, Group> result)
        {
            _castGoBuffer.Clear();
            if (_ignoreMask == 0)
            {
                // Computed once, on first use, as every layer except the common ignored and water
                // layers; 0 marks the mask as not yet built.
                _ignoreMask = ~LayerMask.GetMask(GameConfig.commonIgnoredAndWater);
            }
            var count = Physics.OverlapSphereNonAlloc(transform.position, range, _castBuffer, _ignoreMask);
            // A full buffer may mean hits were cut off, so the buffer doubles and the query
            // repeats until the count is below capacity; for example, 1024 hits grows the buffer
            // to 2048 and recasts.
            while(count >= _bufferSize)
            {
                _bufferSize *= 2;
                Array.Resize(ref _castBuffer, _bufferSize);
                _castGoBuffer.EnsureCapacity(_bufferSize);
                count = Physics.OverlapSphereNonAlloc(transform.position, range, _castBuffer, _ignoreMask);
            }

            for (int i = 0; i < count; i++)
            {
                if (_castBuffer[i] == null || _castBuffer[i].gameObject == null)
                {
                    continue;
                }
                GroupNetworkBase networkBase = _castBuffer[i].gameObject.GetComponentInParent<GroupNetworkBase>();
                // Colliders without a spawned parent network group, or whose group hash is still
                // the default, are skipped.
                if (networkBase == null || networkBase.IsSpawned == false || networkBase.GetGroupHash() == default || networkBase.gameObject == null)
                {
                    continue;
                }
                var go = networkBase.gameObject;
                var group = networkBase.GetGroup();
                // HashSet.Add returns false for another collider of the same object, so each group
                // is reported only once.
                if (group != null && _castGoBuffer.Add(go) && result != null)
                {
                    result(go, group);
                }
            }
        }
        
        private static int _bufferSize = 1024;
        private static Collider[] _castBuffer = new Collider[_bufferSize];
        private static HashSet<GameObject> _castGoBuffer = new HashSet<GameObject>(_bufferSize);
        private static int _ignoreMask = 0;
    }
}
