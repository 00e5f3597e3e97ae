/*
 * Runs a trade platform's rocket cycle, using the GrowthProxy growth value as its clock: 0 means
 * the rocket is on site, 1 to 99 counts a trip, and 100 means it is landing. Launching ignites the
 * rocket and starts UpdateGrowth, which adds one to growth per interval and hides the rocket once
 * it passes the sky height. At 98 the server sells and buys goods, and at 99 the landing starts.
 * MachineRocketLand then calls RocketHasLanded, which sets growth back to 0 and ends the loop. The
 * platform's inventory is watched so that a full inventory can launch the rocket when the setting
 * is 1.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public class MachineTradePlatform : MonoBehaviour
    {
        public GameObject rocket;
        public GameObject landingSpace;
        /// <summary>
        /// Seconds between growth steps before the speed multiplier divides it; a whole trip takes
        /// about 100 of these steps.
        /// </summary>
        public float updateGrowthEvery;

        /// <summary>
        /// Height at which a rising rocket is hidden and from which a returning rocket starts its
        /// descent.
        /// </summary>
        private float _yAxisOfSky = 500;
        private float speedMultiplier = 1;
        private Inventory _inventory;

        private void Start()
        {
            // Editor and trailer builds shorten the step to 0.1 s, so a whole trip takes about 10
            // s at multiplier 1.
            if (Application.isEditor)
            {
                updateGrowthEvery = 0.1f;
            }

            if (GameConfig.IsTrailerBuild)
            {
                updateGrowthEvery = 0.1f;
            }

            GrowthProxy growthProxy = GetComponent<GrowthProxy>();
            growthProxy.RegisterToGrowthInit((value) =>
            {
                // A growth of 100 or more means the rocket was landing when the state was saved,
                // so it is treated as back on site.
                if (growthProxy.GetGrowth() >= 100f)
                    growthProxy.SetGrowth(0);

                if (IsRocketOnSite())
                {
                    rocket.GetComponent<MachineRocketLand>().SetToTarget();
                }
                else
                {
                    SetRocketUpThereAndDisableIt();
                }

                // Runs on every peer once the growth value is initialised; only the server
                // switches trading on.
                if (NetworkManager.Singleton.IsServer)
                    TokensHandler.Instance.SetIsTradingActivated(true);
                StartCoroutine(UpdateGrowth());
            });
        }
        public void SetInventoryTradePlatform(Inventory inventory)
        {
            _inventory = inventory;
            _inventory.inventoryContentModified += OnTradeInventoryModified;
            InventoriesHandler.Instance.BeginInventoryWatch(inventory);
        }

        private void OnDestroy()
        {
            // The handler is detached only while the scene is still loaded and the inventories
            // handler exists, which skips this teardown during scene unload.
            if (_inventory != null && gameObject.scene.isLoaded && InventoriesHandler.Instance != null)
            {
                _inventory.inventoryContentModified -= OnTradeInventoryModified;
                InventoriesHandler.Instance.StopInventoryWatch(_inventory);
            }
        }

        IEnumerator UpdateGrowth()
        {
            // The wait is built once from the interval at start, so a speed multiplier added later
            // takes effect in the loop started for the next trip.
            WaitForSeconds wait = new WaitForSeconds(GetUpdateGrowthInterval());
            GrowthProxy growthProxy = GetComponent<GrowthProxy>();

            while (true)
            {
                // The server cannot trade without the inventory set by SetInventoryTradePlatform,
                // so it idles until that is set.
                if (NetworkManager.Singleton.IsServer && _inventory == null)
                {
                    yield return wait;
                    continue;
                }

                float value = growthProxy.GetGrowth();
                if (value == 0)
                {
                    // Growth 0 means the rocket is back. StopAllCoroutines ends this loop at its
                    // next yield, and the server puts the inventory back under logistics.
                    StopAllCoroutines();
                    if (NetworkManager.Singleton.IsServer)
                    {
                        Managers.GetManager<LogisticManager>().SetInventoryStatusInLogistics(_inventory);
                    }
                }
                else if (value == 98)
                {
                    if (NetworkManager.Singleton.IsServer)
                    {
                        // Only the server changes inventories and tokens; every peer advances the
                        // growth to 99.
                        MakeTrade();
                    }

                    growthProxy.SetGrowth(99);
                }
                else if (value == 99)
                {
                    // At 99 the rocket is parked at sky height above the platform, shown again and
                    // sent down by MachineRocketLand.
                    SetRocketUpThereAndDisableIt();

                    rocket.SetActive(true);
                    rocket.GetComponent<MachineRocket>().StopRocketing();
                    rocket.GetComponent<MachineRocketLand>().StartLanding(this);
                }

                // Steps 1 to 99 advance by one, so 98 becomes 99 again here. A value of 100 stays
                // put until the landing resets it to 0.
                if (value > 0 && value < 100)
                {
                    growthProxy.SetGrowth(value + 1);
                }

                if (value > 0 && NetworkManager.Singleton.IsServer)
                {
                    // While a trip is under way, the server keeps the inventory out of logistics
                    // on every step.
                    Managers.GetManager<LogisticManager>().RemoveInventoryFromLogistics(_inventory);
                }

                // Hides the launched rocket once it has climbed above the sky height.
                if (rocket.activeSelf && rocket.transform.position.y > _yAxisOfSky)
                {
                    SetRocketUpThereAndDisableIt();
                }

                yield return wait;
            }
        }

        public void SendTradeRocket()
        {
            GetComponent<ConstructibleProxy>().SendInSpaceTrade();
        }

        public void DisplayNothingToSend()
        {
            Managers.GetManager<BaseHudHandler>().DisplayCursorText("UI_nothing_to_launch_in_space");
        }

        public bool SendTradeRocketFromProxy()
        {
            // On the server, a launch is refused while growth is not 0, that is, while a trip is
            // already running.
            if (NetworkManager.Singleton.IsServer && !IsRocketOnSite())
                return false;

            PlayerMainController EntityNetworker = Managers.GetManager<PlayersManager>().GetActivePlayerController();

            // Shakes the local player's camera only when the player is within 25 units of the
            // platform.
            if (EntityNetworker != null && EntityNetworker.GetPlayerCameraShake() != null &&
                Vector3.Distance(EntityNetworker.gameObject.transform.position, transform.position) < 25)
                EntityNetworker.GetPlayerCameraShake().SetShaking(true, 0.06f, 0.0035f);

            (rocket.GetComponent<MachineRocket>() == null ? rocket.AddComponent<MachineRocket>() : rocket.GetComponent<MachineRocket>()).Ignite(false);
            // Ignite(false) skips the timed despawn so the same rocket object can come back.
            // Growth 1 then starts the trip that UpdateGrowth counts.
            GetComponent<GrowthProxy>().SetGrowth(1,true);
            StartCoroutine(UpdateGrowth());

            return true;
        }

        public void RocketHasLanded()
        {
            GetComponent<GrowthProxy>().SetGrowth(0, true);
        }

        private void SetRocketUpThereAndDisableIt()
        {
            rocket.GetComponent<MachineRocket>().StopRocketing();
            rocket.SetActive(false);

            rocket.transform.SetPositionAndRotation(
                new Vector3(transform.position.x, _yAxisOfSky, transform.position.z),
                Quaternion.identity);
        }

        private void MakeTrade()
        {
            var sum = 0;
            ReadOnlyCollection<WorldObject> insidesWorldObject = _inventory.GetInsideWorldObjects();

            List<Group> groupsToSell = new();
            foreach (WorldObject worldObject in insidesWorldObject)
            {
                // Interplanetary items stay in the inventory and everything else is sold for its
                // trade value; for example, items worth 10 and 20 plus one interplanetary item add
                // 30 tokens.
                if (worldObject.GetGroup().GetTradeCategory() != DataConfig.TradeCategory.interplanetary)
                {
                    sum += worldObject.GetGroup().GetTradeValue();
                    groupsToSell.Add(worldObject.GetGroup());
                }
            }

            InventoriesHandler.Instance.RemoveItemsFromInventory(groupsToSell, _inventory);
            TokensHandler.Instance.GainTokens(sum);

            LinkedGroupsProxy proxy = GetComponent<LinkedGroupsProxy>();
            var linkedGroups = proxy.GetLinkedGroups();
            if (linkedGroups == null)
                return;

            foreach (Group group in linkedGroups)
            {
                // Purchases run in list order and stop at the first group that costs more than the
                // token count at that moment, so cheaper groups later in the list are not bought.
                if (group.GetTradeValue() > TokensHandler.Instance.GetTokensNumber())
                    break;

                InventoriesHandler.Instance.AddItemToInventory(group, _inventory, (success, _) =>
                {
                    // Tokens are spent only when the item is added to the inventory.
                    if (success)
                        TokensHandler.Instance.LoseTokens(group.GetTradeValue());
                });
            }

            // The purchase list is cleared after each trade, so it has to be set again before the
            // next one.
            proxy.SetLinkedGroups(null);

            //Set condition for trigger
            if (_inventory.GetInsideWorldObjects().Count > 0)
                GetComponent<SettingProxy>().SetSetting(0);

        }

        private void OnTradeInventoryModified(WorldObject worldObjectModified, bool added)
        {
            // Setting 1 makes the platform launch on its own as soon as a change leaves the
            // inventory full.
            if (GetComponent<SettingProxy>().GetSetting() == 1 && _inventory.IsFull())
            {
                SendTradeRocket();
            }
        }

        public void AddToTradeSpeedMultiplier(float _speedMultiplierToAdd)
        {
            speedMultiplier += _speedMultiplierToAdd;
        }

        public void GetMachineTradeInventory(System.Action<Inventory> callback)
        {
            GetComponent<InventoryAssociatedProxy>().GetInventory((inventory, _)=>
            {
                callback?.Invoke(inventory);
            });
        }

        public ReadOnlyCollection<Group> GetMachineTradeLinkedGroups()
        {
            LinkedGroupsProxy proxy = GetComponent<LinkedGroupsProxy>();
            return proxy.GetLinkedGroups();
        }

        public void SetMachineTradeLinkedGroups(List<Group> groupsToBuy)
        {
            LinkedGroupsProxy proxy = GetComponent<LinkedGroupsProxy>();
            proxy.SetLinkedGroups(groupsToBuy);
        }

        public bool IsRocketOnSite()
        {
            return GetComponent<GrowthProxy>().GetGrowth() == 0;
        }

        public float RocketReturnsIn()
        {
            // Example: growth 40 with a 0.5 s interval leaves 60 steps, which gives 30 s.
            float updatesRemaining = 100 - GetComponent<GrowthProxy>().GetGrowth();
            return Mathf.Max(0,updatesRemaining * GetUpdateGrowthInterval());
        }

        private float GetUpdateGrowthInterval()
        {
            // A multiplier of 2 halves the interval, so 1 s becomes 0.5 s.
            return updateGrowthEvery / speedMultiplier;
        }

        public float GetTotalReturnTimeOfRocket()
        {
            // Returns minutes: 60 / interval is the number of steps per minute. A 0.6 s interval
            // gives 100 steps per minute, so the 100-step trip takes one minute.
            return 100 / (60 / GetUpdateGrowthInterval());
        }

        public void DisplayTimeToGetBack()
        {
            Debug.Log(GetTotalReturnTimeOfRocket() + " Minutes to get back");
        }
    }
}
