using System.Collections.Generic;

namespace SpaceCraft.Host
{
    // The machines' groups and the items they use: ore extractors, an autocrafter, a disintegrator, an optimizer and
    // its fuses, a food grower (its vegetable is grabbed), a tree spreader and its tree seed, an outside farm, an
    // incubator, a beehive and bee larvae, a butterfly farm, butterfly larvae and their butterflies, the wild animals'
    // herd. Added to the game's groups before the static objects list is made.
    public static class MachineAssets
    {
        public static void Create(GameAssets assets)
        {
            GroupDataItem iron = assets.Item("Iron");
            GroupDataItem cobalt = assets.Item("Cobalt");
            GroupDataItem silicon = assets.Item("Silicon");
            GroupDataItem titanium = assets.Add(GroupAssets.Item("Titanium", WorldPrefabs.Item("Titanium")));
            assets.Add(GroupAssets.Item("Iridium", WorldPrefabs.Item("Iridium")));

            GroupDataConstructible veins = assets.Add(GroupAssets.Constructible("OreExtractor2", MachinePrefabs.OreExtractorVeins(new List<GroupData> { iron }, assets.StageBlueSky, new List<GroupData> { titanium }), DataConfig.GroupCategory.Machines, iron, titanium));
            Machine(veins, 12, -1f);
            GroupDataConstructible selector = assets.Add(GroupAssets.Constructible("OreExtractor3", MachinePrefabs.OreExtractorSelector(new List<GroupData> { iron, cobalt, silicon }), DataConfig.GroupCategory.Machines, iron, titanium));
            Machine(selector, 12, -1f);
            GroupDataConstructible autoCrafter = assets.Add(GroupAssets.Constructible("AutoCrafter1", MachinePrefabs.AutoCrafter(), DataConfig.GroupCategory.Machines, iron, silicon));
            Machine(autoCrafter, 8, -0.5f);
            GroupDataConstructible disintegrator = assets.Add(GroupAssets.Constructible("Disintegrator1", MachinePrefabs.Disintegrator(), DataConfig.GroupCategory.Machines, iron, cobalt));
            Machine(disintegrator, 4, -0.5f);
            disintegrator.secondaryInventoriesSize = new List<int> { 4 };
            GroupDataConstructible optimizer = assets.Add(GroupAssets.Constructible("Optimizer1", MachinePrefabs.Optimizer(), DataConfig.GroupCategory.Machines, iron, silicon));
            optimizer.inventorySize = 2;

            GroupDataConstructible grower = assets.Add(GroupAssets.Constructible("VegetableGrower1", MachinePrefabs.FoodGrower(), DataConfig.GroupCategory.Biomass, iron, silicon));
            Machine(grower, 1, -0.5f);
            GroupDataConstructible treeGrower = assets.Add(GroupAssets.Constructible("TreeSpreader1", MachinePrefabs.TreeGrower(), DataConfig.GroupCategory.Biomass, iron, silicon));
            Machine(treeGrower, 1, -0.5f);
            GroupDataItem treeSeed = assets.Add(GroupAssets.Item("Tree0Seed", WorldPrefabs.Item("Tree0Seed"), DataConfig.ItemCategory.SeedTree));
            treeSeed.growableGroup = assets.Add(GroupAssets.Item("Tree0", MachinePrefabs.Tree("Tree0")));
            GroupDataConstructible outsideGrower = assets.Add(GroupAssets.Constructible("OutsideGrower1", MachinePrefabs.OutsideGrower(), DataConfig.GroupCategory.Biomass, iron, silicon));
            Machine(outsideGrower, 2, -0.5f);
            GroupDataConstructible incubator = assets.Add(GroupAssets.Constructible("SeedIncubator1", MachinePrefabs.Incubator(), DataConfig.GroupCategory.Biomass, iron, cobalt));
            Machine(incubator, 2, -0.5f);
            GroupDataItem seed = GroupAssets.WithRecipe(assets.Item("Vegetable0Seed"), assets.Item("Vegetable0Growable"));
            seed.craftableInList.Add(DataConfig.CraftableIn.CraftGeneticT1);
            GroupDataConstructible beehive = assets.Add(GroupAssets.Constructible("Beehive1", MachinePrefabs.Beehive(), DataConfig.GroupCategory.Biomass, iron, silicon));
            Machine(beehive, 2, 0);
            beehive.unitGenerationInsects = 0.5f;
            GroupDataItem bees = assets.Add(GroupAssets.Item("Bee1Larvae", WorldPrefabs.Item("Bee1Larvae")));
            bees.itemSubCategory = DataConfig.ItemSubCategory.LarvaeBee;
            bees.unitMultiplierInsects = 200;
            assets.Add(GroupAssets.Constructible("ButterflyFarm1", MachinePrefabs.ButterflyFarm(), DataConfig.GroupCategory.Biomass, iron, silicon)).inventorySize = 2;
            GroupDataItem butterfly = assets.Add(GroupAssets.Item("Butterfly1", MachinePrefabs.Insect("Butterfly1")));
            butterfly.associatedGameObject.GetComponent<FlockChild>().flockGroup = butterfly;
            GroupDataItem butterflyLarvae = assets.Add(GroupAssets.Item("Butterfly1Larvae", WorldPrefabs.Item("Butterfly1Larvae")));
            butterflyLarvae.itemSubCategory = DataConfig.ItemSubCategory.LarvaeButterfly;
            butterflyLarvae.growableGroup = butterfly;
            butterflyLarvae.chanceToSpawn = 50;
            assets.Item("Vegetable0Growable").associatedGameObject.AddComponent<ActionGrabable>();

            assets.Add(GroupAssets.Item("WildAnimalSpawner", WorldPrefabs.Item("WildAnimalSpawner")));

            GroupDataItem fuseHeat = assets.Add(GroupAssets.Item("FuseHeat1", WorldPrefabs.Item("FuseHeat1")));
            fuseHeat.itemSubCategory = DataConfig.ItemSubCategory.FuseHeat;
            fuseHeat.unitMultiplierHeat = 200;
            GroupDataItem fuseProduction = assets.Add(GroupAssets.Item("FuseProduction1", WorldPrefabs.Item("FuseProduction1")));
            fuseProduction.itemSubCategory = DataConfig.ItemSubCategory.FuseProduction;
            fuseProduction.value = 100;
            GroupDataItem fuseTrade = assets.Add(GroupAssets.Item("FuseTradeRocketsSpeed1", WorldPrefabs.Item("FuseTradeRocketsSpeed1")));
            fuseTrade.itemSubCategory = DataConfig.ItemSubCategory.FuseTradeRockets;
            fuseTrade.value = 100;
            // The fuses are crafted at a craft station.
            foreach (GroupDataItem fuse in new[] { GroupAssets.WithRecipe(fuseHeat, iron, cobalt), GroupAssets.WithRecipe(fuseProduction, cobalt, silicon), GroupAssets.WithRecipe(fuseTrade, cobalt, titanium) })
            {
                fuse.craftableInList.Add(DataConfig.CraftableIn.CraftStationT1);
            }
        }

        // Larvae appear on the ground around the player outside, from blue sky on, more of them up to the rain.
        public static void LarvaeAround(PlayerLarvaeAround larvae, GameAssets assets)
        {
            larvae.isActive = true;
            larvae.larvaesStart = assets.StageBlueSky;
            larvae.larvaesEnd = assets.StageRainStart;
            larvae.larvaesToSpawn = new List<GroupDataItem> { assets.Item("Butterfly1Larvae") };
            larvae.maxLarvaeToSpawn = 10;
            larvae.radius = 20;
            larvae.updateInterval = 1;
        }

        private static void Machine(GroupDataConstructible machine, int inventorySize, float energy)
        {
            machine.inventorySize = inventorySize;
            machine.unitGenerationEnergy = energy;
        }
    }
}
