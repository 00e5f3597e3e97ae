/*
 * Shows logistics totals: the groups in demand and in supply, and drone counts split into total,
 * going to supply and going to demand. OnOpen asks LogisticManager for supply and demand through a
 * callback and fills two grids. It then starts a coroutine that asks for drone counts every second
 * and rebuilds the drone grid with three lines. Each rebuild destroys the grid's children and
 * instantiates fresh lines from one prefab.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class UiWindowLogistics : UiWindow
    {
        public List<GroupData> dronesGroups;
        public UnityEngine.UI.GridLayoutGroup gridDrones;
        public GameObject groupLineGameObject;
        public UnityEngine.UI.GridLayoutGroup gridSupply;
        public UnityEngine.UI.GridLayoutGroup gridDemand;

        private LogisticManager _logisticManager;
        
        public override DataConfig.UiType GetUiIdentifier()
        {
            _uiIdentifier = DataConfig.UiType.Logistics;
            return _uiIdentifier;
        }
        
        public override void OnOpen()
        {
            _logisticManager = Managers.GetManager<LogisticManager>();
            // The callback passes demand before supply; each array goes to its own grid with the
            // matching label.
            _logisticManager.RetrieveSupplyAndDemandGroups(
                (Group.GroupCountData[] demand, Group.GroupCountData[] supply) =>
                {
                    SetLogisticsList(false, gridDemand, demand);
                    SetLogisticsList(true, gridSupply, supply);
                });
            StartCoroutine(UpdateCurrentTaskNumber(1.0f));
        }

        private void SetLogisticsList(bool isSupply, UnityEngine.UI.GridLayoutGroup grid, Group.GroupCountData[] groups)
        {
            // The localized label is fetched once per call and shared by every line in that grid.
            string title = isSupply ? Localization.GetLocalizedString("Logistic_menu_supply") : Localization.GetLocalizedString("Logistic_menu_demand");
            GameObjects.DestroyAllChildren(grid.gameObject);
            
            foreach (Group.GroupCountData g in groups)
            {
                GameObject line = Instantiate(groupLineGameObject, grid.transform);
                UiGroupLine uiGroupLine = line.GetComponent<UiGroupLine>();
                // Each entry names its group by hash code; count is the quantity shown on the
                // line.
                uiGroupLine.SetValues(GroupsHandler.GetGroupFromHash(g.hashCode), g.count, title);
            }
        }

        private IEnumerator UpdateCurrentTaskNumber(float timeRepeat)
        {
            // One WaitForSeconds is created and reused on every iteration.
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);
            // Only the first entry of dronesGroups is read, so the list needs at least one
            // element; its icon is reused on all three lines.
            Group droneGroup = GroupsHandler.GetGroupViaId(dronesGroups[0].id);
            
            while (true)
            {
                // The callback takes demand before supply, but the lines are built in the order
                // total, supply, demand. The grid is rebuilt inside the callback, so it changes
                // whenever a reply arrives.
                _logisticManager.RetrieveDronesCount(
                (int dronesInLogistics, int toDemand, int toSupply) =>
                {
                    GameObjects.DestroyAllChildren(gridDrones.gameObject);
                    GameObject line = Instantiate(groupLineGameObject, gridDrones.transform);
                    UiGroupLine uiGroupLine = line.GetComponent<UiGroupLine>();
                    // The first line is the total with no label; the next two carry the supply and
                    // demand labels.
                    uiGroupLine.SetValues(droneGroup, dronesInLogistics, "", "T1");

                    GameObject line2 = Instantiate(groupLineGameObject, gridDrones.transform);
                    UiGroupLine uiGroupLine2 = line2.GetComponent<UiGroupLine>();
                    uiGroupLine2.SetValues(droneGroup, toSupply, Localization.GetLocalizedString("Logistic_menu_supply"), "T1");

                    GameObject line3 = Instantiate(groupLineGameObject, gridDrones.transform);
                    UiGroupLine uiGroupLine3 = line3.GetComponent<UiGroupLine>();
                    uiGroupLine3.SetValues(droneGroup, toDemand, Localization.GetLocalizedString("Logistic_menu_demand"), "T1");
                });
                yield return wait;
            }
        }
    }
}
