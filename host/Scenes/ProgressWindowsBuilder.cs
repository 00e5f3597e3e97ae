/*
 * Builds five progression windows under one shared root, each created hidden and wired with its
 * component, title and containers. Blueprints and Biodome are built from the same two helpers, a
 * page switch and an unlockables graph. They differ only in the unit type passed and in whether
 * the switch starts visible. Row prefabs for message titles and terra stage displays are made
 * through Objects.CreatePrefab and handed to the windows' fields. Controls and groups come from
 * the GameAssets given to the constructor.
 */
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace SpaceCraft.Host
{
    // The progression's windows, hidden until opened: Blueprints (the chips in the backpack and their decoding, the
    // groups the terraformation unlocks, the switch to the biomass' page), Biodome (that page: what the biomass unlocks),
    // Messages (the received messages by type, near an antenna), Reader (a readable's text) and the developers'
    // Balancing window.
    public class ProgressWindowsBuilder
    {
        private readonly GameAssets _assets;

        public ProgressWindowsBuilder(GameAssets assets)
        {
            _assets = assets;
        }

        public void Build(GameObject windows)
        {
            // None of these calls reads another's result, so the order only sets the windows'
            // sibling order under the root.
            BuildBalancing(windows);
            BuildBlueprints(windows);
            BuildBiodome(windows);
            BuildMessages(windows);
            BuildReader(windows);
        }

        private void BuildBlueprints(GameObject windows)
        {
            GameObject window = Ui.Node("UiWindowBlueprints", windows, false);
            UiWindowBlueprints blueprints = window.AddComponent<UiWindowBlueprints>();
            blueprints.title = Ui.Text("Title", window, "Blueprints");
            blueprints.groupBlueprint = _assets.Progress.BlueprintChip;
            // The no-chip message and the chip list are both created active here, unlike the
            // window itself.
            blueprints.containerNeverUnlocked = Ui.Node("NoChip", window);
            Ui.Text("NoChipText", blueprints.containerNeverUnlocked, "No blueprint chip in your backpack");
            blueprints.containerList = Ui.Node("Chips", window);
            blueprints.containerChipsGrid = Ui.Node("ChipsGrid", blueprints.containerList).AddComponent<GridLayoutGroup>();
            // The Decode button is not kept in a field; its click calls DecodeBlueprint directly.
            Ui.Button("Decode", blueprints.containerList, blueprints.DecodeBlueprint, "Decode");
            // The switch comes back hidden and is left so here; each window gets its own switch
            // instance.
            blueprints.buttonsSwitch = ButtonsSwitch(window);
            blueprints.gamepadButtonDecode = Ui.Node("GamepadDecode", window, false);
            blueprints.inputDecode = _assets.Controls.Reference("Submit");
            // Creates a node named UnlockablesTerraformation, from the enum value's name.
            UnlockablesGraph(window, DataConfig.WorldUnitType.Terraformation);
        }

        // The blueprints' page of the biomass (a generic window of type Biodome), with the switch back.
        private void BuildBiodome(GameObject windows)
        {
            // Uses the generic window component, told apart by its Biodome UI type.
            GameObject window = Ui.Node("UiWindowBiodome", windows, false);
            UiWindowGeneric biodome = window.AddComponent<UiWindowGeneric>();
            biodome.uiType = DataConfig.UiType.Biodome;
            biodome.title = Ui.Text("Title", window, "Biomass");
            // ButtonsSwitch builds its node inactive, so the Biomass page turns its copy on at
            // once.
            ButtonsSwitch(window).SetActive(true);
            UnlockablesGraph(window, DataConfig.WorldUnitType.Biomass);
        }

        // The switch between the blueprints' pages, hidden: a button for each, and the pad's action while its hint shows.
        private GameObject ButtonsSwitch(GameObject window)
        {
            GameObject node = Ui.Node("ButtonsSwitch", window, false);
            ButtonsSwitchBlueprints buttons = node.AddComponent<ButtonsSwitchBlueprints>();
            // These private fields are written by name, so the strings must match the
            // ButtonsSwitchBlueprints field names exactly.
            Serialized.Set(buttons, "_gamepadSwitchButton", Ui.Node("GamepadSwitch", node, false));
            Serialized.Set(buttons, "_inputSwitch", _assets.Controls.Reference("SwitchBlueprints"));
            Ui.Button("Terraformation", node, buttons.DisplayTerraformation, "Terraformation");
            Ui.Button("Biomass", node, buttons.DisplayBiomass, "Biomass");
            return node;
        }

        // The groups a unit unlocks, by their unlocking value: those unlocked first, then the locked ones.
        private static void UnlockablesGraph(GameObject window, DataConfig.WorldUnitType unit)
        {
            // The node name joins the prefix with the enum's name; for example, Biomass gives
            // UnlockablesBiomass.
            GameObject node = Ui.Node("Unlockables" + unit, window);
            UnlockablesGraph graph = node.AddComponent<UnlockablesGraph>();
            graph.worldUnitType = unit;
            graph.unitLabel = Ui.Text("UnitLabel", node);
            graph.unitValue = Ui.Text("UnitValue", node);
            graph.unitIcon = Ui.Image("UnitIcon", node);
            graph.groupDisplayer = InventoryPrefabs.GroupDisplayer();
            graph.listRectTransform = Ui.Node("List", node).GetComponent<RectTransform>();
            // Each lambda captures graph; the left arrow passes false and the right arrow passes
            // true.
            graph.arrowLeft = Ui.Button("ArrowLeft", node, () => graph.ClickOnceArrow(false)).gameObject;
            graph.arrowRight = Ui.Button("ArrowRight", node, () => graph.ClickOnceArrow(true)).gameObject;
        }

        private void BuildMessages(GameObject windows)
        {
            GameObject window = Ui.Node("UiWindowMessages", windows, false);
            UiWindowMessages messages = window.AddComponent<UiWindowMessages>();
            messages.title = Ui.Text("Title", window, "Messages");
            messages.groupAntenna = _assets.Progress.Antenna;
            // Both the no-antenna container and the message list start hidden.
            messages.notCloseEnoughContainer = Ui.Node("NoAntenna", window, false);
            Ui.Text("NoAntennaText", messages.notCloseEnoughContainer, "Build an antenna to receive messages");
            // The list doubles as closeEnoughContainer, so the filter buttons, the titles and the
            // message texts all sit inside it.
            GameObject list = Ui.Node("MessagesList", window, false);
            messages.closeEnoughContainer = list;
            Ui.Button("FromSpace", list, messages.OnClickTypeFilterSpace, "From space");
            Ui.Button("FromWorld", list, messages.OnClickTypeFilterWorld, "From the world");
            GameObject titles = Ui.Node("Titles", list);
            // ScrollRect, GridLayoutGroup and ScrollRectAutoScroll share the Titles object.
            titles.AddComponent<ScrollRect>();
            messages.messagesTitleBlockGrid = titles.AddComponent<GridLayoutGroup>();
            messages.autoScroll = titles.AddComponent<ScrollRectAutoScroll>();
            messages.messageTitleBlock = MessageTitleBlock();
            messages.textContent = Ui.Text("MessageText", list);
            messages.yearContent = Ui.Text("MessageYear", list);
        }

        private static void BuildReader(GameObject windows)
        {
            // Static because, unlike the other windows, the reader needs nothing from the assets.
            GameObject window = Ui.Node("UiWindowReader", windows, false);
            UiWindowReader reader = window.AddComponent<UiWindowReader>();
            reader.title = Ui.Text("Title", window, "Reader");
            reader.textPlaceholder = Ui.Text("ReaderText", window);
            reader.datePlaceholder = Ui.Text("ReaderDate", window);
            reader.fromPlaceholder = Ui.Text("ReaderFrom", window);
        }

        // A line of the messages list: its sender and whether it was read; a click shows its text.
        private static GameObject MessageTitleBlock()
        {
            return Objects.CreatePrefab("MessageTitleBlock", root =>
            {
                root.AddComponent<RectTransform>();
                // The Image gives the Button a graphic for raycasts, so the row can receive
                // clicks.
                root.AddComponent<Image>();
                root.AddComponent<Button>();
                MessageTitleBlock block = root.AddComponent<MessageTitleBlock>();
                block.title = Ui.Text("MessageTitle", root);
                // A new row shows the not-read icon, with the read icon hidden.
                block.notReadIcon = Ui.Node("NotRead", root);
                block.readIcon = Ui.Node("Read", root, false);
            });
        }

        // Balancing (ToggleBalancing with DevSecretKey held): the water volumes' stages, each terra stage's start value, and
        // the groups the terraformation unlocks by value with the terra stages between them.
        private void BuildBalancing(GameObject windows)
        {
            GameObject window = Ui.Node("UiWindowBalancing", windows, false);
            UiWindowBalancing balancing = window.AddComponent<UiWindowBalancing>();
            balancing.title = Ui.Text("Title", window, "Balancing");
            balancing.waterInfos = Ui.Text("WaterInfos", window);
            balancing.terraStageMoreInfos = Ui.Text("TerraStageInfos", window);
            // Assigns the list reference itself, not a copy, so the window sees later changes to
            // TerraformStages.
            balancing.terraStagesToList = _assets.TerraformStages;
            GameObject node = Ui.Node("BalancingTerraformation", window);
            // There is one graph here, for Terraformation only, unlike the unlockables graphs
            // built for each unit.
            BalancingGraph graph = node.AddComponent<BalancingGraph>();
            graph.worldUnitType = DataConfig.WorldUnitType.Terraformation;
            graph.unitLabel = Ui.Text("UnitLabel", node);
            graph.unitIcon = Ui.Image("UnitIcon", node);
            graph.groupDisplayer = InventoryPrefabs.GroupDisplayer();
            // Each stage displayer row holds an image, a name and a value text.
            graph.terraStageDisplayer = Objects.CreatePrefab("TerraStageDisplayer", root =>
            {
                root.AddComponent<RectTransform>();
                TerraStageDisplayer displayer = root.AddComponent<TerraStageDisplayer>();
                displayer.image = Ui.Image("StageImage", root);
                displayer.nameText = Ui.Text("StageName", root);
                displayer.terraValue = Ui.Text("StageValue", root);
            });
            graph.listRectTransform = Ui.Node("List", node).GetComponent<RectTransform>();
        }
    }
}
