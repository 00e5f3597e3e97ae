using System;
using System.Collections.Generic;
using System.Reflection;
using Tessera;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.StandIn;

namespace SpaceCraft.Host
{
    // The prefabs of procedural instances: the portal generator (its portal opens when an instance is open), the return
    // portal created in the instance, the tunnel the player waits in between both, and the wreck generator
    // (GenerateOnTrigger: its tiles are laid from the seed when a player enters it) with its entrance, vault, socket and
    // piece.
    public static class InstancePrefabs
    {
        public static GameObject PortalGenerator(PlayerControls controls)
        {
            InputActionReference[] inTunnel = { controls.Reference("Move"), controls.Reference("Jump") };
            GameObject returnPortal = Objects.CreatePrefab("ReturnPortal", root => Portal(root, new Vector3(0, 0, 3), inTunnel));
            return WorldPrefabs.Building("PortalGenerator1", new Vector3(3, 3, 1), (root, model) =>
            {
                model.AddComponent<ActionUsePortalGenerator>();
                GameObject portal = new GameObject("Portal");
                portal.transform.SetParent(root.transform, false);
                portal.transform.localPosition = new Vector3(3.5f, 0, -1.5f);
                MachinePortalGenerator generator = root.AddComponent<MachinePortalGenerator>();
                generator.machinePortal = Portal(portal, new Vector3(0, 0, -3), inTunnel);
                generator.returnPortalGameObject = returnPortal;
                generator.particlesOnOpen = new List<ParticleSystem> { portal.AddComponent<ParticleSystem>() };
                generator.soundOnOpening = root.AddComponent<AudioSource>();
                generator.soundOnClose = root.AddComponent<AudioSource>();
                generator.soundIsOpen = root.AddComponent<AudioSource>();
            });
        }

        // The world instances the portal generator offers: their scene and the ingredients their recipes take.
        public static WorldInstanceGeneratorData InstanceScenes(GameAssets assets)
        {
            WorldInstanceGeneratorData data = ScriptableObject.CreateInstance<WorldInstanceGeneratorData>();
            data.name = "WorldInstanceGeneratorData";
            data.instanceSceneNamesCommon.Add(WorldInstanceSceneBuilder.SceneName);
            data.instanceSceneNamesUnCommon.Add(WorldInstanceSceneBuilder.SceneName);
            data.instanceSceneNamesRare.Add(WorldInstanceSceneBuilder.SceneName);
            data.basePossibleIngredients = new List<GroupDataItem> { assets.Item("Iron"), assets.Item("Cobalt") };
            data.rarePossibleIngredients = new List<GroupDataItem> { assets.Item("Silicon") };
            return data;
        }

        // Where an open instance's scene is placed: far above the planet.
        public static GameObject InstancesPlace(GameObject parent)
        {
            GameObject place = new GameObject("WorldInstancesPlace");
            place.transform.SetParent(parent.transform, false);
            place.transform.position = new Vector3(500, 1500, 500);
            return place;
        }

        // ProceduralInstancesHandler's generators (its serialized GeneratorData): the wreck generator, its tiles each with a
        // place for a loot container.
        public static void SetGenerators(ProceduralInstancesHandler instances, GameAssets assets)
        {
            FieldInfo field = typeof(ProceduralInstancesHandler).GetField("_generators", BindingFlags.Instance | BindingFlags.NonPublic);
            Type dataType = field.FieldType.GetElementType();
            object wreck = Activator.CreateInstance(dataType);
            GroupData container = assets.Groups["WreckContainer"];
            GameObject generator = WreckGenerator(container, Tile("WreckFloor", 0.2f, container), Tile("WreckWall", 3, container));
            WreckParts(generator, assets.Groups["WreckSocket"], assets.Groups["WreckPilar1"]);
            Serialized.Set(wreck, "generator", generator);
            Array generators = Array.CreateInstance(dataType, 1);
            generators.SetValue(wreck, 0);
            field.SetValue(instances, generators);
        }

        // A wreck's place on the planet (ProceduralSceneInstance, a world object of the scene): the wreck generator is made
        // there once per save, seeded by the world seed and the place.
        public static void PlanetWreck(Vector3 position, GroupData generatorGroup)
        {
            GameObject spot = new GameObject("PlanetWreck");
            spot.transform.position = position;
            Serialized.Set(spot.AddComponent<WorldUniqueId>(), "worldUniqueId", 101000080);
            spot.AddComponent<WorldObjectFromScene>().SetGroupData(generatorGroup);
            spot.AddComponent<ProceduralSceneInstance>();
        }

        // Where the player waits while going through a portal: a floor far from everything.
        public static GameObject PortalTunnel()
        {
            return Objects.CreatePrefab("PortalTunnel", root =>
            {
                BoxCollider floor = root.AddComponent<BoxCollider>();
                floor.size = new Vector3(6, 0.2f, 6);
                floor.center = new Vector3(0, -0.1f, 0);
            });
        }

        // The loot container of wrecks (an item: the world holds it in a network container with its inventory), filled when
        // it is generated: iron and a blueprint chip always, cobalt or titanium by chance, and loot by the terraformation
        // stage and the instance.
        public static GroupDataItem WreckContainer(GameAssets assets)
        {
            return OpenableItem("WreckContainer", new Vector3(1, 2, 0.8f), 8, root =>
            {
                InventoryFromScene loot = root.AddComponent<InventoryFromScene>();
                Serialized.Set(loot, "size", 8);
                Serialized.Set(loot, "everyTimeGroups", new List<GroupData> { assets.Item("Iron"), assets.Item("BlueprintT1") });
                Serialized.Set(loot, "chanceForEachGroup", 50);
                Serialized.Set(loot, "someTimesGroups", new List<GroupData> { assets.Item("Cobalt"), assets.Item("Titanium") });
                Serialized.Set(loot, "terraStageLootAdded", 4);
                Serialized.Set(loot, "hasWorldInstanceLoot", true);
                InventoryLootDependingOnGameSettings randomOresLoot = root.AddComponent<InventoryLootDependingOnGameSettings>();
                randomOresLoot.activateOnRandomizeOres = true;
                randomOresLoot.increaseSize = 2;
                randomOresLoot.groupsToAddRandomly = new List<GroupData> { assets.Item("Cobalt"), assets.Item("Silicon") };
                randomOresLoot.chanceForEachGroup = 50;
            });
        }

        // The socket of wrecks (an item: the world holds it in a network container with its inventory of one): filled, it
        // tells the wreck generator's EventDispatcher (InventoryEventIfFull), which opens the wreck's vault.
        public static GroupDataItem WreckSocket()
        {
            return OpenableItem("WreckSocket", new Vector3(0.6f, 1, 0.6f), 1, root =>
            {
                root.AddComponent<InventoryEventIfFull>().audioOnFull = root.AddComponent<AudioSource>();
            });
        }

        // A piece of wrecks: a building that the generation makes (the wreck's, not one the player built; its deconstruct
        // icon shows when aimed at; the generation asks its id of its WorldObjectAssociatedProxy), deconstructed for its
        // recipe.
        public static GroupDataConstructible WreckPiece(GameAssets assets)
        {
            GameObject prefab = WorldPrefabs.Building("WreckPilar1", new Vector3(1, 3, 1), (root, model) =>
            {
                root.AddComponent<WorldObjectAssociatedProxy>();
                BuildingPrefabs.Deconstructible(root, model);
            });
            GroupDataConstructible piece = GroupAssets.Constructible("WreckPilar1", prefab, DataConfig.GroupCategory.Null, assets.Item("Iron"), assets.Item("Cobalt"));
            piece.hideInCrafter = true;
            return piece;
        }

        // The loot of containers: by the first terraformation stage, and in world instances by their rarity (very rare: the
        // endings' warden key and golden effigy).
        public static void SetLoot(InventoryLootHandler loot, GameAssets assets)
        {
            loot.lootTerraStages = new List<InventoryLootStage> { LootStage(assets.TerraformStages[0], assets.Item("Iron"), assets.Item("Cobalt"), assets.Item("Silicon")) };
            loot.lootWorldInstances = LootStage(null, assets.Item("Silicon"), assets.Item("Titanium"), assets.Item("Iridium"));
            loot.lootWorldInstances.veryRareItems = new List<GroupData> { assets.Logistics.WardenKey, assets.Logistics.GoldenEffigy };
        }

        // A place where the generation puts a prop by its chance, from the seed (as a world object when networkObjects).
        public static void PropSpot(GameObject parent, Vector3 position, bool networkObjects, params (int, GameObject)[] props)
        {
            GameObject spot = new GameObject("PropSpot");
            spot.transform.SetParent(parent.transform, false);
            spot.transform.localPosition = position;
            RandomizePropData data = spot.AddComponent<RandomizePropData>();
            data.networkObjects = networkObjects;
            data.ignoreIfGenerated = new RandomizePropData[0];
            data.props = Array.ConvertAll(props, p => new RandomizePropData.RandomData { chancePourcentage = p.Item1, prop = p.Item2 });
        }

        private static InventoryLootStage LootStage(TerraformStage stage, GroupData common, GroupData unCommon, GroupData rare)
        {
            InventoryLootStage loot = ScriptableObject.CreateInstance<InventoryLootStage>();
            loot.terraStage = stage;
            loot.commonItems = new List<GroupData> { common };
            loot.unCommonItems = new List<GroupData> { unCommon };
            loot.rareItems = new List<GroupData> { rare };
            return loot;
        }

        // The wreck's generator: a trigger sphere around it and where the player arrives; entering it lays a grid of tiles
        // (floors and walls) and puts two loot containers at the places the tiles hold.
        private static GameObject WreckGenerator(GroupData container, params GameObject[] tiles)
        {
            return Objects.CreatePrefab("WreckGenerator", root =>
            {
                root.AddComponent<NetworkObject>();
                SphereCollider zone = root.AddComponent<SphereCollider>();
                zone.isTrigger = true;
                zone.radius = 32;
                GameObject tilesRoot = new GameObject("Tiles");
                tilesRoot.transform.SetParent(root.transform, false);
                TesseraGenerator tessera = tilesRoot.AddComponent<TesseraGenerator>();
                tessera.size = new Vector3(3, 1, 3);
                tessera.cellSize = new Vector3(4, 3, 4);
                foreach (GameObject tile in tiles)
                {
                    tessera.tiles.Add(new TileEntry { tile = tile.GetComponent<TesseraTile>() ?? tile.AddComponent<TesseraTile>(), weight = 1 });
                }
                GameObject props = new GameObject("RandomProps");
                props.transform.SetParent(root.transform, false);
                GenerateOnTrigger generate = root.AddComponent<GenerateOnTrigger>();
                Serialized.Set(generate, "_generator", tessera);
                Serialized.Set(generate, "_randomGeneratedPropsContainer", props);
                FieldInfo limitedField = typeof(GenerateOnTrigger).GetField("_limitedGroups", BindingFlags.Instance | BindingFlags.NonPublic);
                object limited = Activator.CreateInstance(limitedField.FieldType.GetGenericArguments()[0]);
                Serialized.Set(limited, "groupData", container);
                Serialized.Set(limited, "maxQuantity", 2);
                System.Collections.IList limitedGroups = (System.Collections.IList)Activator.CreateInstance(limitedField.FieldType);
                limitedGroups.Add(limited);
                limitedField.SetValue(generate, limitedGroups);
            });
        }

        // An item of wrecks that the world holds in a network container with its inventory: its model and collider, opened
        // by Action.
        private static GroupDataItem OpenableItem(string id, Vector3 size, int inventorySize, Action<GameObject> parts)
        {
            GameObject prefab = Objects.CreatePrefab(id, root =>
            {
                WorldPrefabs.AddModel(root, size);
                BoxCollider box = root.AddComponent<BoxCollider>();
                box.size = size;
                box.center = new Vector3(0, size.y / 2, 0);
                root.AddComponent<ActionOpenable>();
                root.AddComponent<InventoryAssociated>();
                parts(root);
            });
            GroupDataItem item = GroupAssets.Internal(GroupAssets.Item(id, prefab));
            item.inventorySize = inventorySize;
            return item;
        }

        // The wreck's own parts: its entrance (OpenDoorBasedOnGeneration: two doors slide apart as the wreck is generated, a
        // blocker stands in the way until they are open), a vault door that its EventDispatcher opens while the socket
        // is full, and the places of the socket and of a piece.
        private static void WreckParts(GameObject generator, GroupData socket, GroupData piece)
        {
            GameObject entrance = new GameObject("Entrance");
            entrance.transform.SetParent(generator.transform, false);
            entrance.transform.localPosition = new Vector3(0, 0, -6.5f);
            entrance.transform.localRotation = Quaternion.Euler(0, 90, 0); // the doors slide along its z, the wreck's x
            OpenDoorBasedOnGeneration doors = entrance.AddComponent<OpenDoorBasedOnGeneration>();
            Serialized.Set(doors, "_generator", generator.GetComponent<GenerateOnTrigger>());
            Serialized.Set(doors, "_doorLeft", Door(entrance, "DoorLeft", new Vector3(0, 0, -1), new Vector3(0.2f, 3, 2)));
            Serialized.Set(doors, "_doorRight", Door(entrance, "DoorRight", new Vector3(0, 0, 1), new Vector3(0.2f, 3, 2)));
            Serialized.Set(doors, "_blocker", WorldPrefabs.Part(entrance, "Blocker", Vector3.zero, new Vector3(0.5f, 3, 4)));
            Serialized.Set(doors, "_openOffset", 2f);

            GameObject vault = Door(generator, "VaultDoor", new Vector3(2, 0, -4.5f), new Vector3(2, 3, 0.2f));
            EventDispatcher dispatcher = generator.AddComponent<EventDispatcher>();
            PersistentCalls.Add(dispatcher.onEventTrue, vault.SetActive, false);
            PersistentCalls.Add(dispatcher.onEventFalse, vault.SetActive, true);
            PropSpot(generator, new Vector3(-2, 0.1f, -4.5f), true, (100, socket.associatedGameObject));
            PropSpot(generator, new Vector3(-4, 0.1f, 4), true, (100, piece.associatedGameObject));
        }

        // A door of the wreck: its model and collider.
        private static GameObject Door(GameObject parent, string name, Vector3 position, Vector3 size)
        {
            GameObject door = WorldPrefabs.Part(parent, name, position, size);
            WorldPrefabs.AddModel(door, size);
            return door;
        }

        // A wreck tile: a floor piece with a wall or without, and a place for a loot container in a corner.
        private static GameObject Tile(string name, float wallHeight, GroupData container)
        {
            return Objects.CreatePrefab(name, root =>
            {
                root.AddComponent<TesseraTile>();
                WorldPrefabs.AddModel(root, new Vector3(4, wallHeight, 4));
                BoxCollider floor = root.AddComponent<BoxCollider>();
                floor.size = new Vector3(4, 0.2f, 4);
                PropSpot(root, new Vector3(1.4f, 0.1f, 1.4f), true, (100, container.associatedGameObject));
            });
        }

        // A portal: a trigger the player walks into, and the place where a player coming through it goes out; the player
        // does not move in the tunnel.
        private static MachinePortal Portal(GameObject parent, Vector3 exit, InputActionReference[] inTunnel)
        {
            BoxCollider door = parent.AddComponent<BoxCollider>();
            door.isTrigger = true;
            door.size = new Vector3(2, 3, 0.5f);
            door.center = new Vector3(0, 1.5f, 0);
            MachinePortal portal = parent.AddComponent<MachinePortal>();
            portal.exitPosition = new GameObject("Exit");
            portal.exitPosition.transform.SetParent(parent.transform, false);
            portal.exitPosition.transform.localPosition = exit;
            portal.inputsToDisableInTunnel = inTunnel;
            return portal;
        }
    }
}
