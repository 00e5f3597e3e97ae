using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft.Host
{
    // The machines' prefabs with the game's machine components: ore extractors (vein mining, terra-stage extras, a
    // chosen ore), an autocrafter, a disintegrator and an optimizer. Each runs while its energy network has energy.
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

        // Mines only the ore chosen in its group selector window (its linked group), among its ores and the veins' under it.
        public static GameObject OreExtractorSelector(List<GroupData> ores)
        {
            return Machine("OreExtractor3", new Vector3(2, 3, 2), (root, model) =>
            {
                MachineGenerator generator = Generator(root, new List<GroupData>());
                generator.setGroupsDataViaLinkedGroup = true;
                root.AddComponent<LinkedGroupsProxy>();
                ActionGroupSelector selector = model.AddComponent<ActionGroupSelector>();
                selector.isOreExtractor = true;
                selector.oreList = ores;
            });
        }

        // An ore vein in the planet scene (under the ground): the extractors with mining rays above it mine its groups.
        public static GameObject OreVein(Vector3 position, List<GroupData> groups)
        {
            GameObject vein = new GameObject("OreVein");
            vein.transform.position = position;
            vein.AddComponent<BoxCollider>().size = new Vector3(6, 1, 6);
            MachineGenerationGroupVein groupVein = vein.AddComponent<MachineGenerationGroupVein>();
            groupVein.groups = groups;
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
                crafter.craftSpawn = WorldPrefabs.AddModel(root, new Vector3(0.3f, 0.3f, 0.3f));
                crafter.craftSpawn.name = "CraftSpawn";
                crafter.craftSpawn.transform.localPosition = new Vector3(0, 2, 0);
                root.AddComponent<LinkedGroupsProxy>();
                model.AddComponent<ActionGroupSelector>().isAutoCrafter = true;
            });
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
                Serialized.Set(disintegrator.secondInventoryAssociatedProxy, "_secondaryInventoryIndex", 0);
                model.AddComponent<ActionOpenable>();
                BoxCollider outputBox = output.AddComponent<BoxCollider>();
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
                optimizer.materialOnHover = new Material(Shader.Find("Standard"));
                model.AddComponent<ActionOpenable>();
            }, false);
        }

        private static MachineGenerator Generator(GameObject root, List<GroupData> ores)
        {
            MachineGenerator generator = root.AddComponent<MachineGenerator>();
            generator.spawnEveryXSec = 40;
            generator.groupDatas = ores;
            generator.miningRays = 1;
            generator.oreAllowedToMine = new List<DataConfig.OreVeinIdentifer> { DataConfig.OreVeinIdentifer.tier1 };
            return generator;
        }

        // A building with an inventory (InventoryAssociated and its proxy), that the player deconstructs, and (but for
        // machines that need none) a RequireEnergy.
        private static GameObject Machine(string name, Vector3 size, System.Action<GameObject, GameObject> parts, bool requireEnergy = true)
        {
            return WorldPrefabs.Building(name, size, (root, model) =>
            {
                parts(root, model);
                root.AddComponent<InventoryAssociated>();
                root.AddComponent<InventoryAssociatedProxy>();
                if (requireEnergy)
                {
                    root.AddComponent<RequireEnergy>();
                }
                BuildingPrefabs.Deconstructible(root, model);
            });
        }
    }
}
