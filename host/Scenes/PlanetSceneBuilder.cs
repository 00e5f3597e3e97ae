using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SpaceCraft.Host
{
    // The planet scene named by the PlanetData (loaded additively by PlanetLoader): PlanetScene, the ground as
    // terrain tiles (one around the spawn point, with the yard's pit, one far away), an ore vein, a wild animals' spot, the
    // sources behind the pod, a wreck's place 100 m west of the spawn point, and a decoration far from the spawn point that
    // switches itself off while the player is far (PerformancerDisableIfFarAway).
    public class PlanetSceneBuilder
    {
        public const string SceneName = "Prime";

        public const float GroundHeight = 20f;

        public static readonly Vector3 SpawnPoint = new Vector3(500, GroundHeight, 500);

        public static readonly Vector3 OreVeinPosition = new Vector3(530, GroundHeight - 1.5f, 500);

        public static readonly Vector3 WreckPosition = new Vector3(400, GroundHeight, 500);

        public static readonly Vector3 FarRockPosition = new Vector3(620, GroundHeight, 500);

        private readonly GameAssets _assets;

        public PlanetSceneBuilder(GameAssets assets)
        {
            _assets = assets;
        }

        public void Build(Scene scene)
        {
            new GameObject("PlanetScene").AddComponent<PlanetScene>().planetList = _assets.PlanetList;

            TerrainLayer sand = _assets.Sand;
            TerrainData spawnGround = Terrain(sand, "TerrainSpawn", new Vector3(0, 0, 0));
            spawnGround.SetHeights(16, 13, new float[,] { { PlanetPropsBuilder.PitPosition.y / 200f } });
            Terrain(sand, "TerrainFar", new Vector3(2000, 0, 0));

            GameObject rock = new GameObject("FarRock");
            rock.transform.position = FarRockPosition;
            WorldPrefabs.AddModel(rock, new Vector3(4, 3, 4));
            rock.AddComponent<BoxCollider>().size = new Vector3(4, 3, 4);
            rock.AddComponent<PerformancerDisableIfFarAway>().disableIfPlayerIsFarerThan = 60;
            PlanetVisualsBuilder.BuildPlanetObjects(_assets);
            AsteroidZonesBuilder.Build(SpawnPoint);

            MachinePrefabs.OreVein(OreVeinPosition, new List<GroupData> { _assets.Groups["Iridium"] });
            new PlanetPropsBuilder(_assets).Build();
            new PlanetSourcesBuilder(_assets).Build();
            WildAnimalPrefabs.Spot();
            InstancePrefabs.PlanetWreck(WreckPosition, _assets.Groups["ProceduralInstanceGenerator"]);
            new StoryPlacesBuilder(_assets).Build();
        }

        private static TerrainData Terrain(TerrainLayer layer, string name, Vector3 position)
        {
            GameObject terrainObject = new GameObject(name);
            terrainObject.layer = LayerMask.NameToLayer(GameConfig.layerTerrainName);
            terrainObject.transform.position = position;
            TerrainData data = new TerrainData();
            data.name = name;
            data.heightmapResolution = 33;
            data.size = new Vector3(1000, 200, 1000);
            float[,] heights = new float[33, 33];
            for (int y = 0; y < 33; y++)
            {
                for (int x = 0; x < 33; x++)
                {
                    heights[y, x] = GroundHeight / 200f;
                }
            }
            data.SetHeights(0, 0, heights);
            data.terrainLayers = new[] { layer };
            Terrain terrain = terrainObject.AddComponent<Terrain>();
            terrain.terrainData = data;
            terrainObject.AddComponent<TerrainCollider>().terrainData = data;
            return data;
        }
    }
}
