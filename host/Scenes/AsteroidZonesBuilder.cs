using UnityEngine;

namespace SpaceCraft.Host
{
    // The planet's asteroid zones (AsteroidZone): a box high in the sky where asteroids appear, and the ground around the
    // spawn area where they may land.
    public static class AsteroidZonesBuilder
    {
        public static void Build(Vector3 center)
        {
            Zone("AsteroidSpawnBox", center + new Vector3(0, 180, 0), new Vector3(200, 20, 200)).isSpawnBow = true;
            Zone("AsteroidLandingZone", center, new Vector3(400, 60, 400)).isAuthorizedPlace = true;
        }

        private static AsteroidZone Zone(string name, Vector3 position, Vector3 size)
        {
            GameObject zone = new GameObject(name);
            zone.layer = LayerMask.NameToLayer(GameConfig.layerIgnoreRaycast);
            zone.transform.position = position;
            BoxCollider box = zone.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = size;
            return zone.AddComponent<AsteroidZone>();
        }
    }
}
