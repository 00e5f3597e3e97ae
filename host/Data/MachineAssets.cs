/*
 * Registers the machine groups and their items in the shared GameAssets. It reads Iron, Cobalt and
 * Silicon, which must already be registered, and adds Titanium before anything else because later
 * recipes use it. Each constructible goes through the same steps: GroupAssets.Constructible builds
 * it from an id, a prefab, a category and recipe ingredients, assets.Add registers it, and then
 * either Machine or direct field writes on the returned group tune it. Fuse applies that pattern
 * to the seven fuse items. LarvaeAround is a separate entry point that fills a PlayerLarvaeAround
 * component from the same assets.
 */
using System.Collections.Generic;

namespace SpaceCraft.Host
{
    // The machines' groups and the items they use: ore extractors, an autocrafter, a disintegrator, an optimizer and
    // its fuses (the unit ones but heat crafted at the craft station), a destructor, a food grower (its vegetable is
    // grabbed), a tree spreader and its tree seed, an outside farm, an incubator, a beehive and bee larvae, a butterfly
    // farm, butterfly larvae and their butterflies, the wild animals' herd (the tree, the butterflies and the herd hidden
    // from the logistics lists). Added to the game's groups before the static objects list is made.
    public static class MachineAssets
    {
        public static void Create(GameAssets assets)
        {
            GroupDataItem iron = assets.Item("Iron");
            GroupDataItem cobalt = assets.Item("Cobalt");
            GroupDataItem silicon = assets.Item("Silicon");
            // Titanium is added here and kept in a local because the OreExtractor2 and
            // OreExtractor3 recipes and the trade-rocket fuse list it as an ingredient.
            GroupDataItem titanium = assets.Add(GroupAssets.Item("Titanium", WorldPrefabs.Item("Titanium")));
            assets.Add(GroupAssets.Item("Iridium", WorldPrefabs.Item("Iridium")));

            // The veins prefab receives the iron list, the blue-sky stage and the titanium list,
            // so assets.StageBlueSky must already be set when Create runs.
            GroupDataConstructible veins = assets.Add(GroupAssets.Constructible("OreExtractor2", MachinePrefabs.OreExtractorVeins(new List<GroupData> { iron }, assets.StageBlueSky, new List<GroupData> { titanium }), DataConfig.GroupCategory.Machines, iron, titanium));
            Machine(veins, 12, -1f);
            // This extractor is built from a list of the three base ores rather than the two lists
            // used above.
            GroupDataConstructible selector = assets.Add(GroupAssets.Constructible("OreExtractor3", MachinePrefabs.OreExtractorSelector(new List<GroupData> { iron, cobalt, silicon }), DataConfig.GroupCategory.Machines, iron, titanium));
            Machine(selector, 12, -1f);
            GroupDataConstructible autoCrafter = assets.Add(GroupAssets.Constructible("AutoCrafter1", MachinePrefabs.AutoCrafter(), DataConfig.GroupCategory.Machines, iron, silicon));
            // Machines use a negative generation value: -1 for the two extractors, -0.5 for most
            // of the rest, and 0 for the beehive.
            Machine(autoCrafter, 8, -0.5f);
            GroupDataConstructible disintegrator = assets.Add(GroupAssets.Constructible("Disintegrator1", MachinePrefabs.Disintegrator(), DataConfig.GroupCategory.Machines, iron, cobalt));
            Machine(disintegrator, 4, -0.5f);
            // The disintegrator gets one secondary inventory of 4 slots on top of its 4-slot main
            // inventory.
            disintegrator.secondaryInventoriesSize = new List<int> { 4 };
            GroupDataConstructible optimizer = assets.Add(GroupAssets.Constructible("Optimizer1", MachinePrefabs.Optimizer(), DataConfig.GroupCategory.Machines, iron, silicon));
            // The optimizer skips Machine, so only its inventory size is set and its energy value
            // keeps the field's default.
            optimizer.inventorySize = 2;
            // Add returns the group it registered, so the destructor's inventory size is set on
            // that return value without a local.
            assets.Add(GroupAssets.Constructible("Destructor1", MachinePrefabs.Destructor(), DataConfig.GroupCategory.Machines, iron, cobalt)).inventorySize = 4;

            GroupDataConstructible grower = assets.Add(GroupAssets.Constructible("VegetableGrower1", MachinePrefabs.FoodGrower(), DataConfig.GroupCategory.Biomass, iron, silicon));
            Machine(grower, 1, -0.5f);
            GroupDataConstructible treeGrower = assets.Add(GroupAssets.Constructible("TreeSpreader1", MachinePrefabs.TreeGrower(), DataConfig.GroupCategory.Biomass, iron, silicon));
            Machine(treeGrower, 1, -0.5f);
            GroupDataItem treeSeed = assets.Add(GroupAssets.Item("Tree0Seed", WorldPrefabs.Item("Tree0Seed"), DataConfig.ItemCategory.SeedTree));
            // The Tree0 item is registered, marked internal, and set as the seed's growable group,
            // so the seed grows into Tree0.
            treeSeed.growableGroup = GroupAssets.Internal(assets.Add(GroupAssets.Item("Tree0", MachinePrefabs.Tree("Tree0"))));
            GroupDataConstructible outsideGrower = assets.Add(GroupAssets.Constructible("OutsideGrower1", MachinePrefabs.OutsideGrower(), DataConfig.GroupCategory.Biomass, iron, silicon));
            Machine(outsideGrower, 2, -0.5f);
            GroupDataConstructible incubator = assets.Add(GroupAssets.Constructible("SeedIncubator1", MachinePrefabs.Incubator(), DataConfig.GroupCategory.Biomass, iron, cobalt));
            Machine(incubator, 2, -0.5f);
            // Vegetable0Seed already exists; it gets a one-ingredient recipe, Vegetable0Growable,
            // and then becomes craftable at the genetic tier 1 station.
            GroupDataItem seed = GroupAssets.WithRecipe(assets.Item("Vegetable0Seed"), assets.Item("Vegetable0Growable"));
            seed.craftableInList.Add(DataConfig.CraftableIn.CraftGeneticT1);
            GroupDataConstructible beehive = assets.Add(GroupAssets.Constructible("Beehive1", MachinePrefabs.Beehive(), DataConfig.GroupCategory.Biomass, iron, silicon));
            Machine(beehive, 2, 0);
            // The beehive generates insects (0.5) rather than energy, since its Machine call
            // passed 0 energy.
            beehive.unitGenerationInsects = 0.5f;
            GroupDataItem bees = assets.Add(GroupAssets.Item("Bee1Larvae", WorldPrefabs.Item("Bee1Larvae")));
            bees.itemSubCategory = DataConfig.ItemSubCategory.LarvaeBee;
            // Bee larvae get an insect multiplier of 200 and a spawn chance of 50.
            bees.unitMultiplierInsects = 200;
            bees.chanceToSpawn = 50;
            assets.Add(GroupAssets.Constructible("ButterflyFarm1", MachinePrefabs.ButterflyFarm(), DataConfig.GroupCategory.Biomass, iron, silicon)).inventorySize = 2;
            GroupDataItem butterfly = GroupAssets.Internal(assets.Add(GroupAssets.Item("Butterfly1", MachinePrefabs.Insect("Butterfly1"))));
            // GetComponent returns null when the Insect prefab lacks a FlockChild, so that prefab
            // must carry one. The component is pointed back at the butterfly group.
            butterfly.associatedGameObject.GetComponent<FlockChild>().flockGroup = butterfly;
            GroupDataItem butterflyLarvae = assets.Add(GroupAssets.Item("Butterfly1Larvae", WorldPrefabs.Item("Butterfly1Larvae")));
            butterflyLarvae.itemSubCategory = DataConfig.ItemSubCategory.LarvaeButterfly;
            // Butterfly larvae grow into the internal Butterfly1 group registered above, so that
            // group must be added first.
            butterflyLarvae.growableGroup = butterfly;
            butterflyLarvae.chanceToSpawn = 50;
            assets.Item("Vegetable0Growable").associatedGameObject.AddComponent<ActionGrabable>();

            // The spawner is registered and marked internal, with no recipe and no machine
            // settings.
            GroupAssets.Internal(assets.Add(GroupAssets.Item("WildAnimalSpawner", WorldPrefabs.Item("WildAnimalSpawner"))));

            // Every fuse below passes a recipe, so each one is craftable at the craft station. The
            // first five set a unit multiplier of 200; the production and trade-rocket fuses set
            // value to 100 instead.
            Fuse(assets, "FuseHeat1", DataConfig.ItemSubCategory.FuseHeat, iron, cobalt).unitMultiplierHeat = 200;
            Fuse(assets, "FuseOxygen1", DataConfig.ItemSubCategory.FuseOxygen, iron, silicon).unitMultiplierOxygen = 200;
            Fuse(assets, "FusePressure1", DataConfig.ItemSubCategory.FusePressure, iron, silicon).unitMultiplierPressure = 200;
            Fuse(assets, "FusePlants1", DataConfig.ItemSubCategory.FusePlants, iron, silicon).unitMultiplierPlants = 200;
            Fuse(assets, "FuseEnergy1", DataConfig.ItemSubCategory.FuseEnergy, iron, silicon).unitMultiplierEnergy = 200;
            Fuse(assets, "FuseProduction1", DataConfig.ItemSubCategory.FuseProduction, cobalt, silicon).value = 100;
            Fuse(assets, "FuseTradeRocketsSpeed1", DataConfig.ItemSubCategory.FuseTradeRockets, cobalt, titanium).value = 100;
        }

        // Larvae appear on the ground around the player outside, from blue sky on, more of them up to the rain.
        public static void LarvaeAround(PlayerLarvaeAround larvae, GameAssets assets)
        {
            // Larvae spawn from the blue-sky stage until rain starts, at most 10 within a radius
            // of 20, with an update interval of 1.
            larvae.isActive = true;
            larvae.larvaesStart = assets.StageBlueSky;
            larvae.larvaesEnd = assets.StageRainStart;
            larvae.larvaesToSpawn = new List<GroupDataItem> { assets.Item("Butterfly1Larvae") };
            larvae.maxLarvaeToSpawn = 10;
            larvae.radius = 20;
            larvae.updateInterval = 1;
        }

        // A fuse of that kind; with a recipe, crafted at the craft station.
        private static GroupDataItem Fuse(GameAssets assets, string id, DataConfig.ItemSubCategory kind, params GroupDataItem[] recipe)
        {
            // The fuse's world prefab is looked up under the same id as the group.
            GroupDataItem fuse = assets.Add(GroupAssets.Item(id, WorldPrefabs.Item(id)));
            fuse.itemSubCategory = kind;
            // An empty recipe leaves the fuse uncraftable; no call in Create takes that path.
            if (recipe.Length > 0)
            {
                GroupAssets.WithRecipe(fuse, recipe).craftableInList.Add(DataConfig.CraftableIn.CraftStationT1);
            }
            return fuse;
        }

        /// <summary>
        /// Sets only the inventory size and the energy value; callers that need more, such as the
        /// disintegrator's secondary inventory, set it on the group afterwards.
        /// </summary>
        private static void Machine(GroupDataConstructible machine, int inventorySize, float energy)
        {
            machine.inventorySize = inventorySize;
            machine.unitGenerationEnergy = energy;
        }
    }
}
