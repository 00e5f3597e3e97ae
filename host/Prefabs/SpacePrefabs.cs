using System.Collections.Generic;
using Cinemachine;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.StandIn;

namespace SpaceCraft.Host
{
    // The prefabs of what goes to space: a rocket, its launch platform, the space multiplier that keeps the launched
    // rockets, the trade platform with its trade rocket and the departure platform. The parts a player uses stand on the
    // platform's -x side at eye height (a launch button, a screen that opens the machine's window), which its ghost turns
    // to the player.
    public static class SpacePrefabs
    {
        public static readonly string[] EndingIds = { "Sentinel", "Riley", "Wardens", "HumbleSentinel", "HumbleStarform", "HumbleSolo" };

        // A rocket standing where it was crafted: networked, its collider on the root (ActionSendInSpace finds it there).
        public static GameObject Rocket(string name)
        {
            return Objects.CreatePrefab(name, root =>
            {
                root.AddComponent<NetworkObject>();
                root.AddComponent<WorldObjectAssociated>();
                AddRocketParts(root);
                BoxCollider box = root.AddComponent<BoxCollider>();
                box.size = new Vector3(1, 4, 1);
                box.center = new Vector3(0, 2, 0);
            });
        }

        // Launch platform: RocketCrafter crafts a rocket onto its RocketLocation (none while one stands there); LaunchButton
        // sends it, RocketsScreen opens the Rockets window.
        public static GameObject LaunchPlatform()
        {
            return WorldPrefabs.Building("Launchpad1", new Vector3(4, 0.5f, 4), (root, model) =>
            {
                ConstructionPrefabs.FrontToPlayer(root);
                GameObject location = WorldPrefabs.AddModel(root, new Vector3(0.3f, 0.3f, 0.3f));
                location.name = "RocketLocation";
                location.transform.localPosition = new Vector3(0, 0.5f, 0);
                Part(root, "LaunchButton", -0.6f).AddComponent<ActionSendInSpace>().locationGameObject = location;
                OpenUi(root, "RocketsScreen", 0.6f, DataConfig.UiType.Rockets);
                BuildingPrefabs.Crafter(Part(root, "RocketCrafter", 0), DataConfig.CraftableIn.CraftRocket, location).cantCraftIfSpawnContainsObject = true;
            });
        }

        // Kept at GameConfig.spaceLocation: its inventory holds the launched rockets, which multiply the unit.
        public static GameObject SpaceMultiplier(DataConfig.WorldUnitType unitType)
        {
            return Objects.CreatePrefab("SpaceMultiplier" + unitType, root =>
            {
                root.AddComponent<NetworkObject>();
                root.AddComponent<ConstructibleProxy>();
                root.AddComponent<WorldObjectAssociated>();
                root.AddComponent<InventoryAssociated>();
                root.AddComponent<InventoryAssociatedProxy>();
                root.AddComponent<WorldUnitMultiplierViaInventory>().worldUnitType = unitType;
            });
        }

        // Trade platform: its inventory is what the trade rocket sells; TradeScreen opens the Trade window, LaunchButton
        // sends the rocket, which lands back on Landing.
        public static GameObject TradePlatform()
        {
            return WorldPrefabs.Building("TradePlatform1", new Vector3(4, 0.5f, 4), (root, model) =>
            {
                ConstructionPrefabs.FrontToPlayer(root);
                GameObject landing = Child(root, "Landing", true);
                landing.transform.localPosition = new Vector3(0, 0.5f, 0);
                GameObject rocket = Child(landing, "TradeRocket", true);
                WorldPrefabs.AddModel(rocket, new Vector3(1, 4, 1));
                AddRocketParts(rocket);
                MachineRocketLand land = rocket.AddComponent<MachineRocketLand>();
                land.targetObject = landing;
                land.speed = 40;
                land.particlesIgnite = new List<ParticleSystem>();
                land.audioIgnite = new List<AudioSource>();
                land.enabled = false;

                MachineTradePlatform platform = root.AddComponent<MachineTradePlatform>();
                platform.rocket = rocket;
                platform.landingSpace = landing;
                platform.updateGrowthEvery = 1;
                root.AddComponent<GrowthProxy>();
                root.AddComponent<LinkedGroupsProxy>();
                root.AddComponent<SettingProxy>();
                root.AddComponent<InventoryAssociated>();
                root.AddComponent<InventoryAssociatedProxy>();
                ActionOpenable openable = Part(root, "TradeContainer", 0).AddComponent<ActionOpenable>();
                openable.settingType = DataConfig.UiSettingType.AutoLaunchTradeRocket;
                openable.infosHoverLocalizationId = "UI_Infos_TradePlatform";
                OpenUi(root, "TradeScreen", 0.6f, DataConfig.UiType.Trade);
                Part(root, "LaunchButton", -0.6f).AddComponent<ActionSendTradeRocket>();
            });
        }

        // Departure platform: DepartureScreen opens its window; an ending seats the player and sends the platform's rocket.
        public static GameObject DeparturePlatform(GameAssets assets)
        {
            return WorldPrefabs.Building("DeparturePlatform", new Vector3(4, 0.5f, 4), (root, model) =>
            {
                ConstructionPrefabs.FrontToPlayer(root);
                MachineDeparturePlatform departure = root.AddComponent<MachineDeparturePlatform>();
                root.AddComponent<CinemachineImpulseSource>();
                root.AddComponent<InventoryAssociated>();
                root.AddComponent<InventoryAssociatedProxy>();
                Part(root, "DepartureContainer", 0).AddComponent<ActionOpenable>();
                OpenUi(root, "DepartureScreen", 0.6f, DataConfig.UiType.DeparturePlatform);

                GameObject rocket = Child(root, "DepartureRocket", true);
                AddRocketParts(rocket);
                GameObject seat = Child(rocket, "Seat", true);
                seat.transform.localPosition = new Vector3(0, 0.5f, 0);
                List<MusicData> musics = new List<MusicData>();
                foreach (string ending in EndingIds)
                {
                    MusicData music = ScriptableObject.CreateInstance<MusicData>();
                    music.name = "Ending" + ending;
                    music.musicTrack = AudioClip.Create(music.name, 44100 * 180, 2, 44100, false);
                    musics.Add(music);
                }
                Serialized.Set(departure, "_inputMap", assets.Controls.Asset);
                Serialized.Set(departure, "_sitTransform", seat.transform);
                Serialized.Set(departure, "_toActivateRoot", Child(root, "ToActivate", false));
                Serialized.Set(departure, "_exteriorView", Child(root, "ExteriorView", false));
                Serialized.Set(departure, "_rocket", rocket.GetComponent<MachineRocket>());
                Serialized.Set(departure, "_idOfFinalGameObjects", new List<string>(EndingIds));
                Serialized.Set(departure, "_finalMusics", musics);
                Serialized.Set(departure, "_collidersToRemove", new Collider[] { model.GetComponent<Collider>() });
            });
        }

        private static GameObject Child(GameObject parent, string name, bool active)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            child.SetActive(active);
            return child;
        }

        private static void AddRocketParts(GameObject rocket)
        {
            MachineRocket machineRocket = rocket.AddComponent<MachineRocket>();
            machineRocket.particlesIgnite = new List<ParticleSystem>();
            machineRocket.audioIgnite = new List<AudioSource> { rocket.AddComponent<AudioSource>() };
        }

        private static void OpenUi(GameObject root, string name, float z, DataConfig.UiType uiType)
        {
            Serialized.Set(Part(root, name, z).AddComponent<ActionOpenUi>(), "uiType", uiType);
        }

        // A part the player aims at: a small box on the platform's -x edge at eye height, z along that edge.
        private static GameObject Part(GameObject root, string name, float z)
        {
            GameObject part = new GameObject(name);
            part.transform.SetParent(root.transform, false);
            part.transform.localPosition = new Vector3(-2.2f, 1.2f, z);
            BoxCollider box = part.AddComponent<BoxCollider>();
            box.size = new Vector3(0.4f, 0.8f, 0.5f);
            box.center = new Vector3(0, 0.4f, 0);
            return part;
        }
    }
}
