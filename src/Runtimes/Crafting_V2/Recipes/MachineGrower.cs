/*
 * Grows a plant model from the seed placed in the machine's inventory. Growth is a 0–100 value
 * held in GrowthProxy and mirrored by the model's scale, which UpdateSize raises at a fixed
 * interval while the machine is powered. Inventory changes, handled on the server, start or stop
 * growing. When growth reaches 100 and spawnWorldObjectWhenFullyGrow is set, the model is replaced
 * by a grabbable world object; picking it up either returns the seed or destroys it.
 * SetGrowerInventory links the inventory and must be called before growth can begin.
 */
using System.Collections;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public class MachineGrower : MachineGrowerBase
    {
        public GameObject spawnPoint;
        public float growSpeed;
        public float rotateSpeed;
        public float chanceOfGettingSeedsOnHundred;
        [Tooltip("Optionnal : If we want things to rotate with the grower while it grows")]
        public System.Collections.Generic.List<GameObject> thingsToRotate;
        [Tooltip("If checked : spawn a world object when grown. ie: For vegetables")]
        public bool spawnWorldObjectWhenFullyGrow;
        public bool isTree;
        
        private Inventory _inventory;
        private GameObject _instantiatedGameObject;
        private bool _hasEnergy = false;
        private GrowthProxy _growth;
        
        /// <summary>
        /// The growth an empty grower falls back to: 0.3 becomes 30 in StopGrowing.
        /// </summary>
        private float _minGrowth = 0.3f;

        private float _updateSizeInterval = 0.5f;
        private bool _firstUpdate = true;

        private void Start()
        {
            _growth = GetComponent<GrowthProxy>();
            // The interval depends on the performance level, and UpdateSize scales each step by
            // that interval. Growth per second therefore stays the same while updates become less
            // frequent.
            _updateSizeInterval = Performances.ReduceFloatAccordingToLevel(_updateSizeInterval, -70);
            StartCoroutine(UpdateSize());
            
            if(Application.isEditor)
            {
                growSpeed *= 10;
            }
        }

        public void SetGrowerInventory(Inventory inventory)
        {
            // If Start hasn't run yet, the proxy is fetched and initialised here so that
            // OnInventoryModified can read growth.
            if (_growth == null)
            {
                _growth = GetComponent<GrowthProxy>();
                _growth.InitGrowth();
            }
            
            _inventory = inventory;
            _inventory.inventoryContentModified += OnInventoryModified;
            // Runs once immediately, so a seed already in the inventory resumes growing from the
            // stored growth value.
            OnInventoryModified();
        }

        public void SetHasEnergy(bool hasEnergy)
        {
            _hasEnergy = hasEnergy;
            this.enabled = _hasEnergy;
        }

        private void SetGrowthValue(float value)
        {
            if (_growth == null)
            {
                _growth = GetComponent<GrowthProxy>();
            }
            _growth.SetGrowth(value);
            
            // Reaching 100 on the server with spawning enabled swaps the model for a real world
            // object. The growing model is removed, the change is sent through ConstructibleProxy,
            // and the seed's growable group is created at the spawn point.
            if (NetworkManager.Singleton != null && NetworkManager.Singleton.IsServer && spawnWorldObjectWhenFullyGrow && math.abs(value - 100) < math.EPSILON)
            {
                Destroy(_instantiatedGameObject);
                                    
                GetComponent<ConstructibleProxy>().MachineGrowerDestroyGrowingServerRpc();

                var investedWo = _inventory.GetInsideWorldObjects()[0];
                var growableGroup = ((GroupItem)investedWo.GetGroup()).GetGrowableGroup();
                // Unity destroys objects at the end of the frame, so the model's rotation can
                // still be read here after Destroy.
                WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(growableGroup, spawnPoint.transform.position, _instantiatedGameObject.transform.rotation, result: go =>
                {
                    // Hooks the grab event so that picking up the spawned object settles the seed
                    // in OnVegetableGrabed.
                    go.GetComponentInChildren<ActionGrabable>().grabedEvent += OnVegetableGrabed;
                    investedWo.SetLockInInventoryTime(Time.time + 0.01f);
                });
            }
        }

        public void DestroyGrowing()
        {
            if(_instantiatedGameObject != null)
                Destroy(_instantiatedGameObject);
            
            // Forcing 100 goes through SetGrowthValue, which spawns the finished object when that
            // option is on.
            SetGrowthValue(100);
        }

        private void OnInventoryModified(WorldObject worldObjectModified = null, bool added = false)
        {
            if (!NetworkManager.Singleton.IsServer)
                return;

            Group growableGroup = null;
			if (_inventory.GetInsideWorldObjects().Count > 0)
			{
                float growthValue = _growth.GetGrowth() / 100;
                // An already-grown seed with spawning enabled keeps its existing world object.
                // HandleAlreadyGrownObject runs after 2.5 s to reattach to that object instead of
                // starting a new model.
                if (math.abs(growthValue - 1) < math.EPSILON && spawnWorldObjectWhenFullyGrow)
                {
                    Invoke(nameof(HandleAlreadyGrownObject), 2.5f); // hacky but ensure that the other machine scripts had time to init.
                }
                else
                {
                    growableGroup = ((GroupItem)_inventory.GetInsideWorldObjects()[0].GetGroup()).GetGrowableGroup();

                    StartGrowing(growableGroup, growthValue * 100);
                }
			}
			else
            {
                StopGrowing();
            }   
            
            // The first call only sets up local state. Later calls send the growable group's hash,
            // or 0 when the inventory is empty, along with the growth value.
            if(!_firstUpdate)
                GetComponent<ConstructibleProxy>().MachineGrowerUpdate(growableGroup?.stableHashCode ?? 0, _growth.GetGrowth());
            _firstUpdate = false;
        }

		public void StartGrowing(Group growableGroup, float growthValue)
        {
            if (growableGroup == null)
                return;
            
            GameObject gameObject = growableGroup.GetAssociatedGameObject();

            if (gameObject != null && spawnPoint != null)
            {
                // At 100 with spawning on, no model is instantiated, since the finished object is
                // spawned instead.
                if (growthValue < 100 || !spawnWorldObjectWhenFullyGrow)
                {
                    _instantiatedGameObject = Instantiate(gameObject, spawnPoint.transform);
                    _instantiatedGameObject.transform.localScale = new Vector3(growthValue / 100, growthValue / 100, growthValue / 100);

                    // Removing the grab action keeps the growing model from being picked up.
                    if(_instantiatedGameObject.GetComponent<ActionGrabable>())
						Destroy(_instantiatedGameObject.GetComponent<ActionGrabable>());

                    if (isTree)
                    {
                        // For trees, the first VegetationTree under the grower keeps its object,
                        // recentred and without the component; any others are destroyed.
                        VegetationTree[] vegetationComponents = GetComponentsInChildren<VegetationTree>();
                        for (int i = 0; i < vegetationComponents.Length; i++)
                        {
                            VegetationTree vegetationTree = vegetationComponents[i];
                            if(i == 0)
                            {
                                Destroy(vegetationTree.GetComponent<VegetationTree>());
                                vegetationTree.gameObject.transform.localPosition = new Vector3(0, 0, 0);
                            }
                            else
                            {
                                Destroy(vegetationTree.gameObject);
                            }
                        }
                    }
                }
                
               
                SetGrowthValue(growthValue);
                // Re-enabling the component lets Update rotate the model.
                this.enabled = true;
            }
        }

        public void StopGrowing()
        {
            SetGrowthValue(Mathf.RoundToInt(_minGrowth * 100));

            if (_instantiatedGameObject != null)
                Destroy(_instantiatedGameObject);

            _instantiatedGameObject = null;
        }

        private IEnumerator UpdateSize()
        {
            WaitForSeconds wait = new WaitForSeconds(_updateSizeInterval);

            while (true)
            {
                if (_instantiatedGameObject != null && _hasEnergy && _growth.GetGrowth() < 100)
                {
                    // Scale is uniform, so the distance to one is about 1.732 × (1 − s), which
                    // drops to 0.1 near s = 0.94; after that, growth jumps from about 94 to 100.
                    // For example, growSpeed 0.02 with an interval of 0.5 adds 0.01 per tick,
                    // turning a scale of 0.30 into growth 31.
                    float distance = Vector3.Distance(_instantiatedGameObject.transform.localScale, new Vector3(1, 1, 1));
                    if (distance > 0.1f)
                    {
                        _instantiatedGameObject.transform.localScale += new Vector3(
                            growSpeed* _updateSizeInterval,
                            growSpeed* _updateSizeInterval,
                            growSpeed * _updateSizeInterval);
                        SetGrowthValue(Mathf.RoundToInt(_instantiatedGameObject.transform.localScale.x * 100));
                    }
                    else
                    {
                        SetGrowthValue(100);
                    }
                }

                yield return wait;
            }
        }

        private void Update()
        {
            // Rotation is applied each frame, in degrees, only while the machine is powered and
            // growth is below 100.
            if (_instantiatedGameObject != null && _hasEnergy && _growth.GetGrowth() < 100 && rotateSpeed > 0) // while growing only
            {
                _instantiatedGameObject.transform.Rotate(new Vector3(0, rotateSpeed, 0));
                foreach (var thingToRotate in thingsToRotate)
                {
                    thingToRotate.transform.Rotate(new Vector3(0, rotateSpeed, 0));
                }
            }
        }

        private void OnVegetableGrabed(WorldObject worldObjectGrabed, bool showNotification = true)
        {
            // The seed is removed first either way. On a successful roll it is re-added unlocked;
            // otherwise it is destroyed.
            var investedWo = _inventory.GetInsideWorldObjects()[0];
            InventoriesHandler.Instance.RemoveItemFromInventory(investedWo, _inventory, false);

            // Random.Range with ints returns 0 to 99, so a chance of 25 keeps the seed on rolls 0
            // to 25, which is 26 times in 100.
            if(chanceOfGettingSeedsOnHundred >= UnityEngine.Random.Range(0, 100))
            {
                investedWo.SetLockInInventoryTime(0);
                InventoriesHandler.Instance.AddItemToInventory(investedWo, _inventory);
            }
            else
            {
                WorldObjectsHandler.Instance.DestroyWorldObject(investedWo);
            }
        }

        private void HandleAlreadyGrownObject()
        {
            var investedWo = _inventory.GetInsideWorldObjects()[0];
            
            var allObjs = WorldObjectsHandler.Instance.GetAllWorldObjects();
            // Treats the first world object with a loaded game object within 0.2 units of the
            // spawn point as the grown vegetable.
            var distance = 0.2f;
            foreach (var wo in allObjs)
            {
                var worldObject = wo.Value;
                
                if (worldObject.GetGameObject() == null)
                    continue;

                if ((worldObject.GetPosition() - spawnPoint.transform.position).magnitude < distance)
                {
                    var actionGrabable = worldObject.GetGameObject().GetComponentInChildren<ActionGrabable>();
                    if (actionGrabable != null)
                        actionGrabable.grabedEvent += OnVegetableGrabed;
                    
                    investedWo.SetLockInInventoryTime(Time.time + 0.01f);
                    return;
                }
            }
        }
        
        public float GetChanceOfGettingSeedsOnHundred()
        {
            return chanceOfGettingSeedsOnHundred;
        }

        public float GetGrowthSpeed()
        {
            return growSpeed;
        }

    }
}
