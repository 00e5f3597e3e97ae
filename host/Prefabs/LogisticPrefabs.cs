using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace SpaceCraft.Host
{
    // The logistics prefabs: the drone station (its inventory docks the drones; LogisticsScreen opens the Logistics
    // window), the drone, a tall container whose door is at eye height, and the logistic selector of the inventory
    // displayer (supply, demand and priority of the shown inventory).
    public static class LogisticPrefabs
    {
        public static GameObject DroneStation(GroupData drone)
        {
            return WorldPrefabs.Building("DroneStation1", new Vector3(1, 2, 1), (root, model) =>
            {
                ConstructionPrefabs.FrontToPlayer(root);
                MachineDroneStation station = root.AddComponent<MachineDroneStation>();
                station.droneGroupsData = new List<GroupData> { drone };
                station.soundOnEnter = root.AddComponent<AudioSource>();
                station.soundOnRelease = root.AddComponent<AudioSource>();
                root.AddComponent<InventoryAssociated>();
                root.AddComponent<InventoryAssociatedProxy>();
                model.AddComponent<ActionOpenable>();
                GameObject screen = WorldPrefabs.Part(root, "LogisticsScreen", new Vector3(-0.6f, 1.2f, 0), new Vector3(0.2f, 0.8f, 0.8f));
                Serialized.Set(screen.AddComponent<ActionOpenUi>(), "uiType", DataConfig.UiType.Logistics);
            });
        }

        // A drone flies on its own (Drone moves its networked root); its inventory carries one item.
        public static GameObject Drone()
        {
            return Objects.CreatePrefab("Drone1", root =>
            {
                root.AddComponent<NetworkObject>();
                root.AddComponent<WorldObjectAssociated>();
                WorldPrefabs.AddModel(root, new Vector3(0.6f, 0.3f, 0.6f));
                Drone drone = root.AddComponent<Drone>();
                drone.distanceMinToTarget = 3;
                drone.forwardSpeed = 4;
                drone.rotationSpeed = 5;
                drone.forwardSpeedIntervalModifier = 1;
                drone.marker = Ui.Node("MapMarker", root, false);
            });
        }

        public static GameObject Container()
        {
            return WorldPrefabs.Building("Container2", new Vector3(1, 2, 1), (root, model) =>
            {
                root.AddComponent<InventoryAssociated>();
                root.AddComponent<InventoryAssociatedProxy>();
                model.AddComponent<ActionOpenable>();
            });
        }

        // The logistics part of the inventory displayer: Logistics (its Open button, shown once a drone station stands)
        // and, when open, LogisticWindow: the supply and demand selectors (Add opens the group list, a group click adds it)
        // and lists, ClearSupply, ClearDemand, SupplyAll, the priority with PriorityPlus and PriorityMinus, and Close.
        public static void AddLogisticSelector(GameObject inventoryDisplayer, PlayerControls controls)
        {
            InventoryDisplayer displayer = inventoryDisplayer.GetComponent<InventoryDisplayer>();
            GameObject node = Ui.Node("Logistics", inventoryDisplayer, false);
            LogisticSelector selector = node.AddComponent<LogisticSelector>();
            displayer.iconLogistics = node;
            displayer.logisticSelector = selector;
            selector.openIcon = Ui.Button("Open", node, selector.OnOpenLogisticSelector, "Logistics").gameObject;
            GameObject window = Ui.Node("LogisticWindow", node, false);
            selector.windowLogistic = window;
            selector.groupSelectorSupply = GroupSelector("SupplySelector", window);
            selector.groupSelectorDemand = GroupSelector("DemandSelector", window);
            selector.groupListSupply = GroupList("SupplyList", window);
            selector.groupListDemand = GroupList("DemandList", window);
            selector.clearSupplyIcon = Ui.Button("ClearSupply", window, selector.OnClearSupply, "Clear").gameObject;
            selector.clearDemandIcon = Ui.Button("ClearDemand", window, selector.OnClearDemand, "Clear").gameObject;
            selector.supplyAllIcon = Ui.Button("SupplyAll", window, selector.OnSupplyAll, "Supply all").gameObject;
            selector.everythingTextGameObject = Ui.Text("Everything", window, "Everything").gameObject;
            selector.priority = Ui.Text("Priority", window);
            PersistentCalls.Add(Ui.Node("PriorityPlus", window).AddComponent<Button>().onClick, selector.OnChangePriority, 1);
            PersistentCalls.Add(Ui.Node("PriorityMinus", window).AddComponent<Button>().onClick, selector.OnChangePriority, -1);
            selector.initialGamepadSelection = Ui.Button("Close", window, selector.OnCloseLogisticSelector, "Close");
            selector._inputPlus = controls.Reference("PriorityPlus");
            selector._inputMinus = controls.Reference("PriorityMinus");
        }

        private static GroupSelector GroupSelector(string name, GameObject parent)
        {
            GameObject node = Ui.Node(name, parent);
            GroupSelector selector = node.AddComponent<GroupSelector>();
            selector.groupList = GroupList("GroupList", node);
            selector.listContainer = selector.groupList.gameObject;
            selector.groupDisplayer = InventoryPrefabs.GroupDisplayer("Selected", node);
            Ui.Button("Add", node, selector.OnOpenList, "+");
            return selector;
        }

        private static GroupList GroupList(string name, GameObject parent)
        {
            GroupList list = UiPrefabs.GroupList(parent);
            list.gameObject.name = name;
            list.groupDisplayerGameObject = InventoryPrefabs.GroupDisplayer();
            list.showMoreAt = 0;
            return list;
        }
    }
}
