/*
 * Marks a region with two settings: whether it is a no-larvae zone, and which larvae entries it
 * contributes to a pool. Other code reads them through the getters.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class LarvaeZone : MonoBehaviour
    {
        public bool noLarvaeZone;
        public List<GroupDataItem> larvaesToAddToPool;

        private void Start()
        {
            // The zone's collider moves to the ignore-raycast layer at start, so it does not block
            // raycasts.
            gameObject.layer = LayerMask.NameToLayer(GameConfig.layerIgnoreRaycast);
        }

        public List<GroupDataItem> GetLarvaesToAddToPool()
        {
            return larvaesToAddToPool;
        }

        public bool GetNoLarvaeZone()
        {
            return noLarvaeZone;
        }
    }
}
