using UnityEngine;

namespace SpaceCraft.Host
{
    // What the planet scene holds for the player around the yard (40 m from the spawn point, the player facing +x from
    // YardPoint): a rock of iron to mine in front, a pond to drink at (with a water filter) and swim in behind, a
    // breathable area on the left, a damage zone on the right, a 30 m high spire beyond the breathable area, and a no-fly
    // zone (no jetpack) ahead on the left, 20 m high; far on the right (94 m south of the pod) a pit, a heightmap sample
    // 12 m down, with the trigger under the terrain at its floor.
    public class PlanetPropsBuilder
    {
        public static readonly Vector3 YardPoint = PlanetSceneBuilder.SpawnPoint + new Vector3(0, 0, 40);

        public static readonly Vector3 RockPosition = YardPoint + new Vector3(3.2f, 0, 0);

        public static readonly Vector3 PondPosition = YardPoint + new Vector3(-8, 0, 0);

        public static readonly Vector3 BreathableAreaPosition = YardPoint + new Vector3(0, 0, 10);

        public static readonly Vector3 DamageZonePosition = YardPoint + new Vector3(0, 0, -10);

        public static readonly Vector3 NoFlyZonePosition = YardPoint + new Vector3(10, 0, 10);

        public static readonly Vector3 PitPosition = new Vector3(500, 8, 406.25f);

        public static readonly Vector3 SpireTop = YardPoint + new Vector3(0, 30, 20);

        private readonly GameAssets _assets;

        public PlanetPropsBuilder(GameAssets assets)
        {
            _assets = assets;
        }

        public void Build()
        {
            PlanetSourcesBuilder.Minable("RockIron", RockPosition, 101000001, _assets.Groups["Iron"]);

            GameObject spire = new GameObject("Spire");
            spire.transform.position = SpireTop - new Vector3(0, 30, 0);
            WorldPrefabs.AddModel(spire, new Vector3(3, 30, 3));
            BoxCollider spireCollider = spire.AddComponent<BoxCollider>();
            spireCollider.size = new Vector3(3, 30, 3);
            spireCollider.center = new Vector3(0, 15, 0);

            GameObject pond = Zone("Pond", PondPosition, new Vector3(6, 1.2f, 6), GameConfig.layerWaterName, DataConfig.HomemadeTag.IsUnderWater);
            ActionDrink drink = pond.AddComponent<ActionDrink>();
            drink.drinkValue = 20;
            drink.groupDataWaterFilter = _assets.Groups["WaterFilter"];

            Zone("BreathableArea", BreathableAreaPosition, new Vector3(4, 3, 4), GameConfig.layerIgnoreRaycast, DataConfig.HomemadeTag.IsInsideBreathableArea);

            Zone("NoFlyZone", NoFlyZonePosition, new Vector3(6, 20, 6), GameConfig.layerIgnoreRaycast, DataConfig.HomemadeTag.NoFlyZone);

            Zone("UnderTerrain", PitPosition - new Vector3(0, 2, 0), new Vector3(6, 4, 6), GameConfig.layerIgnoreRaycast, DataConfig.HomemadeTag.IsUnderTerrain);

            GameObject damage = Zone("DamageZone", DamageZonePosition, new Vector3(4, 3, 4), GameConfig.layerIgnoreRaycast, null);
            DamageZone damageZone = damage.AddComponent<DamageZone>();
            damageZone.damagePerHit = 10;
            damageZone.damageHitInterval = 1;
        }

        // A trigger box standing on the ground, tagged for PlayerDirectEnvironment when a tag is given.
        private static GameObject Zone(string name, Vector3 position, Vector3 size, string layer, DataConfig.HomemadeTag? tag)
        {
            GameObject zone = new GameObject(name);
            zone.transform.position = position;
            zone.layer = LayerMask.NameToLayer(layer);
            BoxCollider box = zone.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = size;
            box.center = new Vector3(0, size.y / 2, 0);
            if (tag.HasValue)
            {
                zone.AddComponent<HomemadeTag>().homemadeTag = tag.Value;
            }
            return zone;
        }
    }
}
