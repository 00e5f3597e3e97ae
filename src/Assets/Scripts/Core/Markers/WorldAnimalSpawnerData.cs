/*
 * Describes an animal spawn point by its quantity range and allowed genetic traits. It registers
 * itself with WorldAnimalSpawnerHandler on Start and unregisters on destruction.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class WorldAnimalSpawnerData : MonoBehaviour
    {
        public Vector2Int quantityRange;
        public GeneticTraitData[] traitsToUse;

        void Start()
        {
            // This requires the handler to be network-spawned first, because Instance is only set
            // in OnNetworkSpawn.
            WorldAnimalSpawnerHandler.Instance.RegisterSpawner(this);
        }

        void OnDestroy()
        {
            // The handler may already be gone during shutdown, so unregistering is skipped then.
            if (WorldAnimalSpawnerHandler.Instance != null)
            {
                WorldAnimalSpawnerHandler.Instance.UnregisterSpawner(this);
            }
        }
    }
}
