using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace SpaceCraft.Host
{
    // The machines' prefabs with the game's machine components: ore extractors (vein mining, terra-stage extras, a
    // chosen ore), an autocrafter, a disintegrator, an optimizer, a destructor, a food grower, a tree spreader and its
    // tree, an outside farm, an incubator, a beehive and a butterfly farm with its insects. Each (but the destructor and
    // the last three) runs while its energy network has energy.
    public static class MachinePrefabs
    {
        // Mines what the veins under it hold (one mining ray) and, once the terra stage is reached, its stage extras.
        public static GameObject OreExtractorVeins(List<GroupData> ores, TerraformStage terraStage, List<GroupData> terraStageOres)
        {
            return Machine("OreExtractor2", new Vector3(2, 3, 2), (root, model) =>
            {
                MachineGenerator generator = Generator(root, ores);
                generator.terraStage = terraStage;
                generator.groupDatasTerraStage = terraStageOres;
                model.AddComponent<ActionOpenable>();
            });
        }

        // Mines only the ore chosen in its group selector window (its linked group), among its ores and the veins' under it;
        // the selector and the collider aimed at are on the root, where the generator adds the veins' ores to the selector.
        public static GameObject OreExtractorSelector(List<GroupData> ores)
        {
            return Machine("OreExtractor3", new Vector3(2, 3, 2), (root, model) =>
            {
                // An empty list: the ores come from the chosen linked group.
                MachineGenerator generator = Generator(root, new List<GroupData>());
                generator.setGroupsDataViaLinkedGroup = true;
                root.AddComponent<LinkedGroupsProxy>();
                // The aimed collider moves to root, where the selector is. It is the same 2×3×2
                // box, centred at 1.5 like the model's.
                BoxCollider box = root.AddComponent<BoxCollider>();
                box.size = new Vector3(2, 3, 2);
                box.center = new Vector3(0, 1.5f, 0);
                // The model's collider is turned off so the aim hits root's collider instead.
                model.GetComponent<BoxCollider>().enabled = false;
                ActionGroupSelector selector = root.AddComponent<ActionGroupSelector>();
                selector.isOreExtractor = true;
                selector.oreList = ores;
                LinkedGroupScreen(model);
            });
        }

        // An ore vein in the planet scene, under the ground (what falls on the ground hits the ground): the extractors
        // with mining rays above it mine its groups.
        public static GameObject OreVein(Vector3 position, List<GroupData> groups)
        {
            GameObject vein = new GameObject("OreVein");
            vein.transform.position = position;
            // The box is centred on the position: 6×6 across, reaching 0.5 above and 0.5 below.
            vein.AddComponent<BoxCollider>().size = new Vector3(6, 1, 6);
            MachineGenerationGroupVein groupVein = vein.AddComponent<MachineGenerationGroupVein>();
            groupVein.groups = groups;
            // tier1 matches the only tier in Generator's oreAllowedToMine. A vein of another tier
            // is not in those extractors' list.
            groupVein.oreVeinIdentifer = DataConfig.OreVeinIdentifer.tier1;
            return vein;
        }

        public static GameObject AutoCrafter()
        {
            return Machine("AutoCrafter1", new Vector3(2, 2, 2), (root, model) =>
            {
                MachineAutoCrafter crafter = root.AddComponent<MachineAutoCrafter>();
                crafter.range = 20;
                crafter.craftEveryXSec = 10;
                crafter.craftableIdentifier = DataConfig.CraftableIn.Null;
                // A visible 0.3 cube at y 2, the top of the 2-high body, where crafted items
                // spawn.
                crafter.craftSpawn = WorldPrefabs.AddModel(root, new Vector3(0.3f, 0.3f, 0.3f));
                crafter.craftSpawn.name = "CraftSpawn";
                crafter.craftSpawn.transform.localPosition = new Vector3(0, 2, 0);
                root.AddComponent<LinkedGroupsProxy>();
                model.AddComponent<ActionGroupSelector>().isAutoCrafter = true;
                LinkedGroupScreen(model);
            });
        }

        // The screen of a machine with a group selector: the icon of the group chosen (ScreenShowLinkedGroup).
        private static void LinkedGroupScreen(GameObject model)
        {
            GameObject canvas = Ui.Canvas("MachineScreen", model);
            canvas.AddComponent<ScreenShowLinkedGroup>().imageOnScreen = Ui.Image("LinkedGroup", canvas);
        }

        // Breaks the items of its first inventory into ingredients put into its second (a secondary inventory of its group),
        // opened on its top part.
        public static GameObject Disintegrator()
        {
            return Machine("Disintegrator1", new Vector3(2, 2, 2), (root, model) =>
            {
                MachineDisintegrator disintegrator = root.AddComponent<MachineDisintegrator>();
                disintegrator.breakEveryXSec = 10;
                disintegrator.giveXIngredientsBack = 2;
                GameObject output = new GameObject("Output");
                output.transform.SetParent(root.transform, false);
                disintegrator.secondInventoryAssociatedProxy = output.AddComponent<InventoryAssociatedProxy>();
                // This sets a private field by its name, so renaming _secondaryInventoryIndex
                // breaks it only at run time. Index 0 is the first secondary inventory.
                Serialized.Set(disintegrator.secondInventoryAssociatedProxy, "_secondaryInventoryIndex", 0);
                model.AddComponent<ActionOpenable>();
                BoxCollider outputBox = output.AddComponent<BoxCollider>();
                // The box is 2 across and 1 high, centred at 2.5, so it spans 2 to 3, on top of
                // the 2-high body.
                outputBox.size = new Vector3(2, 1, 2);
                outputBox.center = new Vector3(0, 2.5f, 0);
                output.AddComponent<ActionOpenable>();
            });
        }

        public static GameObject Optimizer()
        {
            return Machine("Optimizer1", new Vector3(1, 2, 1), (root, model) =>
            {
                MachineOptimizer optimizer = root.AddComponent<MachineOptimizer>();
                optimizer.range = 15;
                optimizer.maxWorldObjectPerFuse = 2;
                optimizer.pointerOnHover = WorldPrefabs.AddModel(root, new Vector3(0.2f, 0.5f, 0.2f));
                optimizer.pointerOnHover.name = "Pointer";
                // Shader.Find returns null when the Standard shader is not in the build.
                optimizer.materialOnHover = new Material(Shader.Find("Standard"));
                // There are no categories, so only the listed fuse sub-categories are accepted.
                InventoryPrefabs.AuthorizedGroups(root, new List<DataConfig.ItemCategory>(), new List<DataConfig.ItemSubCategory>
                {
                    DataConfig.ItemSubCategory.FuseEnergy, DataConfig.ItemSubCategory.FuseProduction, DataConfig.ItemSubCategory.FuseHeat, DataConfig.ItemSubCategory.FuseOxygen,
                    DataConfig.ItemSubCategory.FusePressure, DataConfig.ItemSubCategory.FusePlants, DataConfig.ItemSubCategory.FuseTradeRockets
                });
                model.AddComponent<ActionOpenable>();
            });
        }

        // A destructor: Action on its DestroyButton (its -x side at eye height) destroys what it holds; with its setting on
        // (the container window's AutoDestroy switch) a full inventory is destroyed as it fills. Either plays the button.
        public static GameObject Destructor()
        {
            return Machine("Destructor1", new Vector3(1, 2, 1), (root, model) =>
            {
                ConstructionPrefabs.FrontToPlayer(root);
                root.AddComponent<SettingProxy>();
                model.AddComponent<ActionOpenable>().settingType = DataConfig.UiSettingType.AutoDestroy;
                // The body is 1 wide, so at x −0.6 the 0.2-thick button spans −0.7 to −0.5, just
                // past the -x face. Part stands it from 1.2 to 2.0 in height.
                GameObject button = WorldPrefabs.Part(root, "DestroyButton", new Vector3(-0.6f, 1.2f, 0), new Vector3(0.2f, 0.8f, 0.5f));
                button.AddComponent<ActionDestroyInventory>();
                // The sound plays from an AudioSource on root.
                ActionnableInteractive interactive = WorldPrefabs.Interactive(button, root.AddComponent<AudioSource>());
                // The auto-destroy gets the same interactive, so it plays the button just as a
                // manual press does.
                root.AddComponent<MachineDestructInventoryIfFull>().actionnableInteractiveToAction = interactive;
            }, false);
        }

        // A food grower: the seed in its inventory grows its vegetable on top; grown, the vegetable is a world object
        // that the player grabs, and the seed comes back by chance.
        public static GameObject FoodGrower()
        {
            return Machine("VegetableGrower1", new Vector3(1, 1.4f, 1), (root, model) =>
            {
                // The spawn point is at 1.45, just above the 1.4-high body.
                MachineGrower grower = Grower(root, model, 0.02f, 1.45f);
                // This is out of a hundred, so the seed comes back half the time.
                grower.chanceOfGettingSeedsOnHundred = 50;
                grower.spawnWorldObjectWhenFullyGrow = true;
                InventoryPrefabs.AuthorizedGroups(root, new List<DataConfig.ItemCategory> { DataConfig.ItemCategory.SeedVegetable }, new List<DataConfig.ItemSubCategory>());
            });
        }

        // A tree spreader: the tree seed in its inventory grows its tree on top, where the tree stays (the grower keeps the
        // tree's first VegetationTree in place and removes the others).
        public static GameObject TreeGrower()
        {
            return Machine("TreeSpreader1", new Vector3(2, 1, 2), (root, model) =>
            {
                // Half the food grower's speed. The spawn point is at 1, the top of the 1-high
                // body.
                Grower(root, model, 0.01f, 1).isTree = true;
                InventoryPrefabs.AuthorizedGroups(root, new List<DataConfig.ItemCategory> { DataConfig.ItemCategory.SeedTree }, new List<DataConfig.ItemSubCategory>());
                root.AddComponent<InventoryRegisterContent>().itemCategory = DataConfig.ItemCategory.SeedTree;
            });
        }

        // An outside farm: the seeds in its inventory grow their vegetables on the ground around it; grown, each is a
        // world object that the player grabs, and a new one grows in its place.
        public static GameObject OutsideGrower()
        {
            return Machine("OutsideGrower1", new Vector3(1, 1, 1), (root, model) =>
            {
                MachineOutsideGrower grower = root.AddComponent<MachineOutsideGrower>();
                // 4 things grow within radius 6 around it.
                grower.spawNumber = 4;
                grower.thingsToGrow = new List<GameObject>();
                grower.modelsToOverride = new List<GameObject>();
                grower.growSpeed = 0.1f;
                grower.updateInterval = 1;
                grower.radius = 6;
                grower.growSize = 1;
                // Grown things are parented under this child of root.
                grower.grownThingsContainer = new GameObject("GrownThings");
                grower.grownThingsContainer.transform.SetParent(root.transform, false);
                grower.spawnOnTerrain = true;
                grower.canRecolt = true;
                // At 100, a thing is grabbable only when fully grown.
                grower.canGrabAtXPercent = 100;
                root.AddComponent<GrowthProxy>();
                model.AddComponent<ActionOpenable>();
            });
        }

        // Grows while it has a linked group (analysed in its genetics window from the recipes of CraftGeneticT1: a seed from
        // its vegetable), then swaps its contents for that group.
        public static GameObject Incubator()
        {
            return Machine("SeedIncubator1", new Vector3(2, 2, 2), (root, model) =>
            {
                // The incubator has no AuthorizedGroups; MachineConvertRecipe does the swap once
                // grown.
                root.AddComponent<MachineGrowerIfLinkedGroup>().timeToGrow = 1;
                root.AddComponent<MachineConvertRecipe>();
                root.AddComponent<GrowthProxy>();
                root.AddComponent<LinkedGroupsProxy>();
                ActionOpenable openable = model.AddComponent<ActionOpenable>();
                openable.uiType = DataConfig.UiType.Genetics;
                openable.craftableType = DataConfig.CraftableIn.CraftGeneticT1;
            });
        }

        // Makes its group's insects only while its inventory holds something, multiplied by what the items inside add.
        public static GameObject Beehive()
        {
            return Machine("Beehive1", new Vector3(1, 1.5f, 1), (root, model) =>
            {
                // Generation and multiplier both act on Insects.
                root.AddComponent<WorldUnitGenerationViaInventory>().worldUnitType = DataConfig.WorldUnitType.Insects;
                root.AddComponent<WorldUnitMultiplierViaInventory>().worldUnitType = DataConfig.WorldUnitType.Insects;
                InventoryPrefabs.AuthorizedGroups(root, new List<DataConfig.ItemCategory>(), new List<DataConfig.ItemSubCategory> { DataConfig.ItemSubCategory.LarvaeBee });
                model.AddComponent<ActionOpenable>();
            }, false);
        }

        // A butterfly farm: each larva in its inventory adds butterflies to the flock flying in its area.
        public static GameObject ButterflyFarm()
        {
            return Machine("ButterflyFarm1", new Vector3(2, 2, 2), (root, model) =>
            {
                MachineFlockSpawner spawner = root.AddComponent<MachineFlockSpawner>();
                spawner.authorizedSubCategoryToSpawn = new List<DataConfig.ItemSubCategory> { DataConfig.ItemSubCategory.LarvaeButterfly };
                // This reuses the spawner's own list, so the inventory accepts what the spawner
                // spawns from.
                InventoryPrefabs.AuthorizedGroups(root, new List<DataConfig.ItemCategory>(), spawner.authorizedSubCategoryToSpawn);
                // 3 butterflies per larva, so 2 larvae give 6.
                spawner.numberOfFlockChildPerItem = 3;
                root.AddComponent<InventoryRegisterContent>().itemSubCategory = DataConfig.ItemSubCategory.LarvaeButterfly;
                spawner.minimumCreatureIfPerformanced = 3;
                GameObject area = new GameObject("FlockArea");
                area.transform.SetParent(root.transform, false);
                // The area is centred at y 3 and 2 across, so it spans 2 to 4, above the 2-high
                // body.
                area.transform.localPosition = new Vector3(0, 3, 0);
                spawner.flockController = area.AddComponent<FlockController>();
                spawner.flockController.areaCollider = area.AddComponent<BoxCollider>();
                spawner.flockController.areaCollider.isTrigger = true;
                spawner.flockController.areaCollider.size = new Vector3(2, 2, 2);
                spawner.flockController.sizeOfChildren = 1;
                model.AddComponent<ActionOpenable>();
            }, false);
        }

        // A flying insect of a flock (its group is set once made).
        public static GameObject Insect(string name)
        {
            return Objects.CreatePrefab(name, root =>
            {
                WorldPrefabs.AddModel(root, new Vector3(0.1f, 0.1f, 0.1f));
                root.AddComponent<FlockChildInsect>().speed = 1;
            });
        }

        // A tree: its model on a child that sticks to the terrain where it stands (VegetationTree).
        public static GameObject Tree(string name)
        {
            return Objects.CreatePrefab(name, root =>
            {
                WorldPrefabs.AddModel(root, new Vector3(0.6f, 4, 0.6f)).AddComponent<VegetationTree>();
            });
        }

        // A grower opened as a container, its plant growing on a spawn point at that height.
        private static MachineGrower Grower(GameObject root, GameObject model, float growSpeed, float spawnHeight)
        {
            MachineGrower grower = root.AddComponent<MachineGrower>();
            grower.growSpeed = growSpeed;
            grower.spawnPoint = new GameObject("SpawnPoint");
            grower.spawnPoint.transform.SetParent(root.transform, false);
            grower.spawnPoint.transform.localPosition = new Vector3(0, spawnHeight, 0);
            // An empty list rather than null: nothing rotates.
            grower.thingsToRotate = new List<GameObject>();
            root.AddComponent<GrowthProxy>();
            model.AddComponent<ActionOpenable>();
            return grower;
        }

        private static MachineGenerator Generator(GameObject root, List<GroupData> ores)
        {
            MachineGenerator generator = root.AddComponent<MachineGenerator>();
            // One spawn every 40.
            generator.spawnEveryXSec = 40;
            generator.groupDatas = ores;
            generator.miningRays = 1;
            // Only tier1 veins are mined; OreVein uses the same tier.
            generator.oreAllowedToMine = new List<DataConfig.OreVeinIdentifer> { DataConfig.OreVeinIdentifer.tier1 };
            return generator;
        }

        // A building with an inventory (InventoryAssociated and its proxy), that the player deconstructs, and (but for
        // machines that need none) a RequireEnergy.
        private static GameObject Machine(string name, Vector3 size, System.Action<GameObject, GameObject> parts, bool requireEnergy = true)
        {
            return WorldPrefabs.Building(name, size, (root, model) =>
            {
                // parts runs first. The inventory, RequireEnergy and deconstruction components are
                // not there yet when it runs, but Building's model, collider and placing
                // constraints are.
                parts(root, model);
                root.AddComponent<InventoryAssociated>();
                root.AddComponent<InventoryAssociatedProxy>();
                // The destructor, beehive and butterfly farm pass false.
                if (requireEnergy)
                {
                    root.AddComponent<RequireEnergy>();
                }
                BuildingPrefabs.Deconstructible(root, model);
            });
        }
    }
}
