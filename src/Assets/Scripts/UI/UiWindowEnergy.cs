/*
 * Shows the energy balance: production, consumption and net generation per second, plus per-group
 * lines for consumers and producers. OnOpen fills in the totals and toggles the no-energy
 * elements. It then asks WorldObjectsHandler for per-group energy data, and ListGroupsEnergy
 * receives that data as a callback and rebuilds both grids from scratch.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

using static SpaceCraft.DataConfig;

namespace SpaceCraft
{
    public class UiWindowEnergy : UiWindow
    {
        public TextMeshProUGUI                  increaseValue;
        public TextMeshProUGUI                  decreaseValue;
        public TextMeshProUGUI                  generationValue;
        public List<GameObject>                 toHideIfNoEnergy;
        public List<GameObject>                 toShowNoEnergy;
        public GridLayoutGroup                  listGridConsumption;
        public GridLayoutGroup                  listGridProduction;
        public GameObject                       groupLineGameObject;

        public override UiType GetUiIdentifier()
        {
            _uiIdentifier = UiType.Energy;
            return _uiIdentifier;
        }

        public override void OnOpen()
        {
            DisplayValues();
            base.OnOpen();
        }

        private void DisplayValues()
        {
            WorldUnit worldUnit = Managers.GetManager<WorldUnitsHandler>().GetUnit(WorldUnitType.Energy);

            float increaseValuePersec = worldUnit.GetIncreaseValuePersSec();
            float decreaseValuePersec = worldUnit.GetDecreaseValuePersSec();
            increaseValue.text = worldUnit.GetDisplayStringForValue(increaseValuePersec);
            // The decrease is shown as a positive magnitude; Abs covers a negative rate.
            decreaseValue.text = worldUnit.GetDisplayStringForValue(Mathf.Abs(decreaseValuePersec));

            // Net rate clamped at zero for display: +10 and -4 give 6, while +3 and -5 give -2,
            // which is shown as 0.
            float generation = increaseValuePersec + decreaseValuePersec;
            generationValue.text = worldUnit.GetDisplayStringForValue(Mathf.Max(0f, generation));

            // Counts as producing only when production strictly exceeds consumption; equal rates
            // show the no-energy elements.
            HideElementDependingOnEnergy((increaseValuePersec > Mathf.Abs(decreaseValuePersec)));

            WorldObjectsHandler.Instance.GetEnergyGroupData(ListGroupsEnergy);
        }

        void ListGroupsEnergy(List<Group.EnergyGroupData> groupsData)
        {
            // Clears previous lines so that repeated openings do not stack rows.
            GameObjects.DestroyAllChildren(listGridConsumption.gameObject, false);
            GameObjects.DestroyAllChildren(listGridProduction.gameObject, false);

            WorldUnit worldUnit = Managers.GetManager<WorldUnitsHandler>().GetUnit(WorldUnitType.Energy);

            // Ascending order puts the largest consumers, the most negative values, first. The
            // filter below keeps entries with generation of zero or less.
            groupsData = groupsData.OrderBy(o => o.generation).ToList();

            foreach (Group.EnergyGroupData groupData in groupsData)
            {
                if (groupData.generation > 0)
                {
                    continue;
                }
                Instantiate(groupLineGameObject, listGridConsumption.transform).GetComponent<UiGroupLine>().
                    SetValues(GroupsHandler.GetGroupFromHash(groupData.hashCode), groupData.number, worldUnit.GetDisplayStringForValue(groupData.generation));
            }

            // Re-sorted in descending order so the largest producers come first. Entries with
            // exactly zero pass both filters and appear in both grids.
            groupsData = groupsData.OrderByDescending(o => o.generation).ToList();

            foreach (Group.EnergyGroupData groupData in groupsData)
            {
                if (groupData.generation < 0)
                {
                    continue;
                }
                Instantiate(groupLineGameObject, listGridProduction.transform).GetComponent<UiGroupLine>().
                    SetValues(GroupsHandler.GetGroupFromHash(groupData.hashCode), groupData.number, worldUnit.GetDisplayStringForValue(groupData.generation));
            }

        }

        private void HideElementDependingOnEnergy(bool _isProducing)
        {
            foreach (GameObject go in toHideIfNoEnergy)
            {
                go.SetActive(_isProducing);
            }

            foreach (GameObject go in toShowNoEnergy)
            {
                go.SetActive(!_isProducing);
            }
        }
    }
}
