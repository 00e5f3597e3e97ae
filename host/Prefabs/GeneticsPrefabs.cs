using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft.Host
{
    // The genetics machines: the DNA extractor (items to traits), the synthesizer (traits to a DNA sequence) and the
    // incubator (its Genetics window analyses the ingredients to a recipe and grows it with energy, then swaps them for
    // what it grew); the trait icons.
    public static class GeneticsPrefabs
    {
        public static GameObject Machine(string name, DataConfig.UiType uiType)
        {
            return WorldPrefabs.Building(name, new Vector3(1, 2, 1), (root, model) =>
            {
                root.AddComponent<InventoryAssociated>();
                root.AddComponent<InventoryAssociatedProxy>();
                // Opened by its front, which the ghost leaves out (DestroyIfGhost): the synthesizer's ActionOpenable asks for
                // the placed machine's inventory as it starts.
                GameObject front = WorldPrefabs.Part(root, "Front", Vector3.zero, new Vector3(1.02f, 2, 1.02f));
                front.AddComponent<DestroyIfGhost>();
                ActionOpenable openable = front.AddComponent<ActionOpenable>();
                openable.uiType = uiType;
                if (uiType == DataConfig.UiType.Genetics)
                {
                    openable.craftableType = DataConfig.CraftableIn.CraftIncubatorT1;
                    root.AddComponent<GrowthProxy>();
                    root.AddComponent<LinkedGroupsProxy>();
                    root.AddComponent<MachineGrowerIfLinkedGroup>().timeToGrow = 1;
                    root.AddComponent<MachineConvertRecipe>();
                    root.AddComponent<RequireEnergy>();
                }
            });
        }

        public static void SetVisuals(VisualsResourcesHandler visuals)
        {
            visuals.geneticTraitIcons = new List<Sprite>();
            foreach (DataConfig.GeneticTraitType traitType in System.Enum.GetValues(typeof(DataConfig.GeneticTraitType)))
            {
                visuals.geneticTraitIcons.Add(GroupAssets.Icon("Trait" + traitType));
            }
        }
    }
}
