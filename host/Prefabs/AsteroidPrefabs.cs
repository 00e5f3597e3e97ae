using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace SpaceCraft.Host
{
    // The asteroids of a meteor shower (AsteroidEventData): a burning rock that falls from the sky and, on impact, leaves a
    // crater, its body, debris and resources to grab (AsteroidsImpactHandler) and hurts a player outside near it.
    public static class AsteroidPrefabs
    {
        public static AsteroidEventData MeteorShower(params GroupDataItem[] resources)
        {
            AsteroidEventData shower = ScriptableObject.CreateInstance<AsteroidEventData>();
            shower.name = "MeteorShower";
            shower.asteroidGameObject = Asteroid(resources);
            shower.spawnOneEvery = 3;
            shower.maxAsteroidsSimultaneous = 2;
            shower.maxAsteroidsTotal = 2;
            shower.distanceFromPlayer = 15;
            return shower;
        }

        private static GameObject Asteroid(GroupDataItem[] resources)
        {
            return Objects.CreatePrefab("Asteroid", root =>
            {
                root.AddComponent<Rigidbody>().isKinematic = true;
                SphereCollider sphere = root.AddComponent<SphereCollider>();
                sphere.isTrigger = true;
                sphere.radius = 1;
                Asteroid asteroid = root.AddComponent<Asteroid>();
                asteroid.destroyTime = 10;
                asteroid.initialSpeedRange = new Vector2(20, 30);
                asteroid.accelerationRange = new Vector2(1, 1.5f);
                asteroid.maxAccelerationRange = new Vector2(3, 4);
                asteroid.maxScaleRange = new Vector2(2, 3);
                asteroid.fxContainerTail = Fx(root, "Tail");
                asteroid.fxContainerImpact = Fx(root, "Impact");
                asteroid.asteroidBody = WorldPrefabs.AddModel(root, new Vector3(2, 2, 2));
                asteroid.audioExplosion = root.AddComponent<AudioSource>();
                asteroid.audioTrail = root.AddComponent<AudioSource>();
                asteroid.shakeOnImpact = true;
                asteroid.doDamage = true;
                asteroid.numberOfResourceInDebris = 3;
                asteroid.groupsSelected = new List<GroupDataItem>(resources);
                asteroid.debrisRocks = new List<GameObject> { Objects.CreatePrefab("AsteroidDebris", debris => WorldPrefabs.AddModel(debris, new Vector3(0.5f, 0.5f, 0.5f))) };
                asteroid.debrisNumber = 12;
                asteroid.debrisDestroyTime = 30;
                asteroid.debrisSize = 0.5f;
                asteroid.placeAsteroidBody = true;
                asteroid.craterGameObject = Objects.CreatePrefab("AsteroidCrater", crater => WorldPrefabs.AddModel(crater, new Vector3(6, 0.5f, 6)));
                asteroid.craterDestroyTime = 120;
            });
        }

        private static GameObject Fx(GameObject root, string name)
        {
            GameObject fx = new GameObject(name);
            fx.transform.SetParent(root.transform, false);
            fx.AddComponent<ParticleSystem>();
            return fx;
        }
    }
}
