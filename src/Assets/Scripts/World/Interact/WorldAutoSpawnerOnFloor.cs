/*
 * Scatters objects on the terrain around this transform once the local player has started. The
 * generator is seeded from the world seed, so the same seed and the same inputs give the same
 * picks and positions. Spawning waits until the registry holds groups of the chosen category. It
 * then appends numberToAutoAdd randomly picked growable objects to toSpawnObjects and makes one
 * placement attempt for each entry. Attempts that do not land on terrain are dropped and not
 * retried.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

namespace SpaceCraft
{
    public class WorldAutoSpawnerOnFloor : MonoBehaviour
    {
        /// <summary>
        /// The largest horizontal distance from this transform at which a spawn is attempted.
        /// </summary>
        public int radius;
        public List<GameObject> toSpawnObjects;
        [Tooltip("If checked, objects will spawn according to the player registeries on certain objects")]
        public DataConfig.ItemCategory categoryToAutoAdd;
        /// <summary>
        /// The number of random picks from the category; the same group can be picked more than
        /// once.
        /// </summary>
        public int numberToAutoAdd;
        public GameObject grownThingsContainer;
        public float size;
        public int tryToShowEveryXSeconds;
        public HideDependingOnTerraStage hideDependingOnTerraStage;

        /// <summary>
        /// Only seeded inside the player-started callback; all draws happen after that.
        /// </summary>
        private Unity.Mathematics.Random _random;
        private void Start()
        {
            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
            {
                uint seed = Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetWorldSeed();
                _random = new Unity.Mathematics.Random(seed);
                StartCoroutine(StartSpawning());
                if (hideDependingOnTerraStage != null)
                {
                    StartCoroutine(hideDependingOnTerraStage.TryToHide(tryToShowEveryXSeconds, true));
                }
            });
        }

        private IEnumerator StartSpawning()
        {
            WaitForSeconds wait = new WaitForSeconds(0.2f);
            List<GroupItem> growables = InventoriesRegister.GetAllRegisteredGroupsForCategory(categoryToAutoAdd);
            // Polls every 0.2 seconds. If the category never gets a group, nothing is spawned at
            // all.
            while (growables.Count == 0)
            {
                yield return wait;
                growables = InventoriesRegister.GetAllRegisteredGroupsForCategory(categoryToAutoAdd);
            }

            for (int i = 0; i < numberToAutoAdd; i++)
            {
                GroupItem g = growables[_random.NextInt(growables.Count)];
                // The picks are added after the entries already in the list, and the list keeps
                // them.
                toSpawnObjects.Add(g.GetGrowableGroup().GetAssociatedGameObject());
            }
            foreach (GameObject toSpawn in toSpawnObjects)
            {
                InstantiateAtRandomPosition(toSpawn);
            }
        }

        private void InstantiateAtRandomPosition(GameObject objectToInstantiate)
        {
            int objectsLayerMask = ~LayerMask.GetMask(GameConfig.commonIgnoredLayers);
            
            // A unit direction scaled by a distance in [0, radius). For example, direction (0.6,
            // 0.8) and distance 5 give an offset of (3, 4), applied to x and z.
            float2 offset = _random.NextFloat2Direction() * _random.NextFloat(radius);
            Vector3 randomPosition = new Vector3(transform.position.x + offset.x, transform.position.y, transform.position.z + offset.y);

            // The ray starts 5 units above the spawner and is 50 long, so it finds ground from 5
            // above to 45 below the spawner's height.
            Vector3 rayPos = new Vector3(randomPosition.x, randomPosition.y + 5, randomPosition.z);
            Vector3 dir = Vector3.up * -1;
            Ray ray = new Ray(rayPos, dir);
            Group group = GroupsHandler.GetGroupsViaGameObject(objectToInstantiate);
            float minDistance = 0.1f;

            if (Physics.Raycast(ray, out RaycastHit hit, 50, objectsLayerMask))
            {
                // A first hit on anything other than a Terrain drops this object.
                if (hit.collider.gameObject.GetComponent<Terrain>() == null)
                {
                    return;
                }
                // The object is sunk 0.1 units below the hit point.
                Vector3 where = hit.point - new Vector3(0, minDistance, 0);

                // Combines a fixed base orientation with a random 0 to 360 degree turn drawn from
                // the seeded generator.
                Quaternion rotation = Quaternion.LookRotation(Vector3.up) * (Quaternion.Euler(0, 0, _random.NextFloat(360)) * Quaternion.Euler(90,0,0));
                GameObject go = Instantiate(objectToInstantiate, where, rotation, grownThingsContainer.transform);
                // Groups whose id contains "tree", in any case, also get a MeshOccluder.
                if (group != null && group.id.Contains("tree", StringComparison.OrdinalIgnoreCase))
                {
                    go.AddComponent<MeshOccluder>();
                }
                // A uniform scale of size replaces the prefab's scale.
                go.transform.localScale = new Vector3(size, size, size);
            }
        }
    }
}
