/*
 * Builds the item windows and the hover displayers that WindowsHandler and DisplayersHandler
 * drive, and writes the resulting components into the DisplayersHandler it is given. Each window
 * is made through Window<T>, which adds it inactive with a title, before its own containers and
 * grids are filled in. The container window also gets a hover box for the machine's help and one
 * on/off switch per container setting. The group infos box is built with a fixed set of ingredient
 * slots and one text block per kind of information.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace SpaceCraft.Host
{
    // The item windows that WindowsHandler opens, hidden until opened: the container (backpack left, container right),
    // the equipment (backpack and equipment), the craft and the construction windows; the pinned recipes; and
    // DisplayersHandler's item infos (shown on hovering an item) and snap icon (a ghost snapped in place).
    public class ItemWindowsBuilder
    {
        /// <summary>
        /// This is kept only for the constructor, since the window builders are static and do not
        /// read it.
        /// </summary>
        private readonly GameAssets _assets;

        public ItemWindowsBuilder(GameAssets assets)
        {
            _assets = assets;
        }

        /// <summary>
        /// The windows are built before the displayers are assigned. Both the infos box and the
        /// builder displayer sit under the same windows node, so they stay active while the windows
        /// are hidden.
        /// </summary>
        public void Build(GameObject windows, DisplayersHandler displayers)
        {
            BuildContainer(windows);
            BuildEquipment(windows);
            BuildCraft(windows);
            BuildConstruction(windows);
            displayers.groupInfosDisplayer = BuildGroupInfos(windows);
            GameObject builder = Ui.Node("BuilderDisplayer", windows);
            displayers.builderDisplayer = builder.AddComponent<BuilderDisplayer>();
            // This image marks a ghost that has snapped into place.
            displayers.builderDisplayer.snapsIcon = Ui.Image("Snapped", builder);
        }

        // The container window: the backpack, the container, and the on/off switch of the setting its container has (the
        // trade platform's launch when full, the destructor's destroy when full).
        private static void BuildContainer(GameObject windows)
        {
            // The title "Container" is a placeholder that the window can replace with the opened
            // inventory's name.
            UiWindowContainer container = Window<UiWindowContainer>("UiWindowContainer", windows, "Container");
            GameObject window = container.gameObject;
            container.playerInventoryContainer = Ui.Node("Backpack", window);
            container.containerInventoryContainer = Ui.Node("Container", window);
            // The opened machine's help (ActionOpenable.infosHoverLocalizationId), its box shown while hovered.
            GameObject infosHover = Ui.Node("InfosHover", window, false);
            // The box is listed in hoverContent, so this component shows and hides it.
            container.uIInfosHover = infosHover.AddComponent<UiShowGameObjectsOnHover>();
            GameObject infosBox = Ui.Node("InfosBox", infosHover);
            Ui.Text("InfosText", infosBox).gameObject.AddComponent<LocalizedText>();
            container.uIInfosHover.hoverContent = new List<GameObject> { infosBox };
            // Persistent calls keep the bool argument with the trigger. Entering passes true to
            // show the box and leaving passes false to hide it.
            PersistentCalls.Add(Ui.Trigger(infosHover, EventTriggerType.PointerEnter), container.uIInfosHover.SetInfosBoxVisibility, true);
            PersistentCalls.Add(Ui.Trigger(infosHover, EventTriggerType.PointerExit), container.uIInfosHover.SetInfosBoxVisibility, false);
            // Both switches are built on every container window and start hidden; the opened
            // container's setting decides which one, if any, is shown.
            OnOffSetting("AutoLaunch", window, DataConfig.UiSettingType.AutoLaunchTradeRocket, "UI_auto_launch_when_full");
            OnOffSetting("AutoDestroy", window, DataConfig.UiSettingType.AutoDestroy, "UI_auto_destroy_when_full");
        }

        /// <summary>
        /// Builds one on/off setting row: a hidden node, its label text with a localisation id, and
        /// two buttons. Each button carries its own check mark image, which UiOnOffButtons toggles
        /// to show the current state.
        /// </summary>
        private static void OnOffSetting(string name, GameObject window, DataConfig.UiSettingType type, string label)
        {
            UiContainerSettingOnOffButton setting = Ui.Node(name, window, false).AddComponent<UiContainerSettingOnOffButton>();
            setting.settingType = type;
            setting.localisationLabelIdentifier = label;
            setting.localisationLabelText = Ui.Text("Label", setting.gameObject);
            setting.uiOnOffButtons = setting.gameObject.AddComponent<UiOnOffButtons>();
            // The check mark is parented to the button it marks, and the button's click calls
            // OnClickOn or OnClickOff on the same UiOnOffButtons.
            setting.uiOnOffButtons.onCheckMark = Ui.Image("Check", Ui.Button("On", setting.gameObject, setting.uiOnOffButtons.OnClickOn, "On").gameObject);
            setting.uiOnOffButtons.offCheckMark = Ui.Image("Check", Ui.Button("Off", setting.gameObject, setting.uiOnOffButtons.OnClickOff, "Off").gameObject);
        }

        private static void BuildEquipment(GameObject windows)
        {
            UiWindowEquipment equipment = Window<UiWindowEquipment>("UiWindowEquipment", windows, "Equipment");
            GameObject window = equipment.gameObject;
            equipment.playerInventoryContainer = Ui.Node("Backpack", window);
            equipment.equipmentInventoryContainer = Ui.Node("Equipment", window);
            ((RectTransform)equipment.playerInventoryContainer.transform).anchoredPosition = new Vector2(-300, 0);
            ((RectTransform)equipment.equipmentInventoryContainer.transform).anchoredPosition = new Vector2(300, 0);
            equipment.terraTokensContainer = Ui.Node("TerraTokens", window);
            equipment.currentTokens = Ui.Text("Tokens", equipment.terraTokensContainer);
        }

        // The craft window lists the station's recipes in its grid; the pinned recipes stay on screen beside the windows.
        private static void BuildCraft(GameObject windows)
        {
            UiWindowCraft craft = Window<UiWindowCraft>("UiWindowCraft", windows, "Craft");
            craft.grid = Ui.Node("Grid", craft.gameObject).AddComponent<GridLayoutGroup>();
            // This is a plain node under windows, not a Window<T>, so it is active from the start.
            GameObject pined = Ui.Node("PinedRecipes", windows);
            CanvasPinedRecipes pinedRecipes = pined.AddComponent<CanvasPinedRecipes>();
            pinedRecipes.grid = Ui.Node("Grid", pined);
            pinedRecipes.informationDisplayerGameObject = UiPrefabs.InformationDisplayer();
        }

        // The construction window: a grid by building category (titled apart: the window empties the grids) and the
        // toggle that hides lower tiers (shown with the clean construction chip).
        private static void BuildConstruction(GameObject windows)
        {
            UiWindowConstruction construction = Window<UiWindowConstruction>("UiWindowConstruction", windows, "Construction");
            // Copies the shared ButtonBool prefab under the window, renamed so it can be told
            // apart from other bool buttons.
            construction.uiButtonToggleTiers = Object.Instantiate(GameSettingsPrefabs.ButtonBool(), construction.transform).GetComponent<UiButtonBool>();
            construction.uiButtonToggleTiers.name = "ToggleTiers";
            // Builds one grid per category, five in all. Each grid is tagged with its category so
            // GroupListGridDisplayer fills it only with that category's buildings.
            foreach (DataConfig.GroupCategory category in new[] { DataConfig.GroupCategory.BaseBuilding, DataConfig.GroupCategory.Machines, DataConfig.GroupCategory.Screens, DataConfig.GroupCategory.Biomass, DataConfig.GroupCategory.Misc })
            {
                // The part node is named after the enum value, for example "Machines", and holds
                // both the grid and its title.
                GameObject part = Ui.Node(category.ToString(), construction.gameObject);
                GroupListGridDisplayer grid = Ui.Node("Grid", part).AddComponent<GroupListGridDisplayer>();
                grid.groupCategory = category;
                grid.titleLabel = Ui.Text("Title", part);
            }
        }

        // A window, hidden until WindowsHandler opens it, with its title.
        private static T Window<T>(string name, GameObject windows, string title) where T : UiWindow
        {
            // Windows start inactive so nothing shows before WindowsHandler opens them.
            GameObject window = Ui.Node(name, windows, false);
            T ui = window.AddComponent<T>();
            ui.title = Ui.Text("Title", window, title);
            return ui;
        }

        // The infos box: name, the recipe's ingredients (greyed when missing) and the blocks GroupInfosDisplayer fills.
        private static GroupInfosDisplayer BuildGroupInfos(GameObject windows)
        {
            GameObject root = Ui.Node("GroupInfosDisplayer", windows);
            GroupInfosDisplayer infos = root.AddComponent<GroupInfosDisplayer>();
            GameObject container = Ui.Node("Container", root);
            infos.containerRectTransform = container.GetComponent<RectTransform>();
            infos.nameText = Ui.Text("Name", container);
            infos.grid = Ui.Node("Recipe", container).AddComponent<GridLayoutGroup>();
            // Six ingredient displayers are made up front to serve as the recipe grid's slots.
            for (int i = 0; i < 6; i++)
            {
                InventoryPrefabs.GroupDisplayer("Ingredient" + i, infos.grid.gameObject);
            }
            // Each block's text goes straight into the matching GroupInfosDisplayer field through
            // out, so the block and its text are wired in one call.
            infos.descriptionBlock = Block("Description", container, out infos.descriptionText);
            infos.actionsBlock = Block("Actions", container, out infos.actionsText);
            infos.unitsBlock = Block("Units", container, out infos.unitsText);
            infos.unlockablesBlock = Block("Unlockables", container, out infos.unlockableText);
            infos.multipliersBlock = Block("Multipliers", container, out infos.multipliersText);
            infos.infosBlock = Block("Infos", container, out infos.infosText);
            infos.tradeBlock = Block("Trade", container, out infos.tradeText);
            infos.effectBlock = Block("Effect", container, out infos.effectText);
            infos.categoryBlock = Ui.Node("Category", container);
            infos.categoryImage = Ui.Image("Image", infos.categoryBlock);
            infos.imageBlock = Ui.Node("Unlocks", container);
            infos.imageImage = Ui.Image("Image", infos.imageBlock);
            infos.geneticsBlock = Ui.Node("Genetics", container);
            infos.geneticInfosContainer = Ui.Node("Traits", infos.geneticsBlock);
            infos.geneticTraitTypeInfoDisplayer = UiPrefabs.GeneticTraitInfoDisplayer();
            // Lists the container's RectTransform as the one to refresh when the infos box's
            // content changes.
            infos.rectTransformToRefresh = new List<RectTransform> { infos.containerRectTransform };
            return infos;
        }

        /// <summary>
        /// Names the text after its block, so "Description" gets "DescriptionText".
        /// </summary>
        private static GameObject Block(string name, GameObject parent, out TextMeshProUGUI text)
        {
            GameObject block = Ui.Node(name, parent);
            text = Ui.Text(name + "Text", block);
            return block;
        }
    }
}
