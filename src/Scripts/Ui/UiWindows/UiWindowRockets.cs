using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    /// <summary>
    /// This window show the player number of rocket availables, generation (to generate item),
    /// generatioin reinforcement (from bonus), and others rockets (for long distances)
    /// </summary>  
    public class UiWindowRockets : UiWindow
    {

        public GridLayoutGroup gridGenerationRockets;
        public GridLayoutGroup gridOtherRockets;

        /// <summary>
        /// Groups with instance rockets in. Used just because menu rockets are not world object
        /// </summary>  
        public List<GroupData> rocketsGenerationGroups;
        /// <summary>
        /// Rockets used for travels.
        /// </summary>  
        public List<GroupData> rocketsOtherGroups;

        /// <summary>
        /// UI game object to display a raw showing a group and it's quantity
        /// </summary>  
        public GameObject groupLineGameObject;

        public override DataConfig.UiType GetUiIdentifier() { _uiIdentifier = DataConfig.UiType.Rockets; return _uiIdentifier; }
       
        public override void OnOpen()
        {

            SetRocketsDisplay();

            base.OnOpen();
        }

        /// <summary>
        /// Show rockets information from each container in list
        /// </summary>  
        private void SetRocketsDisplay()
        {
            int totalNumberObject = 0;

            //for generation recipe, list rocket used
            GameObjects.DestroyAllChildren(gridGenerationRockets.gameObject, false);

            List<WorldUnit> worldUnitList = Managers.GetManager<WorldUnitsHandler>().GetAllWorldUnits();
            foreach (GroupData rocketGroupsData in rocketsGenerationGroups)
            {
                // Groups with no world objects get no line and add nothing to the total.
                int numberInWorldObjects = WorldObjectsHandler.Instance.GetObjectInWorldObjectsCount(rocketGroupsData, false);
                if (numberInWorldObjects == 0)
                {
                    continue;
                }
                // The total sums both lists and drives the rocket count in the space view.
                totalNumberObject += numberInWorldObjects;

                // Assumes every generation group is a GroupItem, because of the cast below.
                Group _group = GroupsHandler.GetGroupViaId(rocketGroupsData.id);
                UiGroupLine uiGroupLine = GameObject.Instantiate(groupLineGameObject, gridGenerationRockets.transform).GetComponent<UiGroupLine>();

                // try to find the stat we want to do display
                foreach(WorldUnit worldUnit in worldUnitList)
                {
                    DataConfig.WorldUnitType worldUnitKey = worldUnit.GetUnitType();
                    float multiplierIncreaseValue = ((GroupItem)_group).GetGroupUnitMultiplier(worldUnitKey);
                    if (multiplierIncreaseValue == 0)
                    {
                        continue;
                    }

                    uiGroupLine.SetValues(_group, numberInWorldObjects, Readable.GetWorldUnitLabel(worldUnitKey) + " +" + (multiplierIncreaseValue * numberInWorldObjects).ToString() + "%");
                    break;
                }

            }

            //for travels
            GameObjects.DestroyAllChildren(gridOtherRockets.gameObject, false);
            foreach (GroupData rocketGroupsData in rocketsOtherGroups)
            {
                int numberInWorldObjects = WorldObjectsHandler.Instance.GetObjectInWorldObjectsCount(rocketGroupsData, false);
                if (numberInWorldObjects == 0)
                {
                    continue;
                }
                totalNumberObject += numberInWorldObjects;

                Group _group = GroupsHandler.GetGroupViaId(rocketGroupsData.id);
                GameObject.Instantiate(groupLineGameObject, gridOtherRockets.transform).GetComponent<UiGroupLine>().SetValues(_group, numberInWorldObjects, "");
            }

            // The space view shows the combined rocket count while this window is open. OnClose
            // hides it again.
            Managers.GetManager<SpaceViewHandler>().SetVisibiltity(true, totalNumberObject, 75, true);

        }

        public override void OnClose()
        {
            Managers.GetManager<SpaceViewHandler>().SetVisibiltity(false, 0, 75, true);
            base.OnClose();
        }

    }

}
