/*
 * Builds the game scene's HUD hierarchy under a BaseStack root and wires each game component to
 * the objects it reads. Build works top-down from UI, HUD and CanvasHudBase, and hands the gauges
 * container to WindowsBuilder. GamepadConfigBuilder's hint bar then gets one inactive text per
 * hint name, which the game turns on by name. The loading screen canvas is kept in LoadingScreen
 * for the caller to show and hide.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft.Host
{
    // The game scene's HUD ("BaseStack", the path PlayerStatus and PlayerEffects look up): the hover and position texts
    // (BaseHudHandler), the oxygen, water and health gauges, the tutorial list, the dying overlay, the effects list,
    // the windows (WindowsBuilder), the gamepad's GamepadConfig with its bar of hints (one for each hint the game's code shows,
    // and the keyboard's Escape hint that HideForGamepad hides while a pad is used) and the loading screen.
    public class HudBuilder
    {
        /// <summary>
        /// Supplies the controls, the blue sky stage and the planets to the sub-builders, and is
        /// shared with WindowsBuilder and ProgressHudBuilder.
        /// </summary>
        private readonly GameAssets _assets;

        public HudBuilder(GameAssets assets)
        {
            _assets = assets;
        }

        /// <summary>
        /// This stays null until Build has run.
        /// </summary>
        public GameObject LoadingScreen { get; private set; }

        public void Build()
        {
            GameObject baseStack = new GameObject("BaseStack");
            GameObject ui = Ui.Node("UI", baseStack);
            GameObject hud = Ui.Node("HUD", ui);
            GameObject hudBase = Ui.Canvas("CanvasHudBase", hud);

            BaseHudHandler hudHandler = hudBase.AddComponent<BaseHudHandler>();
            hudHandler.hoverText = Ui.Text("HoverText", hudBase);
            hudHandler.textPositionDecoration = Ui.Text("Position", hudBase);
            hudHandler.textBottomRight = Ui.Text("BottomRight", hudBase);
            // The drive hints start inactive.
            hudHandler.driveInputHints = Ui.Node("DriveInputHints", hudBase, false);

            GameObject gauges = Ui.Node("Gauges", hudBase);
            Gauge<PlayerGaugeOxygen>("GaugeOxygen", gauges);
            Gauge<PlayerGaugeThirst>("GaugeThirst", gauges);
            Gauge<PlayerGaugeHealth>("GaugeHealth", gauges);
            WorldUnitsHudBuilder.Build(hudBase);

            GameObject effects = Ui.Node("Effects", hudBase);
            PlayerHudBuilder.Build(hudBase, effects);

            GameObject tutorialCanvas = Ui.Node("Tutorial", hudBase);
            TutorialHandler tutorial = tutorialCanvas.AddComponent<TutorialHandler>();
            tutorial.informationDisplayerGameObject = UiPrefabs.InformationDisplayer();
            tutorial.grid = Ui.Node("Grid", tutorialCanvas);
            tutorial.textFirstStep = Ui.Text("FirstStep", tutorialCanvas);
            tutorial.blueSkyTerraStage = _assets.StageBlueSky;
            tutorial.spriteForText = GroupAssets.Icon("TutorialText");

            GameObject playerView = Ui.Canvas("CanvasPlayerView", ui);
            // The dying overlay starts fully transparent (alpha 0), so it covers nothing until it
            // is faded in.
            Ui.Image("Dying", playerView).color = new Color(0, 0, 0, 0);

            // The gauges must exist before this call because WindowsBuilder gets their container
            // in its list.
            new WindowsBuilder(_assets).Build(ui, new List<GameObject> { gauges });
            GameObject hints = GamepadConfigBuilder.Build(hudBase, _assets.Controls).gameObject;
            foreach (string hint in new[] { "Build", "Cancel", "Chain", "ChangeColor", "ChangeText", "Climb", "Craft", "Deconstruct", "DestroyInventory", "Drink", "Drive", "Grab", "Launch", "Mine", "Open", "Pet", "Read", "Recycle", "Rotate", "ShowUI", "Teleporter", "Trigger", "Use" })
            {
                // Each hint's name doubles as its text, and it starts hidden, so only the hints
                // the game's code activates appear.
                Ui.Text(hint, hints, hint).gameObject.SetActive(false);
            }
            TMPro.TextMeshProUGUI escape = Ui.Text("Escape", hints);
            // The Escape hint shows the key bound to the Escape action.
            Serialized.Set(escape.gameObject.AddComponent<UpdateInputBindingText>(), "_action", _assets.Controls.Reference("Escape"));
            // HideForGamepad hides the Escape hint while a pad is used, leaving the rest of the
            // bar alone.
            Serialized.Set(hints.AddComponent<HideForGamepad>(), "_toHide", escape.gameObject);
            IntroVideoBuilder.Build(ui, hud, _assets);
            new ProgressHudBuilder(_assets).Build(ui);

            VisualsToggler visualsToggler = ui.AddComponent<VisualsToggler>();
            // VisualsToggler hides the whole HUD node, gauges and hints included, but not the
            // windows or the player view.
            visualsToggler.uisToHide = new List<GameObject> { hud };

            // The loading screen is parented to UI rather than HUD, so hiding the HUD leaves it
            // visible.
            LoadingScreen = Ui.Canvas("LoadingScreen", ui);
            Ui.Text("LoadingText", LoadingScreen, "Loading");
            Ui.Image("Background", LoadingScreen).color = Color.black;
        }

        /// <summary>
        /// Builds one gauge. The constraint ties T to PlayerGauge&lt;T&gt;, so T can be any of the
        /// oxygen, thirst or health gauges added in Build.
        /// </summary>
        private static void Gauge<T>(string name, GameObject parent) where T : PlayerGauge<T>
        {
            GameObject gaugeObject = Ui.Node(name, parent);
            T gauge = gaugeObject.AddComponent<T>();
            gauge.gaugeSlider = Ui.Slider("Slider", gaugeObject);
            gauge.valueText = Ui.Text("Value", gaugeObject);
            // The decrease text sits in its own Decrease node, so the node can be shown or hidden
            // as a whole.
            GameObject decrease = Ui.Node("Decrease", gaugeObject);
            gauge.decreaseText = Ui.Text("DecreaseText", decrease);
            gauge.infitinityContainer = Ui.Node("Infinity", gaugeObject);
        }
    }
}
