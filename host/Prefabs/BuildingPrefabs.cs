using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.StandIn;

namespace SpaceCraft.Host
{
    // The buildings' prefabs with the game's machine components: the escape pod (with a crafter), a container, furniture,
    // a craft station, an energy generator, an ore extractor, a heater and a vegetube.
    public static class BuildingPrefabs
    {
        // The landing pod: a floor to stand on and a livable inside where the player breathes.
        public static GameObject EscapePod()
        {
            return Objects.CreatePrefab("EscapePod", root =>
            {
                root.AddComponent<NetworkObject>();
                root.AddComponent<ConstructibleProxy>();
                root.AddComponent<WorldObjectAssociated>();
                GameObject model = WorldPrefabs.AddModel(root, new Vector3(3, 3, 3));
                BoxCollider floor = model.AddComponent<BoxCollider>();
                floor.size = new Vector3(3, 0.2f, 3);
                floor.center = new Vector3(0, -0.1f, 0);
                GameObject inside = new GameObject("Inside");
                inside.transform.SetParent(root.transform, false);
                inside.layer = LayerMask.NameToLayer(GameConfig.layerIgnoreRaycast);
                BoxCollider insideZone = inside.AddComponent<BoxCollider>();
                insideZone.isTrigger = true;
                insideZone.size = new Vector3(3, 3, 3);
                insideZone.center = new Vector3(0, 1.5f, 0);
                inside.AddComponent<HomemadeTag>().homemadeTag = DataConfig.HomemadeTag.IsInsideLivable;
                // The pod's crafter, on the player's right as the game starts, above head height (the player walks under it):
                // a craft station.
                GameObject crafter = new GameObject("Crafter");
                crafter.transform.SetParent(root.transform, false);
                crafter.transform.localPosition = new Vector3(1.2f, 0, 0);
                BoxCollider crafterBox = crafter.AddComponent<BoxCollider>();
                crafterBox.size = new Vector3(0.5f, 0.7f, 1);
                crafterBox.center = new Vector3(0, 2.25f, 0);
                Crafter(crafter, DataConfig.CraftableIn.CraftStationT1, null);
            });
        }

        public static GameObject Container()
        {
            return WorldPrefabs.Building("Container1", new Vector3(1, 1, 1), (root, model) =>
            {
                root.AddComponent<InventoryAssociated>();
                root.AddComponent<InventoryAssociatedProxy>();
                model.AddComponent<ActionOpenable>();
                Deconstructible(root, model);
            });
        }

        // A chair or a bed: Action on it plays the emote (sitting, lying) with the player set on its seat, which is locked
        // while used; its collider is off meanwhile.
        public static GameObject Furniture(string name, Vector3 size, int emoteIndex, Vector3 seatPosition)
        {
            return WorldPrefabs.Building(name, size, (root, model) =>
            {
                GameObject seat = new GameObject("Seat");
                seat.transform.SetParent(root.transform, false);
                seat.transform.localPosition = seatPosition;
                seat.AddComponent<LockNetworkPlayerPosition>();
                ActionPlayEmote emote = model.AddComponent<ActionPlayEmote>();
                Serialized.Set(emote, "_emoteIndex", emoteIndex);
                Serialized.Set(emote, "_targetPosition", seat.transform);
                Serialized.Set(emote, "_colliders", new Collider[] { model.GetComponent<BoxCollider>() });
            });
        }

        public static GameObject CraftStation()
        {
            return WorldPrefabs.Building("CraftStation1", new Vector3(1.5f, 1, 1), (root, model) =>
            {
                Crafter(model, DataConfig.CraftableIn.CraftStationT1, null);
                Deconstructible(root, model);
            });
        }

        // The crafter of a part that the player acts on: what it crafts in the world appears at the spawn (a model, whose
        // renderer the craft animation reads), by default a small one 1 m above the part.
        public static ActionCrafter Crafter(GameObject part, DataConfig.CraftableIn identifier, GameObject spawn)
        {
            ActionCrafter crafter = part.AddComponent<ActionCrafter>();
            crafter.craftableIdentifier = identifier;
            if (spawn == null)
            {
                spawn = WorldPrefabs.AddModel(part, new Vector3(0.3f, 0.3f, 0.3f));
                spawn.name = "CraftSpawn";
                spawn.transform.localPosition = new Vector3(0, 1, 0);
            }
            crafter.craftSpawn = spawn;
            crafter.audioOnCraft = part.AddComponent<AudioSource>();
            return crafter;
        }

        public static GameObject EnergyGenerator()
        {
            return WorldPrefabs.Building("EnergyGenerator1", new Vector3(1, 3, 1), Deconstructible);
        }

        public static GameObject OreExtractor(params GroupDataItem[] ores)
        {
            return WorldPrefabs.Building("OreExtractor1", new Vector3(2, 3, 2), (root, model) =>
            {
                MachineGenerator generator = root.AddComponent<MachineGenerator>();
                generator.spawnEveryXSec = 40;
                generator.groupDatas = new List<GroupData>(ores);
                root.AddComponent<InventoryAssociated>();
                root.AddComponent<InventoryAssociatedProxy>();
                root.AddComponent<RequireEnergy>();
                model.AddComponent<ActionOpenable>();
                Deconstructible(root, model);
            });
        }

        public static GameObject Heater()
        {
            return WorldPrefabs.Building("Heater1", new Vector3(1, 2, 1), (root, model) =>
            {
                root.AddComponent<RequireEnergy>();
                Deconstructible(root, model);
            });
        }

        public static GameObject Vegetube()
        {
            return WorldPrefabs.Building("Vegetube1", new Vector3(1, 1.5f, 1), (root, model) =>
            {
                MachineGrower grower = root.AddComponent<MachineGrower>();
                grower.growSpeed = 1;
                grower.spawnPoint = new GameObject("SpawnPoint");
                grower.spawnPoint.transform.SetParent(root.transform, false);
                grower.spawnPoint.transform.localPosition = new Vector3(0, 1, 0);
                root.AddComponent<GrowthProxy>();
                root.AddComponent<InventoryAssociated>();
                root.AddComponent<InventoryAssociatedProxy>();
                root.AddComponent<RequireEnergy>();
                model.AddComponent<ActionOpenable>().uiType = DataConfig.UiType.Container;
                Deconstructible(root, model);
            });
        }

        // On a collider of its own beside the model's: ActionDeconstructible puts it on the deconstruction layer, which
        // only the multitool's deconstruct mode aims at.
        public static void Deconstructible(GameObject root, GameObject model)
        {
            GameObject deconstruct = new GameObject("Deconstruct");
            deconstruct.transform.SetParent(model.transform, false);
            BoxCollider modelBox = model.GetComponent<BoxCollider>();
            BoxCollider box = deconstruct.AddComponent<BoxCollider>();
            box.size = modelBox.size;
            box.center = modelBox.center;
            ActionDeconstructible deconstructible = deconstruct.AddComponent<ActionDeconstructible>();
            deconstructible.gameObjectRoot = root;
            deconstructible.deconstructTime = 1;
        }
    }
}
