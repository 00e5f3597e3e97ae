/*
 * Applies the fuse items held in this machine's inventory as boosts to nearby machines.
 * SetOptimizerInventory subscribes to inventory changes and to newly instantiated constructibles,
 * then waits until every world object is initiated before running the first pass. Each pass undoes
 * the previous pass's boosts, recorded in two parallel lists, and then, for every fuse, boosts up
 * to maxWorldObjectPerFuse machines in range, nearest first. Multiplier changes, unit resets and
 * energy updates run only on the server, while the hover highlight and pointer lists are rebuilt
 * on every peer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;

namespace SpaceCraft
{
    public class MachineOptimizer : MonoBehaviour
    {
        /// <summary>
        /// Radius in world units, used both for the range query and for the distance check in
        /// OnConstructibleInstantiated.
        /// </summary>
        public float range = 15f;
        /// <summary>
        /// Cap per fuse item. With 5 and seven matching machines in range, only the five nearest
        /// are boosted. Each fuse is applied separately, so two fuses of the same kind add their
        /// multipliers to the same nearest machines.
        /// </summary>
        public int maxWorldObjectPerFuse = 5;
        public GameObject pointerOnHover;
        public Material materialOnHover;
        private Inventory _inventory;

        /// <summary>
        /// Fuse sub-categories that boost world-unit generation. Categories not in this map fall
        /// through to the production and trade-rocket branches.
        /// </summary>
        Dictionary<DataConfig.ItemSubCategory, DataConfig.WorldUnitType> _fuseCategoryToWorldUnit = new Dictionary<DataConfig.ItemSubCategory, DataConfig.WorldUnitType>();
        /// <summary>
        /// Parallel to _fuseGroupsForWorldObjects: index i pairs a boosted world object with the
        /// fuse that boosted it. RemovePreviouslySetWorldObjects subtracts by these same indices.
        /// Both lists are filled only on the server.
        /// </summary>
        List<WorldObject> _modifiedWorldObjects = new List<WorldObject>();
        List<GroupItem> _fuseGroupsForWorldObjects = new List<GroupItem>();
        private ActionnableChangeMaterialsOfWorldObjects _actionnableChangeMaterialsOfWorldObjects;
        private ActionnablePointWorldObjects _actionnablePointWorldObjects;
        private bool _inited = false;
        MachineGetInRange _machineGetInRange = null;

        /// <summary>
        /// Creates the helper components once. It runs at the start of every pass, before
        /// RemovePreviouslySetWorldObjects clears those components.
        /// </summary>
        private void Init()
        {
            if (!_inited)
            {
                _fuseCategoryToWorldUnit[DataConfig.ItemSubCategory.FusePressure] = DataConfig.WorldUnitType.Pressure;
                _fuseCategoryToWorldUnit[DataConfig.ItemSubCategory.FuseOxygen] = DataConfig.WorldUnitType.Oxygen;
                _fuseCategoryToWorldUnit[DataConfig.ItemSubCategory.FuseHeat] = DataConfig.WorldUnitType.Heat;
                _fuseCategoryToWorldUnit[DataConfig.ItemSubCategory.FusePlants] = DataConfig.WorldUnitType.Plants;
                _fuseCategoryToWorldUnit[DataConfig.ItemSubCategory.FuseEnergy] = DataConfig.WorldUnitType.Energy;

                _actionnableChangeMaterialsOfWorldObjects = gameObject.AddComponent<ActionnableChangeMaterialsOfWorldObjects>();
                _actionnableChangeMaterialsOfWorldObjects.SetMaterialWhenHovering(materialOnHover);

                _actionnablePointWorldObjects = gameObject.AddComponent<ActionnablePointWorldObjects>();
                _actionnablePointWorldObjects.SetPointerGameObject(pointerOnHover);

                _machineGetInRange = gameObject.AddComponent<MachineGetInRange>();

                _inited = true;
            }
        }

        public void SetOptimizerInventory(Inventory inventory)
        {
            _inventory = inventory;
            _inventory.inventoryContentModified += OnInventoryModified;
            WorldObjectsHandler.Instance.onConstructibleInstantiated += OnConstructibleInstantiated;
            // The first pass is deferred because the range query needs every world object to
            // exist.
            StartCoroutine(WaitBeforeInit());
        }

        /// <summary>
        /// Polls once per frame. It then runs the first pass with isInit true, so energy requesters
        /// are updated with false.
        /// </summary>
        IEnumerator WaitBeforeInit()
        {
            while(WorldObjectsHandler.Instance.GetHasInitiatedAllObjects() == false)
            {
                yield return null;
            }
            ChangeMultiplierDependingOnFuses(true);
        }

        /// <summary>
        /// Every pass is a full rebuild: the old boosts are removed, and then every fuse currently
        /// in the inventory is applied again.
        /// </summary>
        public void ChangeMultiplierDependingOnFuses(bool isInit = false)
        {
            Init();
            RemovePreviouslySetWorldObjects();

            // The inventory arrives through a callback, and the whole application loop runs inside
            // it.
            GetComponent<InventoryAssociatedProxy>().GetInventory((inventory, _) =>
            {
                var worldUnitHandler = Managers.GetManager<WorldUnitsHandler>();
                foreach (WorldObject worldObject in inventory.GetInsideWorldObjects())
                {
                    // Every item inside must be a GroupItem, or this cast throws
                    // InvalidCastException.
                    var fuseGroup = (GroupItem)worldObject.GetGroup();
                    // Unit related fuses
                    if (_fuseCategoryToWorldUnit.ContainsKey(fuseGroup.GetItemSubCategory()))
                    {
                        var worldUnitType = _fuseCategoryToWorldUnit[fuseGroup.GetItemSubCategory()];
                        var worldObjectsOfMachines = GetWorldObjectsOfMachines(worldUnitType);
                        ApplyMultiplierToWorldObjects(worldObjectsOfMachines, fuseGroup, maxWorldObjectPerFuse);

                        // Avoiding generating useless multiplayer packets / syncs across machines
                        // Taking into account only replicated states causes predictable state updates
                        // for other machines (making them not repeat work)
                        if (NetworkManager.Singleton.IsServer)
                        {
                            // Makes the world unit recompute its totals with the multiplier just
                            // added.
                            worldUnitHandler.GetUnit(worldUnitType).ForceResetValues();
                        }
                    }
                    // General overclocking
                    else if (fuseGroup.GetItemSubCategory() == DataConfig.ItemSubCategory.FuseProduction)
                    {
                        var worldObjectsOfGenerators = GetWorldObjectsOfGenerators<MachineGenerator>();
                        ApplyMultiplierToMachines(worldObjectsOfGenerators, fuseGroup, maxWorldObjectPerFuse);
                    }
                    // Cargo launch fuses
                    else if (fuseGroup.GetItemSubCategory() == DataConfig.ItemSubCategory.FuseTradeRockets)
                    {
                        var worldObjectsOfGenerators = GetWorldObjectsOfGenerators<MachineTradePlatform>();
                        ApplyMultiplierToMachines(worldObjectsOfGenerators, fuseGroup, maxWorldObjectPerFuse);
                    }
                }

                if (NetworkManager.Singleton.IsServer)
                {
                    // Passes false on the first pass and true on later ones.
                    Managers.GetManager<RequireEnergyHandler>().UpdateAllEnergyRequester(!isInit);
                }
            });
        }

        /// <summary>
        /// Keeps only constructibles whose group generates more than zero of the given unit, sorted
        /// nearest first, so the per-fuse cap picks the closest ones.
        /// </summary>
        List<GameObject> GetWorldObjectsOfMachines(DataConfig.WorldUnitType worldUnitType)
        {
            var result = new List<GameObject>();
            _machineGetInRange.GetGroupsInRange(range, (go, group) => {
                if (group is GroupConstructible groupConstructible &&
                    groupConstructible.GetGroupUnitGeneration(worldUnitType) > 0f)
                {
                    result.Add(go);
                }
            });

            var position = transform.position;
            // Ascending distance. Ties keep no guaranteed order, because List.Sort is unstable.
            result.Sort((x, y) => Vector3.Distance(x.transform.position, position).CompareTo(Vector3.Distance(y.transform.position, position)));

            return result;
        }

        /// <summary>
        /// Keeps any object in range that has a component of type T. The group is ignored here.
        /// </summary>
        List<GameObject> GetWorldObjectsOfGenerators<T>()
        {
            var result = new List<GameObject>();
            _machineGetInRange.GetGroupsInRange(range, (go, group) => {
                if (go.GetComponent<T>() != null
                )
                {
                    result.Add(go);
                }
            });

            var position = transform.position;
            result.Sort((x, y) => Vector3.Distance(x.transform.position, position).CompareTo(Vector3.Distance(y.transform.position, position)));

            return result;
        }

        /// <summary>
        /// The server adds the fuse's group value divided by 100 to the speed multiplier, so a
        /// value of 20 adds 0.2. A machine with both a generator and a trade platform gets both
        /// boosts. The highlight runs on every peer.
        /// </summary>
        private void ApplyMultiplierToMachines(List<GameObject> machines, GroupItem fuseGroup, int numberOfMachines)
        {
            for (int i = 0; i < machines.Count; i++)
            {
                // Stops at the cap. With a cap of 0 the loop breaks at once. A negative cap never
                // equals i, so every machine in the list is processed.
                if(i == numberOfMachines)
                {  // Only on num.max of machines
                    break;
                }
                if (NetworkManager.Singleton.IsServer)
                {
                    // Careful with multiple machines -> then the requirement will be add on every tick
                    var worldObject = machines[i].GetComponent<WorldObjectAssociated>().GetWorldObject();
                    if (machines[i].GetComponent<MachineGenerator>() != null)
                    {
                        machines[i].GetComponent<MachineGenerator>().AddToGenerationSpeedMultiplier(fuseGroup.GetGroupValue() / 100f);
                    }
                    if (machines[i].GetComponent<MachineTradePlatform>() != null)
                    {
                        machines[i].GetComponent<MachineTradePlatform>().AddToTradeSpeedMultiplier(fuseGroup.GetGroupValue() / 100f);
                    }

                    _modifiedWorldObjects.Add(worldObject);
                    _fuseGroupsForWorldObjects.Add(fuseGroup);
                }
                _actionnableChangeMaterialsOfWorldObjects.Add(machines[i]);
                _actionnablePointWorldObjects.Add(machines[i]);
            }
        }

        /// <summary>
        /// Same cap logic as ApplyMultiplierToMachines. The multiplier here comes from the fuse's
        /// unit multiplier for the mapped unit, so 50 adds 0.5 to that unit's generation
        /// multiplier.
        /// </summary>
        private void ApplyMultiplierToWorldObjects(List<GameObject> machinesForUnitOrdered, GroupItem fuseGroup, int numberOfMachines)
        {
            for(int i = 0; i < machinesForUnitOrdered.Count; i++)
            {
                if(i == numberOfMachines)
                {  // Only on num.max of machines
                    break;
                }
                if (NetworkManager.Singleton.IsServer)
                {
                    var worldObject = machinesForUnitOrdered[i].GetComponent<WorldObjectAssociated>().GetWorldObject();
                    var worldUnit = _fuseCategoryToWorldUnit[fuseGroup.GetItemSubCategory()];
                    var multiplier = fuseGroup.GetGroupUnitMultiplier(worldUnit);

                    worldObject.AddUnitGenerationMultiplier(worldUnit, multiplier / 100f);
                    _modifiedWorldObjects.Add(worldObject);
                    _fuseGroupsForWorldObjects.Add(fuseGroup);
                }

                _actionnableChangeMaterialsOfWorldObjects.Add(machinesForUnitOrdered[i]);
                _actionnablePointWorldObjects.Add(machinesForUnitOrdered[i]);
            }
        }
        
        /// <summary>
        /// Subtracts exactly what the previous pass added, recomputed from the stored fuse groups.
        /// The result is correct only if those groups still return the same values.
        /// </summary>
        private void RemovePreviouslySetWorldObjects()
        {
            if (NetworkManager.Singleton.IsServer)
            {
                var worldUnitHandler = Managers.GetManager<WorldUnitsHandler>();
                for (int i = 0; i < _modifiedWorldObjects.Count; i++)
                {
                    var worldObject = _modifiedWorldObjects[i];
                    var fuseGroup = _fuseGroupsForWorldObjects[i];

                    // Unit related fuse
                    if (_fuseCategoryToWorldUnit.ContainsKey(fuseGroup.GetItemSubCategory()))
                    {
                        var worldUnit = _fuseCategoryToWorldUnit[fuseGroup.GetItemSubCategory()];
                        var multiplier = fuseGroup.GetGroupUnitMultiplier(worldUnit);

                        // Negated amount, matching the addition in ApplyMultiplierToWorldObjects.
                        worldObject.AddUnitGenerationMultiplier(worldUnit, (multiplier / 100f) * -1f);

                        // finally apply change on target world unit
                        worldUnitHandler.GetUnit(worldUnit).ForceResetValues();
                    }
                    // Generators related fuse
                    else if (fuseGroup.GetItemSubCategory() == DataConfig.ItemSubCategory.FuseProduction && worldObject.GetGameObject() != null)
                    {
                        worldObject.GetGameObject().GetComponent<MachineGenerator>().AddToGenerationSpeedMultiplier((fuseGroup.GetGroupValue() / 100f) * -1f);
                    }
                    // Trade platform related fuse
                    else if (fuseGroup.GetItemSubCategory() == DataConfig.ItemSubCategory.FuseTradeRockets && worldObject.GetGameObject() != null)
                    {
                        worldObject.GetGameObject().GetComponent<MachineTradePlatform>().AddToTradeSpeedMultiplier((fuseGroup.GetGroupValue() / 100f) * -1f);
                    }
                }
                // The lists are cleared only on the server, which is the only peer that fills
                // them.
                _modifiedWorldObjects.Clear();
                _fuseGroupsForWorldObjects.Clear();
            }
            // The visual lists are reset on every peer, unlike the server-only multiplier lists.
            _actionnableChangeMaterialsOfWorldObjects.Clear();
            _actionnablePointWorldObjects.Clear();
        }

        public float GetRange()
        {
            return range;
        }

        public int GetMaxMachinesPerFuse()
        {
            return maxWorldObjectPerFuse;
        }

        /// <summary>
        /// Reruns the passes only for a new unit-generating constructible within range.
        /// </summary>
        private void OnConstructibleInstantiated(GameObject constructible)
        {
            // Can happen if the menu is still here
            if (gameObject == null 
                || WorldObjectsHandler.Instance.GetHasInitiatedAllObjects() == false)
            {
                return;
            }

            var worldObject = constructible.GetComponentInChildren<WorldObjectAssociated>().GetWorldObject();
            // Objects still at the origin are ignored.
            if (worldObject.GetPosition() == Vector3.zero)
            {
                return;
            }
            // A constructible without unit generation returns here, even if it has a generator or
            // trade platform.
            if (!worldObject.HasUnitGeneration())
            {
                return; // if doesnt produce anything dont create new group and send it over network
            }

            // Uses the stored world object position, not its GameObject transform.
            if (Vector3.Distance(worldObject.GetPosition(), this.gameObject.transform.position) > range)
            {
                return;
            }

            ChangeMultiplierDependingOnFuses();

            // Runs after the pass so the proxy sees the new state.
            GetComponent<ConstructibleProxy>().MachineOptimizerUpdate();
        }

        /// <summary>
        /// Any addition or removal triggers a full pass, regardless of which item changed.
        /// </summary>
        private void OnInventoryModified(
            WorldObject worldObjectModified, bool added)
        {
            ChangeMultiplierDependingOnFuses();
            GetComponent<ConstructibleProxy>().MachineOptimizerUpdate();
        }

        /// <summary>
        /// Unsubscribes both handlers so that destroyed optimizers no longer receive events. Each
        /// unsubscription is guarded against a missing handler or inventory.
        /// </summary>
        private void OnDestroy()
        {
            if (WorldObjectsHandler.Instance != null && WorldObjectsHandler.Instance.onConstructibleInstantiated != null)
            {
                WorldObjectsHandler.Instance.onConstructibleInstantiated -= OnConstructibleInstantiated;
            }
            if (_inventory != null)
            {
                _inventory.inventoryContentModified -= OnInventoryModified;
            }
        }
    }
}
