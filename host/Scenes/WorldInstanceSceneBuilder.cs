using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SpaceCraft.Host
{
    // A world instance scene (loaded additively when a portal opens, its roots moved to WorldInstanceHandler's place):
    // a ground, where the player comes out, where a wreck stands, the scene's variation (one or two of three heaps of
    // debris) and two places where a resource lies by the instance's seed.
    public class WorldInstanceSceneBuilder
    {
        public const string SceneName = "WorldInstanceWrecks";

        private readonly GameAssets _assets;

        public WorldInstanceSceneBuilder(GameAssets assets)
        {
            _assets = assets;
        }

        public void Build(Scene scene)
        {
            GameObject root = new GameObject("WorldInstance");
            BoxCollider ground = root.AddComponent<BoxCollider>();
            ground.size = new Vector3(120, 1, 120);
            ground.center = new Vector3(0, -0.5f, 0);
            WorldInstanceScene instance = root.AddComponent<WorldInstanceScene>();
            instance.possibleSpawnLocations = new List<GameObject> { Child(root, "PlayerSpawn", new Vector3(0, 0, -20)) };
            instance.wreckEntries = new List<GameObject> { Child(root, "WreckEntry", new Vector3(0, 0, 10)) };
            WorldVariation variation = root.AddComponent<WorldVariation>();
            variation.randomObjects1 = new List<WorldVariationObject> { Debris(root, 1, new Vector3(-12, 0, -6)), Debris(root, 2, new Vector3(12, 0, -6)), Debris(root, 3, new Vector3(0, 0, 28)) };
            variation.numberOfThoseObjects1 = new Vector2(1, 2);
            instance.worldVariations = new List<WorldVariation> { variation };
            foreach (float x in new[] { -3f, 3f })
            {
                InstancePrefabs.PropSpot(root, new Vector3(x, 0, -14), true, (33, Prefab("Iron")), (33, Prefab("Cobalt")), (33, Prefab("Silicon")));
            }
        }

        // A heap of debris that the scene's variation shows or not, by the instance's seed.
        private static WorldVariationObject Debris(GameObject root, int number, Vector3 position)
        {
            GameObject debris = WorldPrefabs.Prop("Debris" + number, new Vector3(2, 1.5f, 2));
            debris.transform.SetParent(root.transform, false);
            debris.transform.localPosition = position;
            return debris.AddComponent<WorldVariationObject>();
        }

        private GameObject Prefab(string groupId)
        {
            return _assets.Groups[groupId].associatedGameObject;
        }

        private static GameObject Child(GameObject root, string name, Vector3 position)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(root.transform, false);
            child.transform.localPosition = position;
            return child;
        }
    }
}
