/*
 * Builds the groups of the space, trade, logistics, genetics and departure machines, then gives
 * the main planet its space-view prefab. Create runs the five builders in that order on an already
 * filled GameAssets: they read Planet and DlcPlanet, so they must run after CreatePlanet, and they
 * look up Iron, Cobalt, Container1, DNASequence and Bee1Larvae, which must already be in Groups.
 * Groups are registered through assets.Add, and the properties keep the groups and data that other
 * code asks for by role.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace SpaceCraft.Host
{
    // The groups and data of the genetics, logistics, space and trade machines: the traits of a bee and two flowers, the
    // DNA machines and the larvae the incubator grows; the drone, its station and a container (the next tier of
    // Container1); a rocket that raises the oxygen multiplier from space, its launch platform and the space multiplier
    // that keeps the launched rockets, the planet's model in the space view, the trade platform with the trade values of
    // the ores, and the departure platform with the items and the story event its endings ask for.
    public class LogisticsAssets
    {
        public const int TokensForRiley = 1000;

        public GroupDataItem Rocket { get; private set; }

        public GroupDataItem Drone { get; private set; }

        public GroupDataItem Bee { get; private set; }

        public GroupDataItem Larvae { get; private set; }

        public GroupDataItem WardenKey { get; private set; }

        public GroupDataItem GoldenEffigy { get; private set; }

        public StoryEventData WardenDeviceExplosion { get; private set; }

        // The other planet the departure platform knows of (not in the planet list).
        public PlanetData Humble { get; private set; }

        /// <summary>
        /// Logistics relies on Container1 existing and genetics on Bee1Larvae and DNASequence
        /// existing; each builder looks these up without a null check, so a missing id throws.
        /// </summary>
        public static LogisticsAssets Create(GameAssets assets)
        {
            LogisticsAssets logistics = new LogisticsAssets();
            logistics.CreateSpaceGroups(assets);
            logistics.CreateTradeGroups(assets);
            logistics.CreateLogisticGroups(assets);
            logistics.CreateGeneticsGroups(assets);
            logistics.CreateDepartureGroups(assets);
            // The space-view model is built with a PlanetChanger and a Turn_Move component on it.
            assets.Planet.planetSpaceViewPrefab = Objects.CreatePrefab("PrimeSpaceView", planet =>
            {
                WorldPrefabs.AddModel(planet, Vector3.one);
                planet.AddComponent<PlanetChanger>();
                planet.AddComponent<Turn_Move>();
            });
            return logistics;
        }

        private void CreateSpaceGroups(GameAssets assets)
        {
            GroupDataItem iron = assets.Item("Iron");
            Rocket = assets.Add(GroupAssets.Item("RocketOxygen1", SpacePrefabs.Rocket("RocketOxygen1")));
            // Each rocket of this group adds 100 to the oxygen multiplier.
            Rocket.unitMultiplierOxygen = 100;
            GroupAssets.WithRecipe(Rocket, iron, iron, iron);
            // Its id comes from GameConfig's space multiplier table under Oxygen; with room for
            // 1000 items, a Null category and hidden in the crafter, it is the group that keeps
            // the launched rockets.
            GroupDataConstructible multiplier = assets.Add(GroupAssets.Constructible(GameConfig.spaceGlobalMultipliersGroupIds[DataConfig.WorldUnitType.Oxygen],
                SpacePrefabs.SpaceMultiplier(DataConfig.WorldUnitType.Oxygen), DataConfig.GroupCategory.Null));
            multiplier.inventorySize = 1000;
            multiplier.worlUnitMultiplied = DataConfig.WorldUnitType.Oxygen;
            multiplier.hideInCrafter = true;
            assets.Add(GroupAssets.Constructible("Launchpad1", SpacePrefabs.LaunchPlatform(), DataConfig.GroupCategory.Machines, iron, iron));
        }

        // Iron is bought and sold; cobalt is only sold (a valuable); an ore of the DLC planet is bought from it (interplanetary).
        private void CreateTradeGroups(GameAssets assets)
        {
            GroupDataItem iron = assets.Item("Iron");
            iron.tradeCategory = DataConfig.TradeCategory.tier1;
            iron.tradeValue = 2;
            GroupDataItem cobalt = assets.Item("Cobalt");
            cobalt.tradeCategory = DataConfig.TradeCategory.hidden;
            cobalt.tradeValue = 10;
            // The platform's recipe uses cobalt, which stays sellable but not buyable, as the
            // comment above describes.
            GroupDataConstructible platform = assets.Add(GroupAssets.Constructible("TradePlatform1", SpacePrefabs.TradePlatform(), DataConfig.GroupCategory.Machines, iron, iron, cobalt));
            platform.inventorySize = 4;
            GroupDataItem humbleOre = assets.Add(GroupAssets.Item("HumbleOre", WorldPrefabs.Item("HumbleOre")));
            humbleOre.tradeCategory = DataConfig.TradeCategory.interplanetary;
            humbleOre.tradeValue = 20;
            // The ore is limited to the DLC planet, the same PlanetData stored in PlanetList.
            humbleOre.availableOnlyInPlanets = new List<PlanetData> { assets.DlcPlanet };
        }

        private void CreateLogisticGroups(GameAssets assets)
        {
            GroupDataItem iron = assets.Item("Iron");
            Drone = assets.Add(GroupAssets.Item("Drone1", LogisticPrefabs.Drone()));
            Drone.inventorySize = 1;
            GroupAssets.WithRecipe(Drone, iron, iron);
            Drone.craftableInList.Add(DataConfig.CraftableIn.CraftStationT1);
            // The station's prefab is built from the drone group, so the drone is added first.
            GroupDataConstructible station = assets.Add(GroupAssets.Constructible("DroneStation1", LogisticPrefabs.DroneStation(Drone), DataConfig.GroupCategory.Machines, iron, iron));
            station.inventorySize = 2;
            GroupDataConstructible container = assets.Add(GroupAssets.Constructible("Container2", LogisticPrefabs.Container(), DataConfig.GroupCategory.BaseBuilding, iron, iron));
            container.inventorySize = 10;
            ((GroupDataConstructible)assets.Groups["Container1"]).nextTierGroup = container;
        }

        // A bee gives the species trait, two flowers the colours; the incubator grows bee larvae from a DNA sequence.
        private void CreateGeneticsGroups(GameAssets assets)
        {
            GroupDataItem iron = assets.Item("Iron");
            Bee = assets.Add(GroupAssets.Item("Bee1", WorldPrefabs.Item("Bee1")));
            GroupDataItem red = assets.Add(GroupAssets.Item("FlowerRed", WorldPrefabs.Item("FlowerRed")));
            GroupDataItem blue = assets.Add(GroupAssets.Item("FlowerBlue", WorldPrefabs.Item("FlowerBlue")));
            // The larvae group is looked up, not created, and its craft list is replaced, so
            // afterwards only the incubator makes it.
            Larvae = assets.Item("Bee1Larvae");
            Larvae.craftableInList = new List<DataConfig.CraftableIn> { DataConfig.CraftableIn.CraftIncubatorT1 };
            GroupAssets.WithRecipe(Larvae, assets.Item("DNASequence"));
            // Replaces the planet's trait list: the bee gives the species trait with value 1, the
            // flowers give the two colour traits with value 0.
            assets.Planet.availableGeneticTraits = new List<GeneticTraitData>
            {
                Trait("TraitBee", DataConfig.GeneticTraitType.Species, Color.black, 1, Bee),
                Trait("TraitRed", DataConfig.GeneticTraitType.ColorA, Color.red, 0, red),
                Trait("TraitBlue", DataConfig.GeneticTraitType.ColorB, Color.blue, 0, blue)
            };
            // The chained Add returns the same constructible, so the inventory size is set on the
            // stored group.
            assets.Add(GroupAssets.Constructible("DNAExtractor1", GeneticsPrefabs.Machine("DNAExtractor1", DataConfig.UiType.DNAExtractor), DataConfig.GroupCategory.Machines, iron)).inventorySize = 4;
            assets.Add(GroupAssets.Constructible("DNASynthetizer1", GeneticsPrefabs.Machine("DNASynthetizer1", DataConfig.UiType.DNASynthetizer), DataConfig.GroupCategory.Machines, iron)).inventorySize = 4;
            GroupDataConstructible incubator = assets.Add(GroupAssets.Constructible("Incubator1", GeneticsPrefabs.Machine("Incubator1", DataConfig.UiType.Genetics), DataConfig.GroupCategory.Machines, iron));
            incubator.inventorySize = 2;
            incubator.unitGenerationEnergy = -0.5f;
        }

        public static GeneticTraitData Trait(string name, DataConfig.GeneticTraitType traitType, Color color, int value, GroupData extractedFrom)
        {
            GeneticTraitData trait = ScriptableObject.CreateInstance<GeneticTraitData>();
            trait.name = name;
            trait.traitType = traitType;
            trait.traitColor = color;
            trait.traitValue = value;
            trait.extractedFromGroup = extractedFrom;
            return trait;
        }

        private void CreateDepartureGroups(GameAssets assets)
        {
            WardenKey = assets.Add(GroupAssets.Item("WardenKey", WorldPrefabs.Item("WardenKey")));
            GoldenEffigy = assets.Add(GroupAssets.Item("GoldenEffigy", WorldPrefabs.Item("GoldenEffigy")));
            // The key and the effigy are added before the platform's prefab is built from assets.
            GroupDataConstructible platform = assets.Add(GroupAssets.Constructible("DeparturePlatform", SpacePrefabs.DeparturePlatform(assets), DataConfig.GroupCategory.Machines, assets.Item("Iron")));
            platform.inventorySize = 4;

            WardenDeviceExplosion = ScriptableObject.CreateInstance<StoryEventData>();
            WardenDeviceExplosion.name = "WardenDeviceExplosion";
            WardenDeviceExplosion.id = "WardenDeviceExplosion";
            // Humble is the same object as DlcPlanet, not a copy.
            Humble = assets.DlcPlanet;
            // Starts the list only if the planet has none, so earlier story events are kept.
            assets.Planet.manualStoryEvents ??= new List<StoryEventData>();
            assets.Planet.manualStoryEvents.Add(WardenDeviceExplosion);
        }
    }
}
