using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft.Host
{
    // What a new game finds behind the pod (the player faces +x from the spawn point), world objects from the scene, once
    // each: a row of rocks along -x to mine (iron, cobalt, silicon: the first crafts and buildings, until an ore extractor
    // runs), and beside it a wreck container holding seeds, a bee and two flowers (growers, genetics).
    public class PlanetSourcesBuilder
    {
        public static readonly Vector3 RocksStart = PlanetSceneBuilder.SpawnPoint + new Vector3(-4, 0, 0);

        public static readonly Vector3 CratePosition = PlanetSceneBuilder.SpawnPoint + new Vector3(-4, 0, 3);

        private readonly GameAssets _assets;

        public PlanetSourcesBuilder(GameAssets assets)
        {
            _assets = assets;
        }

        public void Build()
        {
            string[] ores = { "Iron", "Iron", "Iron", "Iron", "Cobalt", "Cobalt", "Silicon" };
            for (int i = 0; i < ores.Length; i++)
            {
                Minable("Rock" + ores[i], RocksStart - new Vector3(1.1f * i, 0, 0), 101000201 + i, _assets.Groups[ores[i]]);
            }

            GameObject crate = FromScene("SupplyCrate", CratePosition, new Vector3(1, 1, 1), 101000220, _assets.Groups["WreckContainer"]);
            crate.AddComponent<InventoryAssociated>();
            InventoryFromScene loot = crate.AddComponent<InventoryFromScene>();
            Serialized.Set(loot, "size", 8);
            List<GroupData> groups = new List<GroupData>();
            foreach (string id in new[] { "Vegetable0Seed", "Tree0Seed", "Bee1", "FlowerRed", "FlowerBlue" })
            {
                groups.Add(_assets.Groups[id]);
            }
            Serialized.Set(loot, "everyTimeGroups", groups);
            Serialized.Set(loot, "someTimesGroups", new List<GroupData>());
            Serialized.Set(loot, "chanceForEachGroup", 1);
            crate.AddComponent<ActionOpenable>();
        }

        // A rock the player mines into the group's item.
        public static GameObject Minable(string name, Vector3 position, int id, GroupData group)
        {
            GameObject rock = FromScene(name, position, new Vector3(1, 2.4f, 1), id, group);
            rock.AddComponent<ActionMinable>();
            return rock;
        }

        // A world object of the scene: its model and collider standing at the position, its id and group.
        private static GameObject FromScene(string name, Vector3 position, Vector3 size, int id, GroupData group)
        {
            GameObject thing = new GameObject(name);
            thing.transform.position = position;
            WorldPrefabs.AddModel(thing, size);
            BoxCollider box = thing.AddComponent<BoxCollider>();
            box.size = size;
            box.center = new Vector3(0, size.y / 2, 0);
            Serialized.Set(thing.AddComponent<WorldUniqueId>(), "worldUniqueId", id);
            thing.AddComponent<WorldObjectFromScene>().SetGroupData(group);
            return thing;
        }
    }
}
