using UnityEngine;
using UnityEngine.StandIn;

namespace SpaceCraft.Host
{
    // The wild animals: a spot in the planet scene (WorldAnimalSpawnerData) has the WorldAnimalSpawnerHandler make a herd
    // there once it starts, the handler's spawner prefab, whose inventory the handler fills with DNA sequences of the
    // spot's traits (its InventorySpawnContent spawns their animals).
    public static class WildAnimalPrefabs
    {
        public const int SpotId = 101000060;

        public static readonly Vector3 SpotPosition = new Vector3(470, PlanetSceneBuilder.GroundHeight, 500);

        // The herd: a world object from the scene, of the group, taking the spot's id once made.
        public static GameObject Herd(GroupData group)
        {
            return Objects.CreatePrefab("WildAnimalSpawner", root =>
            {
                Serialized.Set(root.AddComponent<WorldObjectFromScene>(), "groupData", group);
                root.AddComponent<InventorySpawnContent>();
            });
        }

        // The spot, 30 m behind the pod: two to four sequences of species 0, each red or blue.
        public static void Spot()
        {
            GameObject spot = new GameObject("WildAnimalSpot");
            spot.transform.position = SpotPosition;
            Serialized.Set(spot.AddComponent<WorldUniqueId>(), "worldUniqueId", SpotId);
            WorldAnimalSpawnerData spawner = spot.AddComponent<WorldAnimalSpawnerData>();
            spawner.quantityRange = new Vector2Int { x = 2, y = 4 };
            spawner.traitsToUse = new[]
            {
                LogisticsAssets.Trait("WildSpecies", DataConfig.GeneticTraitType.Species, Color.black, 0, null),
                LogisticsAssets.Trait("WildRed", DataConfig.GeneticTraitType.ColorA, Color.red, 0, null),
                LogisticsAssets.Trait("WildBlue", DataConfig.GeneticTraitType.ColorA, Color.blue, 0, null)
            };
        }
    }
}
