/*
 * Builds the hover tooltip for a group. One Show call rebuilds every section (name, description,
 * recipe grid, actions, units, unlock threshold, multipliers, stats, trade value, effect, category
 * icon, unlocked blueprint and genetic traits) and then moves the panel near the pointer. A
 * GroupInfosDisplayerBlocksSwitches decides which optional sections may appear, but several
 * sections also hide themselves when they have no content. The panel is hidden while it is being
 * rebuilt and shown at the end; the component enables itself for one LateUpdate so the listed
 * layouts are rebuilt in the same frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HSVPicker;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class GroupInfosDisplayer : MonoBehaviour
    {
        public TMPro.TextMeshProUGUI nameText;

        public GridLayoutGroup grid;
        public RectTransform containerRectTransform;

        public GameObject descriptionBlock;
        public TMPro.TextMeshProUGUI descriptionText;

        public GameObject actionsBlock;
        public TMPro.TextMeshProUGUI actionsText;

        public GameObject unitsBlock;
        public TMPro.TextMeshProUGUI unitsText;

        public GameObject unlockablesBlock;
        public TMPro.TextMeshProUGUI unlockableText;

        public GameObject multipliersBlock;
        public TMPro.TextMeshProUGUI multipliersText;

        public GameObject infosBlock;
        public TMPro.TextMeshProUGUI infosText;
        
        public GameObject tradeBlock;
        public TMPro.TextMeshProUGUI tradeText;

        public GameObject effectBlock;
        public TMPro.TextMeshProUGUI effectText;

        public GameObject categoryBlock;
        public Image categoryImage;
        
        public GameObject imageBlock;
        public Image imageImage;
        
        public GameObject geneticsBlock;
        public GameObject geneticTraitTypeInfoDisplayer;
        public GameObject geneticInfosContainer;

        /// <summary>
        /// Layouts rebuilt once in LateUpdate after each Show, so their sizes match the new text.
        /// </summary>
        public List<RectTransform> rectTransformToRefresh;

        /// <summary>
        /// Slot displayers found under the grid by Init, reused in order for recipe ingredients.
        /// </summary>
        private List<GroupDisplayer> _groupDisplayer;
        private RectTransform _rectTransform;

        private Group blueprintChipGroup;

        /// <summary>
        /// Caches the slots, then disables the component so LateUpdate does not run until Show
        /// enables it.
        /// </summary>
        private void Start()
        {
            Init();
            this.enabled = false;
        }

        public void Init()
        {
            // Skips the work once slots are cached; if the grid has no GroupDisplayer children,
            // the count stays 0 and the search runs again on each call.
            if(_groupDisplayer != null && _groupDisplayer.Count > 0)
                return;
            
            this._groupDisplayer = new List<GroupDisplayer>(grid.GetComponentsInChildren<GroupDisplayer>());
            // Cached so that Show can tell when the shown group is the blueprint chip.
            blueprintChipGroup = GroupsHandler.GetGroupViaId(Managers.GetManager<UnlockingHandler>().GetBlueprintGroupData().id);
        }

        public void Show(Vector2 pointerPosition, Group group, GroupInfosDisplayerBlocksSwitches blocksSwitches,
            WorldObject worldObject = null)
        {
            // A DNA sequence object needs its inventory to list the traits inside it. If the
            // object has no linked inventory yet, the inventory is requested and Show runs again
            // from the callback with the same arguments; a null inventory leaves the panel
            // untouched.
            if (worldObject != null && !worldObject.HasLinkedInventory() &&
                worldObject.GetGroup() == GeneticTraitHandler.Instance.GetGroupOfDnaSequence())
            {
                InventoriesHandler.Instance.GetWorldObjectInventory(worldObject, (inventory) =>
                {
                    if (inventory == null)
                        return;
                    
                    Show(pointerPosition, group, blocksSwitches, worldObject);
                });
                return;
            }
            
            // Hidden while the sections are rebuilt; it is shown again at the end of Show.
            gameObject.SetActive(false);
            Init();

            WorldUnitsHandler worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();

            nameText.text = Readable.GetGroupName(group);

            var description = Readable.GetGroupDescription(group);
            descriptionText.text = description;
            descriptionBlock.SetActive(blocksSwitches.showDescription);
            // The switch alone is not enough: an empty or null description also hides the block.
            if (description == null || description == "")
                descriptionBlock.SetActive(false);

            if (blocksSwitches.showRecipe)
            {
                List<Group> ingredientsGroup = group.GetRecipe().GetIngredientsGroupInRecipe();
                // One flag per ingredient, in the same order as ingredientsGroup, telling whether
                // the backpack holds it.
                List<bool> ingredientsCrafted = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerBackpack().GetInventory().ItemsContainsStatus(ingredientsGroup);
                if(blocksSwitches.showIngredientsFromEquipment)
                {
                    List<bool> ingredientsFromEquipment = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerEquipment().GetInventory().ItemsContainsStatus(ingredientsGroup);
                    
                    // An ingredient counts as available if either the backpack or the equipment
                    // holds it.
                    for (int i = 0; i < ingredientsFromEquipment.Count; i++)
                    {
                        if (!ingredientsCrafted[i] && ingredientsFromEquipment[i])
                            ingredientsCrafted[i] = true;
                    }
                }
                int count = 0;
                // Slots are paired with ingredients by index: slots beyond the ingredient count
                // are hidden, and ingredients beyond the slot count are not shown.
                foreach (var display in _groupDisplayer)
                {
                    if (count < ingredientsGroup.Count)
                    {
                        // With the availability switch off, no ingredient is greyed.
                        bool isGrey = blocksSwitches.showIngredientsAvailibility ? !ingredientsCrafted[count] : false;
                        display.SetGroupAndUpdateDisplay(ingredientsGroup[count], isGrey, true, false, true);
                        display.gameObject.SetActive(true);
                    }
                    else
                    {
                        display.gameObject.SetActive(false);
                    }

                    count++;
                }

                grid.gameObject.SetActive(true);
            }
            else
            {
                grid.gameObject.SetActive(false);
            }

            actionsBlock.SetActive(blocksSwitches.showActions);
            actionsText.text = "";
            // The first matching case in this chain sets the text. The usable-type cases apply
            // only without a controller; skins get their text either way. An item matching none of
            // them hides the block even if the switch asked for it.
            if (group is GroupItem)
            {
                if (((GroupItem)group).GetUsableType() == DataConfig.UsableType.AquireTokens && !GamepadConfig.Instance.GetIsUsingController())
                {
                    actionsText.text = Localization.GetLocalizedString("UI_ClickGainTokens");
                }
                else if (((GroupItem)group).GetUsableType() == DataConfig.UsableType.Buildable && !GamepadConfig.Instance.GetIsUsingController())
                {
                    actionsText.text = Localization.GetLocalizedString("Ui_clickbuildable");
                }
                else if (((GroupItem)group).GetUsableType() == DataConfig.UsableType.ConsumeByDroping && !GamepadConfig.Instance.GetIsUsingController())
                {
                    actionsText.text = Localization.GetLocalizedString("UI_consumeAndDrop_value");
                }
                else if (((GroupItem)group).GetUsableType() != DataConfig.UsableType.Null && !GamepadConfig.Instance.GetIsUsingController())
                {
                    actionsText.text = Localization.GetLocalizedString("UI_ClickUsable");
                }
                else if (((GroupItem)group).GetEquipableType() == DataConfig.EquipableType.Skin)
                {
                    actionsText.text = Localization.GetLocalizedString("UI_ClickEquipable");
                }
                else
                {
                    actionsBlock.SetActive(false);
                }
            }

            // Constructible groups get the build hint after the item checks, overwriting any text
            // set above.
            if (group is GroupConstructible && !GamepadConfig.Instance.GetIsUsingController())
            {
                actionsText.text = Localization.GetLocalizedString("Ui_clickbuildable");
            }

            unitsBlock.SetActive(false);
            if (blocksSwitches.showUnits)
            {
                unitsText.text = "";
                if (group is GroupConstructible)
                {
                    GameSettingsHandler gameSettingsHandler = Managers.GetManager<GameSettingsHandler>();
                    // One line per world unit the building generates, scaled by the game-settings
                    // multiplier for that unit; units with zero generation are skipped.
                    foreach (var _unit in worldUnitsHandler.GetAllWorldUnits())
                    {
                        DataConfig.WorldUnitType unitType = _unit.GetUnitType();
                        if (((GroupConstructible)group).GetGroupUnitGeneration(unitType) != 0)
                        {
                            unitsText.text += Readable.GetReadableUnitGeneration(unitType,
                                    ((GroupConstructible)group).GetGroupUnitGeneration(unitType) * gameSettingsHandler.GetComputedTerraformationMultiplayerFactor(unitType))
                                + "\n";
                        }
                    }

                    // The block shows only if at least one unit produced a line.
                    if (unitsText.text != "")
                        unitsBlock.SetActive(true);
                }
            }

            unlockablesBlock.SetActive(blocksSwitches.showUnlockables);
            if (blocksSwitches.showUnlockables)
            {
                // The unlock threshold is formatted by the unit it is measured in; the optional
                // extra part formats the same number as a Terraformation value.
                unlockableText.text = Localization.GetLocalizedString("UI_UNLOCK_AT") + " : ";
                float unlockingValue = group.GetUnlockingInfos().GetUnlockingValue();
                DataConfig.WorldUnitType worldUnitType = group.GetUnlockingInfos().GetWorldUnit();
                unlockableText.text += worldUnitsHandler.GetUnit(worldUnitType).GetDisplayStringForValue(unlockingValue);
                if (blocksSwitches.showUnlockablesFullUnit)
                    unlockableText.text += " - " + worldUnitsHandler.GetUnit(DataConfig.WorldUnitType.Terraformation).GetDisplayStringForValue(unlockingValue);
            }

            multipliersText.text = "";
            if (blocksSwitches.showMultipliers && group is GroupItem)
            {
                // Each unit with a nonzero multiplier adds a line such as "label : 5 %", separated
                // by <br>.
                foreach (var _unit in worldUnitsHandler.GetAllWorldUnits())
                {
                    DataConfig.WorldUnitType unitType = _unit.GetUnitType();
                    float multiplier = ((GroupItem)group).GetGroupUnitMultiplier(unitType);
                    if (multiplier != 0)
                    {
                        multipliersText.text += Readable.GetMultiplerLabel(unitType) + " : ";
                        multipliersText.text += multiplier.ToString() + " %<br>";
                    }
                }
            }

            // Fuse production items also add a production factor equal to the group value divided
            // by 100, e.g. 250 shows as 2.5.
            if (blocksSwitches.showMultipliers && group is GroupItem && ((GroupItem)group).GetItemSubCategory() == DataConfig.ItemSubCategory.FuseProduction)
            {
                multipliersText.text += Localization.GetLocalizedString("MULTIPLIER_Production") + " : " +
                                        (((GroupItem)group).GetGroupValue() / 100f).ToString();
            }

            // Shown only if some multiplier text was written.
            multipliersBlock.SetActive(blocksSwitches.showMultipliers && multipliersText.text != "");

            infosText.text = "";
            // These checks are independent and their texts are appended with no separator, so an
            // item matching several of them gets them on one run of text.
            if (blocksSwitches.showInfos && group is GroupItem)
            {
                if (((GroupItem)group).GetEquipableType() == DataConfig.EquipableType.MultiToolMineSpeed)
                {
                    infosText.text += Localization.GetLocalizedString("UI_mining_speed") + " : -"
                                      + ((GroupItem)group).GetGroupValue().ToString() + "%";
                }

                if (((GroupItem)group).GetEquipableType() == DataConfig.EquipableType.Speed)
                {
                    infosText.text += Localization.GetLocalizedString("UI_boots_speed") + " : +"
                                      + ((GroupItem)group).GetGroupValue().ToString() + "%";
                }

                if (((GroupItem)group).GetEquipableType() == DataConfig.EquipableType.Jetpack)
                {
                    infosText.text += Localization.GetLocalizedString("UI_jetpack_thrust") + " : +"
                                       + ((GroupItem)group).GetGroupValue().ToString();
                }

                if (((GroupItem)group).GetUsableType() == DataConfig.UsableType.Eatable)
                {
                    infosText.text += Localization.GetLocalizedString("UI_eatable_value") + " : "
                                      + ((GroupItem)group).GetGroupValue().ToString();
                }
            }

            infosBlock.SetActive(blocksSwitches.showInfos && infosText.text != "");

            // Trade value appears only when it is positive, trading is on, and the group is not in
            // the interplanetary trade category.
            bool isTradeBlock = group.GetTradeValue() > 0 && TokensHandler.Instance.GetIsTradingActivated() && group.GetTradeCategory() != DataConfig.TradeCategory.interplanetary;
            if (isTradeBlock)
            {
                tradeText.text = Localization.GetLocalizedString("Tokens_trade_value") + " : " + group.GetTradeValue().ToString()
                    + " " + Localization.GetLocalizedString("Tokens_terratoken_name");
            }

            tradeBlock.SetActive(isTradeBlock);

            bool isEffectOnPlayerBlock = false;
            if (group is GroupItem)
            {
                EffectOnPlayer effectOnPlayer = ((GroupItem)group).GetEffectOnPlayer();
                if (effectOnPlayer != null)
                {
                    effectText.text = Localization.GetLocalizedString(effectOnPlayer.GetLocalizationId());
                    isEffectOnPlayerBlock = true;
                }
            }
            
            effectBlock.SetActive(isEffectOnPlayerBlock);

            Sprite categorySpite = Managers.GetManager<VisualsResourcesHandler>().GetGroupItemCategoriesSprite(group);
            categoryBlock.SetActive(false);
            if (categorySpite != null && blocksSwitches.showCategoryIcon)
            {
                categoryImage.sprite = categorySpite;
                categoryBlock.SetActive(true);
            }
            
            imageBlock.SetActive(false);
            Group unlocksgroup = null;
            
            // Items that unlock another group show that group. The blueprint chip has no fixed
            // unlock, so it uses the first group linked to the world object, if any.
            if (group is GroupItem)
            {
                unlocksgroup = ((GroupItem)group).GetUnlocksGroup();
                if (unlocksgroup == null && group == blueprintChipGroup)
                {
                    if (worldObject != null && worldObject.GetLinkedGroups() !=null && worldObject.GetLinkedGroups().Count > 0)
                    {
                        unlocksgroup = worldObject.GetLinkedGroups()[0];
                    }
                }
            }

            // When an unlock target exists, the name and picture are those of the unlocked group,
            // while the description is always the blueprint chip's.
            if (unlocksgroup != null)
            {
                nameText.text = Readable.GetGroupName(unlocksgroup);
                descriptionText.text = Readable.GetGroupDescription(blueprintChipGroup);
                descriptionBlock.SetActive(true);
                imageBlock.SetActive(true);
                imageImage.sprite = unlocksgroup.GetImage();
            }
            
            // Hidden first; each case below re-enables it only after filling the container.
            geneticsBlock.SetActive(false);

            if (worldObject != null)
            {
                if (worldObject.GetGeneticTraitType() != DataConfig.GeneticTraitType.Null)
                {
                    // Old trait rows are destroyed before new ones are added, so rows do not pile
                    // up between Show calls.
                    GameObjects.DestroyAllChildren(geneticInfosContainer);
                    Instantiate(geneticTraitTypeInfoDisplayer, geneticInfosContainer.transform)
                        .GetComponent<GeneticTraitInfoDisplayer>().SetGeneticsDisplayWorldObject(worldObject);
                    geneticsBlock.SetActive(true);
                }
                else if (worldObject.GetGroup() == GeneticTraitHandler.Instance.GetGroupOfDnaSequence())
                {
                    GameObjects.DestroyAllChildren(geneticInfosContainer);
                    var inv = InventoriesHandler.Instance.GetInventoryById(worldObject.GetLinkedInventoryId());
                    // One row per inside object that carries a trait; objects without a trait are
                    // skipped.
                    foreach (WorldObject insideWorldObject in inv.GetInsideWorldObjects())
                    {
                        if (insideWorldObject.GetGeneticTraitType() != DataConfig.GeneticTraitType.Null)
                        {
                            Instantiate(geneticTraitTypeInfoDisplayer, geneticInfosContainer.transform)
                                .GetComponent<GeneticTraitInfoDisplayer>()
                                .SetGeneticsDisplayWorldObject(insideWorldObject);
                        }
                    }

                    geneticsBlock.SetActive(true);
                }

            }
            else
            {
                // With no world object, the trait comes from the group itself, and only when the
                // switch asks for it.
                if (blocksSwitches.showGeneticTraitForGroup)
                {
                    var genetic = GeneticTraitHandler.Instance.GetGeneticTraitExtractedFromGroup(group);
                    if (genetic != null)
                    {
                        GameObjects.DestroyAllChildren(geneticInfosContainer);
                        Instantiate(geneticTraitTypeInfoDisplayer, geneticInfosContainer.transform)
                            .GetComponent<GeneticTraitInfoDisplayer>().SetGeneticsDisplayTrait(genetic);
                        geneticsBlock.SetActive(true);
                    }
                }
            }

            //We move the Displayer so that it's as close as possible to the pointer
            if (_rectTransform == null)
            {
                _rectTransform = GetComponent<RectTransform>();
            }

            if (_rectTransform != null)
            {
                containerRectTransform.anchoredPosition = pointerPosition;
                // Near the bottom edge the panel is raised by 280 so it stays on screen.
                if (pointerPosition.y < -320)
                {
                    containerRectTransform.anchoredPosition += new Vector2(0, 280);
                }


                // If the panel's right half would pass the right edge of the root rect, it moves
                // to the left of the pointer. For example, with a root width of 1920, a panel
                // width of 400 and a pointer x of 800: 800 + 200 = 1000 > 960, so x becomes 800 -
                // 500 = 300.
                if (pointerPosition.x + containerRectTransform.rect.width * 0.5f > _rectTransform.rect.width * 0.5f)
                {
                    containerRectTransform.anchoredPosition -= new Vector2(containerRectTransform.rect.width + 100, 0);
                }
            }

            //We need to refresh in LateUpdate as waiting for the next update results in 1 frame of glitch 
            this.enabled = true;
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Runs once after each Show, forces the layout rebuild, then turns itself off again.
        /// </summary>
        private void LateUpdate()
        {
            foreach (RectTransform rect in rectTransformToRefresh)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
            }

            this.enabled = false;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
