using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft.Host
{
    // What the planet scene holds for the player around the yard (40 m from the spawn point, the player facing +x from
    // YardPoint): a rock of iron to mine in front, a pond to drink at (with a water filter) and swim in behind, a
    // breathable area on the left, a damage zone on the right, a 30 m high spire beyond the breathable area, and a no-fly
    // zone (no jetpack) ahead on the left, 20 m high; far on the right (94 m south of the pod) a pit, a heightmap sample
    // 12 m down, with the trigger under the terrain at its floor. The wild life follows the player's farms: a flock of
    // butterflies above the yard (the larvae the farms hold, else its default butterflies), and tree seeds that the
    // growers hold spread on the floor behind the yard on the right. The spire's foot takes the player to its top, a sign
    // ahead on the left tells the blue sky's value, a zone behind on the left has its own environment, and far ahead two
    // larvae zones: one without larvae on the right, one adding bees to the larvae on the left.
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

        public static readonly Vector3 WildFlockPosition = YardPoint + new Vector3(0, 5, 0);

        public static readonly Vector3 WildPlantsPosition = YardPoint + new Vector3(-10, 0, -15);
        public static readonly Vector3 StageSignPosition = YardPoint + new Vector3(3, 0, 3);

        public static readonly Vector3 EnvironmentZonePosition = YardPoint + new Vector3(-8, 0, 10);

        public static readonly Vector3 NoLarvaeZonePosition = YardPoint + new Vector3(20, 0, -10);

        public static readonly Vector3 BeeLarvaeZonePosition = YardPoint + new Vector3(20, 0, 10);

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

            GameObject flock = Zone("WildFlock", WildFlockPosition, new Vector3(10, 4, 10), GameConfig.layerIgnoreRaycast, null);
            FlockController flockController = flock.AddComponent<FlockController>();
            flockController.areaCollider = flock.GetComponent<BoxCollider>();
            flockController.sizeOfChildren = 1;
            flockController.addFlockDependingOnPlayerBuilds = true;
            flockController.typeOfFlockToAdd = DataConfig.ItemSubCategory.LarvaeButterfly;
            flockController.defaultAddFlockChild = new List<GroupData> { _assets.Groups["Butterfly1"] };
            flockController.numberAutoAdd = 4;

            GameObject plants = new GameObject("WildPlants");
            plants.transform.position = WildPlantsPosition;
            WorldAutoSpawnerOnFloor spawner = plants.AddComponent<WorldAutoSpawnerOnFloor>();
            spawner.radius = 4;
            spawner.toSpawnObjects = new List<GameObject>();
            spawner.categoryToAutoAdd = DataConfig.ItemCategory.SeedTree;
            spawner.numberToAutoAdd = 3;
            spawner.grownThingsContainer = new GameObject("GrownThings");
            spawner.grownThingsContainer.transform.SetParent(plants.transform, false);
            spawner.size = 1;

            SpireFoot(spire);
            StageSign();
            EnvironmentZone();
            LarvaeZones();
        }

        // At the spire's foot (its side facing the yard): Action puts the player on its top.
        private static void SpireFoot(GameObject spire)
        {
            GameObject top = new GameObject("SpireTopPoint");
            top.transform.SetParent(spire.transform, false);
            top.transform.position = SpireTop;
            GameObject foot = WorldPrefabs.Prop("SpireFoot", new Vector3(1, 2, 0.6f));
            foot.transform.SetParent(spire.transform, false);
            foot.transform.localPosition = new Vector3(0, 0, -1.8f);
            ActionMovePlayer climb = foot.AddComponent<ActionMovePlayer>();
            climb.destination = top;
            climb.uiLocalizationCode = "UI_Climb";
        }

        // A sign whose hover tells the blue sky stage's value.
        private void StageSign()
        {
            GameObject sign = WorldPrefabs.Prop("StageSign", new Vector3(0.2f, 2, 1));
            sign.transform.position = StageSignPosition;
            ActionDisplayTextAndTerraValu text = sign.AddComponent<ActionDisplayTextAndTerraValu>();
            text.localizedStringId = "TERRASTAGE_BlueSky";
            text.terraStage = _assets.StageBlueSky;
        }

        // A zone with its own environment, a 6 m box (a unit box scaled, as its blending reads the scale) around the
        // ground: a green fog close by and a dim light, blended in from its middle half.
        private static void EnvironmentZone()
        {
            GameObject zone = new GameObject("EnvironmentZone");
            zone.transform.position = EnvironmentZonePosition;
            zone.transform.localScale = new Vector3(6, 6, 6);
            zone.layer = LayerMask.NameToLayer(GameConfig.layerIgnoreRaycast);
            zone.AddComponent<BoxCollider>().isTrigger = true;
            EnvironmentVolume volume = zone.AddComponent<EnvironmentVolume>();
            volume.blendDistance = 0.5f;
            EnvironmentVolumeVariables environment = GameAssets.Environment("EnvYardZone", new Color(0.2f, 0.5f, 0.3f));
            environment.priority = 10;
            environment.changeFog = true;
            environment.changeFogColor = true;
            environment.changeMainLight = true;
            environment.changeEnvironmentLighting = true;
            environment.mainLightIntensity = 0.4f;
            environment.fogStart = 5;
            environment.fogEnd = 60;
            volume.environmentVolumeVariables = environment;
        }

        // Larvae zones (PlayerLarvaeAround): no larvae around the player in one, bees among them in the other.
        private void LarvaeZones()
        {
            Zone("NoLarvaeZone", NoLarvaeZonePosition, new Vector3(10, 6, 10), GameConfig.layerIgnoreRaycast, null).AddComponent<LarvaeZone>().noLarvaeZone = true;
            Zone("BeeLarvaeZone", BeeLarvaeZonePosition, new Vector3(10, 6, 10), GameConfig.layerIgnoreRaycast, null).AddComponent<LarvaeZone>().larvaesToAddToPool =
                new List<GroupDataItem> { _assets.Item("Bee1Larvae") };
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
