using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace SpaceCraft.Host
{
    // The portal generator's window, hidden until opened: the scan button, the scanning screen, the list of world
    // instances (each a UiWorldInstanceSelector: seed, rarity, difficulty, duration or time left, the recipe to open it,
    // Open or Close) and their markers on the planet.
    public class PortalWindowBuilder
    {
        private readonly GameAssets _assets;

        public PortalWindowBuilder(GameAssets assets)
        {
            _assets = assets;
        }

        public void Build(GameObject windows)
        {
            GameObject window = Ui.Node("UiWindowPortalGenerator", windows, false);
            UiWindowPortalGenerator portals = window.AddComponent<UiWindowPortalGenerator>();
            portals.title = Ui.Text("Title", window, "Portal generator");
            portals.uiPortalsList = Ui.Node("PortalsList", window);
            portals.uiOnScanning = Ui.Text("Scanning", window, "Scanning...").gameObject;
            portals.btnScan = Ui.Button("Scan", portals.uiPortalsList, portals.OnScanForInstances, "Scan").gameObject;
            portals.categoryTitleRecipe = Ui.Text("RecipeTitle", portals.uiPortalsList, "Recipe");
            portals.categoryTitleDuration = Ui.Text("DurationTitle", portals.uiPortalsList, "Duration");
            portals.categoryTitleDuration.gameObject.AddComponent<LocalizedText>().textId = "Ui_instances_duration";
            portals.gridForInstances = Ui.Node("Instances", portals.uiPortalsList).AddComponent<GridLayoutGroup>();
            portals.uiWorldInstanceSelector = InstanceSelector();
            portals.mapMarkerContainer = Ui.Node("MapMarkers", portals.uiPortalsList);
            portals.textMarkerGameObject = Ui.Node("MapMarker", window, false);
            Ui.Text("Label", portals.textMarkerGameObject);
            portals.gamepadSelectButton = Ui.Node("GamepadSelect", window, false);
            portals.gamepadScanButton = Ui.Node("GamepadScan", window, false);
            portals.inputScan = _assets.Controls.Reference("Scan");
        }

        // A world instance's line: its texts, the ingredients it takes, and the Open or Close button.
        private static GameObject InstanceSelector()
        {
            return Objects.CreatePrefab("WorldInstance", root =>
            {
                root.AddComponent<RectTransform>();
                UiWorldInstanceSelector selector = root.AddComponent<UiWorldInstanceSelector>();
                selector.nameText = Ui.Text("Seed", root);
                selector.rarity = Ui.Text("Rarity", root);
                selector.difficulty = Ui.Text("Difficulty", root);
                selector.duration = Ui.Text("Duration", root);
                selector.requiredIngredientList = UiPrefabs.GroupList(root);
                selector.buttonOpen = Ui.Button("Open", root, selector.OnClickButton, "Open").gameObject;
                selector.buttonClose = Ui.Button("Close", root, selector.OnClickButton, "Close").gameObject;
            });
        }
    }
}
