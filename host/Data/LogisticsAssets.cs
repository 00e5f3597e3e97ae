using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft.Host
{
    // The groups and data of the space and trade machines: a rocket that raises the oxygen multiplier from space, its
    // launch platform and the space multiplier that keeps the launched rockets, the trade platform with the trade
    // values of the ores, and the departure platform with the items and the story event its endings ask for.
    public class LogisticsAssets
    {
        public const int TokensForRiley = 1000;

        public GroupDataItem Rocket { get; private set; }

        public GroupDataItem WardenKey { get; private set; }

        public GroupDataItem GoldenEffigy { get; private set; }

        public StoryEventData WardenDeviceExplosion { get; private set; }

        // The other planet the departure platform knows of (not in the planet list).
        public PlanetData Humble { get; private set; }

        public static LogisticsAssets Create(GameAssets assets)
        {
            LogisticsAssets logistics = new LogisticsAssets();
            logistics.CreateSpaceGroups(assets);
            logistics.CreateTradeGroups(assets);
            logistics.CreateDepartureGroups(assets);
            return logistics;
        }

        private void CreateSpaceGroups(GameAssets assets)
        {
            GroupDataItem iron = assets.Item("Iron");
            Rocket = assets.Add(GroupAssets.Item("RocketOxygen1", SpacePrefabs.Rocket("RocketOxygen1")));
            Rocket.unitMultiplierOxygen = 100;
            GroupAssets.WithRecipe(Rocket, iron, iron, iron);
            GroupDataConstructible multiplier = assets.Add(GroupAssets.Constructible(GameConfig.spaceGlobalMultipliersGroupIds[DataConfig.WorldUnitType.Oxygen],
                SpacePrefabs.SpaceMultiplier(DataConfig.WorldUnitType.Oxygen), DataConfig.GroupCategory.Misc));
            multiplier.inventorySize = 1000;
            multiplier.worlUnitMultiplied = DataConfig.WorldUnitType.Oxygen;
            multiplier.hideInCrafter = true;
            assets.Add(GroupAssets.Constructible("Launchpad1", SpacePrefabs.LaunchPlatform(), DataConfig.GroupCategory.Machines, iron, iron));
        }

        // Iron is bought and sold; cobalt is only sold (a valuable).
        private void CreateTradeGroups(GameAssets assets)
        {
            GroupDataItem iron = assets.Item("Iron");
            iron.tradeCategory = DataConfig.TradeCategory.tier1;
            iron.tradeValue = 2;
            GroupDataItem cobalt = assets.Item("Cobalt");
            cobalt.tradeCategory = DataConfig.TradeCategory.hidden;
            cobalt.tradeValue = 10;
            GroupDataConstructible platform = assets.Add(GroupAssets.Constructible("TradePlatform1", SpacePrefabs.TradePlatform(), DataConfig.GroupCategory.Machines, iron, iron, cobalt));
            platform.inventorySize = 4;
        }

        private void CreateDepartureGroups(GameAssets assets)
        {
            WardenKey = assets.Add(GroupAssets.Item("WardenKey", WorldPrefabs.Item("WardenKey")));
            GoldenEffigy = assets.Add(GroupAssets.Item("GoldenEffigy", WorldPrefabs.Item("GoldenEffigy")));
            GroupDataConstructible platform = assets.Add(GroupAssets.Constructible("DeparturePlatform", SpacePrefabs.DeparturePlatform(assets), DataConfig.GroupCategory.Machines, assets.Item("Iron")));
            platform.inventorySize = 4;

            WardenDeviceExplosion = ScriptableObject.CreateInstance<StoryEventData>();
            WardenDeviceExplosion.name = "WardenDeviceExplosion";
            WardenDeviceExplosion.id = "WardenDeviceExplosion";
            Humble = ScriptableObject.CreateInstance<PlanetData>();
            Humble.name = "Humble";
            Humble.id = "Humble";
        }
    }
}
