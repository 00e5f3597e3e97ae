/*
 * Spawns larvae world objects at random ground points around this player on a timer, and removes
 * them once the player is far away. StartLarvaePlacement must be called to begin; it does nothing
 * unless isActive is set, and otherwise caches masks and starts the TryToSpawnLarvae coroutine.
 * Each tick, spawning needs several conditions: no no-larvae zone entered, managers present, world
 * units initialised and within the start stage, and the player not in a livable area. The allowed
 * count grows with terraformation progress and is split among players. Trigger callbacks track
 * entered zones and add or remove zone-specific larvae groups in the spawn pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public class PlayerLarvaeAround : MonoBehaviour
    {
        public bool isActive = false;
        public TerraformStage larvaesStart;
        public TerraformStage larvaesEnd;
        public List<GroupDataItem> larvaesToSpawn;
        /// <summary>
        /// Cap on larvae at full progress, before dividing by the player count.
        /// </summary>
        public int maxLarvaeToSpawn;
        /// <summary>
        /// Spawns land up to radius times the player count away; larvae beyond twice radius are
        /// removed.
        /// </summary>
        public int radius;
        public float updateInterval;

        /// <summary>
        /// Larvae this player created, added in the creation callback; destroyed entries are pruned
        /// in CleanFarAwayLarvae.
        /// </summary>
        private List<GameObject> _larvaesSpawned = new List<GameObject>();
        /// <summary>
        /// A set, so each overlapping no-larvae zone must be exited before spawning resumes.
        /// </summary>
        private HashSet<LarvaeZone> _noLarvaeZoneEntered = new HashSet<LarvaeZone>();
        /// <summary>
        /// Static, so it is shared by all instances and rewritten by each StartLarvaePlacement.
        /// </summary>
        private static LayerMask _layerMasks;
        private WorldUnitsHandler _worldUnitsHandler;
        private PlayerDirectEnvironment _playerDirectEnvironment;
        private PlayersManager _playersManager;
        private int _terrainLayer;

        public void StartLarvaePlacement()
        {
            if (isActive == false)
            {
                return;
            }

            // A non-positive interval falls back to one second.
            if (updateInterval <= 0)
            {
                updateInterval = 1;
            }

            _layerMasks = ~LayerMask.GetMask(GameConfig.commonIgnoredAndWater);
            _terrainLayer = LayerMask.NameToLayer(GameConfig.layerTerrainName);
            _playerDirectEnvironment = GetComponent<PlayerDirectEnvironment>();

            StartCoroutine(TryToSpawnLarvae());
        }

        private IEnumerator TryToSpawnLarvae()
        {
            // The interval is read once, so later changes to updateInterval do not affect a
            // running loop.
            WaitForSeconds wait = new WaitForSeconds(updateInterval);

            while (true)
            {
                // Failsafe.
                if (_worldUnitsHandler == null)
                {
                    // Looked up again every tick until found.
                    _worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
                }
                if (_playersManager == null)
                {
                    _playersManager = Managers.GetManager<PlayersManager>();
                }

                if (_noLarvaeZoneEntered.Count == 0 && _playersManager != null && _worldUnitsHandler != null && _worldUnitsHandler.AreUnitsInited() &&
                    _worldUnitsHandler.IsWorldValuesAreBetweenStages(larvaesStart) && !_playerDirectEnvironment.GetIsInLivable())
                {
                    // Fraction of terraformation between the start and end stage values, clamped
                    // to 0..1; e.g. start 100, end 300 and value 200 give 0.5.
                    float conversionMaxLarvae = Mathf.InverseLerp(larvaesStart.GetStageStartValue(), larvaesEnd.GetStageStartValue(),
                        _worldUnitsHandler.GetUnit(DataConfig.WorldUnitType.Terraformation).GetValue());

                    // E.g. max 20, progress 0.5 and 2 players: spawning continues while fewer than
                    // 5 larvae exist, at most one attempt per tick.
                    if (_larvaesSpawned.Count < maxLarvaeToSpawn * conversionMaxLarvae / _playersManager.playersControllers.Count)
                    {
                        PlaceLarvae();
                    }

                    // Clean too far away.
                    CleanFarAwayLarvae();
                }

                yield return wait;
            }
        }

        /// <summary>
        /// Picks random groups from a copy of the pool; each pick succeeds with chanceToSpawn
        /// percent. A group that fails is removed from the copy, so each group is tried at most
        /// once and possibly none spawns.
        /// </summary>
        private void PlaceLarvae()
        {
            // Do x attempts to spawn one larvae.
            int maxAttempts = 200;
            List<GroupDataItem> _larvaesSpawnable = new List<GroupDataItem>(larvaesToSpawn);
            for (int i = 0; i < maxAttempts; i++)
            {
                if (_larvaesSpawnable.Count < 1)
                {
                    break;
                }

                int index = UnityEngine.Random.Range(0, _larvaesSpawnable.Count);
                GroupDataItem groupDataItem = _larvaesSpawnable[index];
                if (groupDataItem.chanceToSpawn > UnityEngine.Random.Range(0, 100f))
                {
                    SpawnSpecificLarvae(groupDataItem);
                    break;
                }

                _larvaesSpawnable.RemoveAt(index);
            }
        }

        private void CleanFarAwayLarvae()
        {
            // Walks backwards so removals keep the remaining indices valid. Only network-spawned
            // larvae are distance-checked; unspawned ones stay listed.
            for (int i = _larvaesSpawned.Count - 1; i > -1; i--)
            {
                GameObject go = _larvaesSpawned[i];
                // Entries destroyed elsewhere compare equal to null and are simply dropped.
                if (go == null)
                {
                    _larvaesSpawned.RemoveAt(i);
                }
                else if (go.GetComponent<NetworkObject>().IsSpawned && Vector3.Distance(transform.position, go.transform.position) > radius * 2)
                {
                    // Destroy larvae
                    go.GetComponent<WorldObjectAssociatedProxy>().GetId((int id) =>
                    {
                        // Destruction goes through the world objects handler using the id passed
                        // to this callback.
                        WorldObjectsHandler.Instance.DestroyWorldObject(id);
                    });
                    // Remove it from instance array.
                    _larvaesSpawned.RemoveAt(i);
                }
            }
        }

        private void SpawnSpecificLarvae(GroupDataItem larvaeGroupData)
        {
            // Spawn random position around player.
            Vector2 randomPos = UnityEngine.Random.insideUnitCircle * UnityEngine.Random.Range(1f, radius * _playersManager.playersControllers.Count);
            // Random point on a disc around the player, at most radius times the player count
            // away; e.g. radius 10 with 2 players gives up to 20 units.
            Vector3 position = new Vector3(transform.position.x + randomPos.x, transform.position.y, transform.position.z + randomPos.y);

            // Raycast to physical ground.
            Vector3 posRayFar = new Vector3(position.x, position.y + 6, position.z);
            // The ray starts 6 above the point and reaches 10 down, so only ground from 6 above to
            // 4 below the player's height is found.
            Ray ray = new Ray(posRayFar, Vector3.up * -1f);

            if (Physics.Raycast(ray, out RaycastHit raycastHit, maxDistance: 10, layerMask: _layerMasks))
            {
                GameObject hitObject = raycastHit.collider.gameObject;

                // We are too close to the player.
                bool isAllowedTag = hitObject.GetComponentInChildren<LarvaeAllowedTag>() != null;
                // Rejects the player itself, non-terrain objects with no mesh renderer, and metal
                // surfaces; a LarvaeAllowedTag lifts the last two rules.
                if (hitObject == gameObject || (!isAllowedTag && hitObject.layer != _terrainLayer && hitObject.GetComponentInChildren<MeshRenderer>() == null) ||
                    (!isAllowedTag && PlayerGroundRelation.IsOnMetal(hitObject)))
                {
                    return;
                }

                // Setup position.
                // + Random eulerAngle around normal.
                float randomRotZ = UnityEngine.Random.value * 360;
                Quaternion randomRotZAroundNormal = Quaternion.Euler(0, 0, randomRotZ); // Want to rotate around this axe
                // + LookRotation related to normal. + Random rotation.
                Quaternion rotation = Quaternion.LookRotation(raycastHit.normal) * (randomRotZAroundNormal * Quaternion.Euler(90, 0, 0)); // + First person starts sidewards.

                // The new larvae is added to the list in the creation callback, not at this call.
                WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(
                    GroupsHandler.GetGroupViaId(larvaeGroupData.id), raycastHit.point, rotation, false, false, false,
                    false, (GameObject larvae) =>
                    {
                        _larvaesSpawned.Add(larvae);
                    }
                );
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            LarvaeZone larvaeZone = other.gameObject.GetComponent<LarvaeZone>();
            // A no-larvae zone is registered on entry whatever the stage.
            if (larvaeZone != null && larvaeZone.GetNoLarvaeZone())
            {
                _noLarvaeZoneEntered.Add(larvaeZone);
            }

            // Failsafe.
            if (_worldUnitsHandler == null)
            {
                _worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
            }
            // Zone larvae groups are added only when IsWorldValuesAreBetweenStages accepts
            // larvaesEnd.
            if (_worldUnitsHandler == null || !_worldUnitsHandler.IsWorldValuesAreBetweenStages(larvaesEnd))
            {
                return;
            }

            if (larvaeZone != null)
            {
                foreach (GroupDataItem group in larvaeZone.GetLarvaesToAddToPool())
                {
                    larvaesToSpawn.Add(group);
                }
            }
        }

        private void OnTriggerExit(Collider other)
        {
            LarvaeZone larvaeZone = other.gameObject.GetComponent<LarvaeZone>();
            if (larvaeZone != null)
            {
                // Remove from no larvae zone entered.
                if (larvaeZone.GetNoLarvaeZone())
                {
                    _noLarvaeZoneEntered.Remove(larvaeZone);
                }

                // Remove from larvae to spawn pool.
                foreach (GroupDataItem group in larvaeZone.GetLarvaesToAddToPool())
                {
                    // Remove drops one matching entry for each group listed by the zone.
                    if (larvaesToSpawn.Contains(group))
                    {
                        larvaesToSpawn.Remove(group);
                    }
                }
            }
        }
    }
}
