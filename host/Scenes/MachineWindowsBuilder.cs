using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace SpaceCraft.Host
{
    // The machines' windows, hidden until opened: the group selector (ActionGroupSelector opens it on an ore extractor or
    // an autocrafter): the backpack and the machine's inventory, the chosen group (a click opens the list to choose
    // from), the autocrafter's loading and the groups it finds in range; the energy window (its screen opens it).
    public static class MachineWindowsBuilder
    {
        public static void Build(GameObject windows)
        {
            BuildEnergy(windows);
            GameObject window = Ui.Node("UiWindowGroupSelector", windows, false);
            UiWindowGroupSelector selector = window.AddComponent<UiWindowGroupSelector>();
            selector.title = Ui.Text("Title", window, "Group selector");
            selector.playerInventoryContainer = Ui.Node("Backpack", window);
            selector.containerInventoryContainer = Ui.Node("Container", window);

            GameObject choice = Ui.Node("GroupSelector", window);
            selector.groupSelector = choice.AddComponent<GroupSelector>();
            selector.groupSelector.groupDisplayer = InventoryPrefabs.GroupDisplayer("Selected", choice);
            PersistentCalls.Add(selector.groupSelector.groupDisplayer.gameObject.AddComponent<Button>().onClick, selector.groupSelector.OnOpenList);
            selector.groupSelector.listContainer = Ui.Node("List", choice);
            selector.groupSelector.groupList = UiPrefabs.GroupList(selector.groupSelector.listContainer);

            selector.textOreExtractorContainer = Ui.Node("OreExtractor", window);
            Ui.Text("Text", selector.textOreExtractorContainer, "Choose the ore to extract");
            selector.textAutoCrafterContainer = Ui.Node("AutoCrafter", window);
            Ui.Text("Text", selector.textAutoCrafterContainer, "Choose the item to craft from the items in range");
            selector.loadingAutoCrafterImage = Ui.Image("Loading", selector.textAutoCrafterContainer);
            selector.groupListOreExtractor = UiPrefabs.GroupList(Ui.Node("InRange", selector.textAutoCrafterContainer));
        }

        // The energy gained, spent and left per second (a warning instead while the base spends as much as it gains or
        // more), and a line for each group that produces or consumes energy.
        private static void BuildEnergy(GameObject windows)
        {
            GameObject window = Ui.Node("UiWindowEnergy", windows, false);
            UiWindowEnergy energy = window.AddComponent<UiWindowEnergy>();
            energy.title = Ui.Text("Title", window, "Energy");
            energy.increaseValue = Ui.Text("Gained", window);
            energy.decreaseValue = Ui.Text("Spent", window);
            energy.generationValue = Ui.Text("Net", window);
            energy.toHideIfNoEnergy = new List<GameObject> { energy.generationValue.gameObject };
            energy.toShowNoEnergy = new List<GameObject> { Ui.Text("NoEnergy", window, "Not enough energy").gameObject };
            energy.listGridProduction = Ui.Node("Production", window).AddComponent<GridLayoutGroup>();
            energy.listGridConsumption = Ui.Node("Consumption", window).AddComponent<GridLayoutGroup>();
            energy.groupLineGameObject = LogisticsWindowsBuilder.GroupLine();
        }
    }
}
