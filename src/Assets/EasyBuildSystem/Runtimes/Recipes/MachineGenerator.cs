/*
 * Adds a randomly chosen group to the machine's inventory at a fixed interval while the machine is
 * powered and the inventory has room. The pool is groupDatas, widened by groupDatasTerraStage once
 * the world values reach terraStage. When setGroupsDataViaLinkedGroup is set, the pool is replaced
 * by the world object's linked groups. Once the planet is loaded, mining machines extend
 * groupDatas by casting a ray down onto the ore veins below them. SetGeneratorInventory starts
 * generation, and AddToGenerationSpeedMultiplier restarts it with a recomputed period.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    [RequireComponent(typeof(WorldObjectAssociated))]
    [RequireComponent(typeof(InventoryAssociated))]
    public class MachineGenerator : MonoBehaviour
    {
        public int spawnEveryXSec;
        public List<GroupData> groupDatas;
        [Tooltip("Each miningRays will add a groups found in the pool of groupDatas")]
        public int miningRays = 0;
        public List<DataConfig.OreVeinIdentifer> oreAllowedToMine;
        [Tooltip("If checked, groupDatas will be set to linked groups")]
        public bool setGroupsDataViaLinkedGroup = false;

        [Tooltip("Generate other resources after a certain terraStage is reached")]
        public TerraformStage terraStage;
        public List<GroupData> groupDatasTerraStage;

        private Inventory inventory;
        private WorldObject worldObject;
        private bool hasEnergy = false;
        /// <summary>
        /// Shared hit buffer for the downward ray; hits beyond its 1024 slots are not reported.
        /// </summary>
        private static readonly RaycastHit[] _castBuffer = new RaycastHit[1024];
        
        private float speedMultiplier = 1f;
        private WorldUnitsHandler worldUnitsHandler;
        private void Start()
        {
            // Peers that are not the server run the vein check here; on the server it runs from
            // SetGeneratorInventory.
            if(!NetworkManager.Singleton.IsServer)
                CheckMiningRayGeneration();
        }

        public void SetGeneratorInventory(Inventory _inventory)
        {
            inventory = _inventory;
            worldObject = GetComponent<WorldObjectAssociated>().GetWorldObject();
            if(Application.isEditor || GameConfig.IsTrailerBuild)
            {
                // This is set before the coroutine is created, so the one-second editor or trailer
                // interval takes effect.
                spawnEveryXSec = 1;
            }        
            StartCoroutine(TryToGenerate(spawnEveryXSec));

            CheckMiningRayGeneration();
        }

        private void CheckMiningRayGeneration()
        {
            var planetManager = Managers.GetManager<PlanetLoader>();
            if (!planetManager.GetIsLoaded())
            {
                // If the planet isn't loaded yet, the vein check is deferred to the planet's
                // loaded event.
                planetManager.planetIsLoaded += SetMiningRayGeneration;
                return;
            }

            SetMiningRayGeneration();
        }

        public void SetHasEnergy(bool _hasEnergy)
        {
            hasEnergy = _hasEnergy;
            this.enabled = hasEnergy;
        }

        private IEnumerator TryToGenerate(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);

            while (true)
            {
                // The wait comes first, so the first item appears one full interval after
                // generation starts.
                yield return wait;

                if (hasEnergy)
                {
                    if (!inventory.IsFull())
                    {
                        GenerateAnObject();
                    }
                }
            }
        }

        private void GenerateAnObject()
        {
            if(worldUnitsHandler == null)
                worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();

            if (worldUnitsHandler == null)
                return;
            
            Group group = null;
            if (groupDatas.Count > 0)
            {
                // choose randomly in the possible groups
                List<GroupData> choices = new List<GroupData>(groupDatas);

                // The list is copied so that adding terraforming groups doesn't grow groupDatas
                // itself. Entries repeated in the pool, such as those added per mining ray, are
                // more likely to be picked.
                if (groupDatasTerraStage.Count > 0 && worldUnitsHandler.IsWorldValuesAreBetweenStages(terraStage))
                {
                    // if terraforming is reach, the machine will generate more resources
                    choices.AddRange(groupDatasTerraStage);
                }

                group = GroupsHandler.GetGroupViaId(choices[UnityEngine.Random.Range(0, choices.Count)].id);
            }

            // for generator container
            if (setGroupsDataViaLinkedGroup)
            {
                // This overrides any choice made from groupDatas; with no linked groups, nothing
                // is generated.
                if (worldObject.GetLinkedGroups() != null && worldObject.GetLinkedGroups().Count > 0)
                    group = worldObject.GetLinkedGroups()[UnityEngine.Random.Range(0, worldObject.GetLinkedGroups().Count)];
                else
                    group = null;
            }

            if (group != null)
            {
                InventoriesHandler.Instance.AddItemToInventory(group, inventory);
            }
        }

        public void AddToGenerationSpeedMultiplier(float _speedMultiplierToAdd)
        {
            speedMultiplier += _speedMultiplierToAdd;
            // StopAllCoroutines halts every coroutine on this component before the loop restarts
            // with the new period.
            StopAllCoroutines();
            StartCoroutine(TryToGenerate(GetGenerationSpeed()));
        }

        public float GetGenerationSpeed()
        {
            // For example, spawnEveryXSec of 10 with the multiplier raised from 1 to 1.5 gives 10
            // / 1.5 = 6.67, which rounds to 7 seconds.
            return Mathf.Round(spawnEveryXSec / speedMultiplier);
        }

        private void SetMiningRayGeneration()
        {
            if (miningRays <= 0)
                return;
            
            // The ray starts 25 units above the machine and reaches 1000 units down, so veins
            // slightly above its base are found too.
            Vector3 position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y + 25,
                gameObject.transform.position.z);
            Ray ray = new Ray(position, Vector3.up * -1f);

            int num = Physics.RaycastNonAlloc(ray, _castBuffer, 1000f);
            for (int i = 0; i < num; i++)
            {
                RaycastHit raycastHit = _castBuffer[i];

                if (raycastHit.collider.gameObject.TryGetComponent(out MachineGenerationGroupVein machineGenerationGroupVein))
                {
                    if (oreAllowedToMine.Contains(machineGenerationGroupVein.GetOreVeinIdentifer()) == false)
                        continue;
                    
                    foreach (var groupData in machineGenerationGroupVein.GetGroups())
                    {
                        // Each vein group is added miningRays times, which weights the random
                        // pick: miningRays of 2 over a vein of A and B appends A, A, B, B.
                        for (int j = 0; j < miningRays; j++)
                        {
                            groupDatas.Add(groupData);

                            if (gameObject.TryGetComponent<ActionGroupSelector>(out var actionSelector))
                            {
                                actionSelector.AddGroupToList(groupData);
                            }
                        }
                    }
                }
            }    
            
            ActionOpenable ao = gameObject.GetComponentInChildren<ActionOpenable>();
            if (ao != null)
            {
                // The last group added becomes the loading group shown by ActionOpenable, but only
                // when none is set yet.
                if (ao.GetGroupLoading() == null && groupDatas.Count > 0)
                {
                    ao.SetGroupLoading(groupDatas[groupDatas.Count - 1]);
                }
            }
        }
    }
}
