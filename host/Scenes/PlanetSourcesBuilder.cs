using UnityEngine;

namespace SpaceCraft.Host
{
    // What a new game finds behind the pod on the right (the player faces +x from the spawn point; the row starts 18 m behind
    // and 10 m right), world objects from the scene, once each: a row of rocks along -x to mine (iron, cobalt, silicon: the
    // first crafts and buildings, until an ore extractor runs), then seeds, a bee and two flowers lying in that row to grab
    // (growers, genetics).
    public class PlanetSourcesBuilder
    {
        public static readonly Vector3 RocksStart = PlanetSceneBuilder.SpawnPoint + new Vector3(-18, 0, -10);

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

            string[] items = { "Vegetable0Seed", "Tree0Seed", "Bee1", "FlowerRed", "FlowerBlue" };
            for (int i = 0; i < items.Length; i++)
            {
                Vector3 position = RocksStart - new Vector3(7.4f + 0.45f * i, 0, 0);
                FromScene(items[i], position, new Vector3(0.3f, 0.3f, 0.3f), 101000211 + i, _assets.Groups[items[i]]).AddComponent<ActionGrabable>();
            }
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
