/*
 * Builds a horizontal timeline, ordered by unlock value, of the groups unlocked by one world unit,
 * each with a hover tooltip. For the terraformation unit it also places a stage marker where a
 * stage's start value falls between two consecutive groups, and appends the stages that start
 * beyond the last group. The list is cleared and rebuilt each time the object is enabled, and
 * Position lays items out by their running index.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace SpaceCraft
{
    public class BalancingGraph : MonoBehaviour
    {
        public DataConfig.WorldUnitType worldUnitType;
        public TextMeshProUGUI unitLabel;
        private float distanceBetweenGroups = 65;
        public GameObject groupDisplayer;
        public GameObject terraStageDisplayer;
        public RectTransform listRectTransform;
        public Image unitIcon;
        /// <summary>
        /// Shared by all instances and fetched on the first enable that finds it unset.
        /// </summary>
        private static VisualsResourcesHandler visualsResourcesHandler;
        private int totalItems = 0;

        void Start()
        {

        }

        void OnEnable()
        {
            unitLabel.text = Readable.GetWorldUnitLabel(worldUnitType);
            if (visualsResourcesHandler == null)
            {
                visualsResourcesHandler = Managers.GetManager<VisualsResourcesHandler>();
            }
            unitIcon.sprite = visualsResourcesHandler.GetUnitSprite(worldUnitType);

            // Rebuilding from scratch keeps repeated enables from stacking entries.
            GameObjects.DestroyAllChildren(listRectTransform.gameObject);
            // One tooltip configuration with every section turned on, shared by all entries built
            // below.
            GroupInfosDisplayerBlocksSwitches  _block = new GroupInfosDisplayerBlocksSwitches();
            _block.showDescription = true;
            _block.showUnits = true;
            _block.showMultipliers = true;
            _block.showUnlockables = true;
            _block.showUnlockablesFullUnit = true;
            _block.showRecipe = true;
            int _index = 0;
            // Ascending unlock value gives the left-to-right order of the timeline.
            List<Group> _allGroups = GroupsHandler.GetAllGroups().OrderBy(o => o.GetUnlockingInfos().GetUnlockingValue()).ToList();
            Group _previousGroup = null;
            Group _lastGroup = null;
            List <TerraformStage> _terraStages = Managers.GetManager<TerraformStagesHandler>().GetAllTerraGlobalStages();

            foreach (Group _group in _allGroups)
            {
                // Groups with an unlock value of 0 are left out.
                if (_group.GetUnlockingInfos().GetWorldUnit() == worldUnitType && _group.GetUnlockingInfos().GetUnlockingValue() != 0)
                {
                    if (worldUnitType == DataConfig.WorldUnitType.Terraformation)
                    {
                        foreach (TerraformStage _terraStage in _terraStages)
                        {
                            // No marker goes before the first group, since it has no previous
                            // group to compare with.
                            if (_previousGroup != null)
                            {
                                float _terraStageValue = _terraStage.GetStageStartValue();
                                float _groupValue = _group.GetUnlockingInfos().GetUnlockingValue();
                                float _previousGroupValue = _previousGroup.GetUnlockingInfos().GetUnlockingValue();
                                // A stage marker goes just before the first group that reaches the
                                // stage's start value. For example, with a previous group at 100,
                                // this group at 250 and a stage start of 200, 250 >= 200 and 100 <
                                // 200, so the marker comes before this group.
                                if ((_groupValue >= _terraStageValue) && _previousGroupValue < _terraStageValue)
                                {
                                    GameObject _newterraStageDisplayerGameObject = Instantiate(terraStageDisplayer, listRectTransform);

                                    TerraStageDisplayer _terraStageDisplayer = _newterraStageDisplayerGameObject.GetComponent<TerraStageDisplayer>();
                                    _terraStageDisplayer.SetTerraStageDisplay(_terraStage.GetStageImage(), Readable.GetTerraformStageName(_terraStage), Managers.GetManager<WorldUnitsHandler>().GetUnit(worldUnitType).GetDisplayStringForValue(_terraStageValue));

                                    // Markers and groups share one index, so they interleave in
                                    // order.
                                    Position(_newterraStageDisplayerGameObject, _index);
                                    _index++;
                                }
                            }
                        }
                    }

                    GameObject _newGroupDisplayerDisplayerGameObject = Instantiate(groupDisplayer, listRectTransform);
                    GroupDisplayer _sizeDisplayer = _newGroupDisplayerDisplayerGameObject.GetComponent<GroupDisplayer>();
                    _sizeDisplayer.SetGroupAndUpdateDisplay(_group, false);

                    Position(_newGroupDisplayerDisplayerGameObject, _index);

                    EventHoverShowGroup _eventHoverShowGroup = _newGroupDisplayerDisplayerGameObject.AddComponent<EventHoverShowGroup>();
                    _eventHoverShowGroup.SetHoverGroupEvent(_group, _block);
                    _index++;
                    _previousGroup = _group;
                    _lastGroup= _group;
                }
            }

            if (worldUnitType == DataConfig.WorldUnitType.Terraformation)
            {
                foreach (TerraformStage _terraStage in _terraStages)
                {
                    float _terraStageValue = _terraStage.GetStageStartValue();
                    // Stages that start above the last group's value are appended after it, in the
                    // handler's stage order.
                    if (_lastGroup.GetUnlockingInfos().GetUnlockingValue() < _terraStageValue)
                    {
                        GameObject _newterraStageDisplayerGameObject = Instantiate(terraStageDisplayer, listRectTransform);

                        TerraStageDisplayer _terraStageDisplayer = _newterraStageDisplayerGameObject.GetComponent<TerraStageDisplayer>();
                        _terraStageDisplayer.SetTerraStageDisplay(_terraStage.GetStageImage(), Readable.GetTerraformStageName(_terraStage), Managers.GetManager<WorldUnitsHandler>().GetUnit(worldUnitType).GetDisplayStringForValue(_terraStageValue));

                        Position(_newterraStageDisplayerGameObject, _index);
                        _index++;
                    }
                }
            }
            
        }
        private void Position(GameObject _gameObject, int _index)
        {
            // Items are 65 units apart, so index 3 lands at x = 195.
            Vector3 _position = new Vector3(distanceBetweenGroups * _index, 0, 0);

            _gameObject.GetComponent<RectTransform>().localPosition = _position;

            // Each item is scaled to .65.
            _gameObject.GetComponent<RectTransform>().localScale = new Vector3(.65f, .65f, .65f);

        }

    }
}
