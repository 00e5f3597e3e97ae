using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace SpaceCraft.Host
{
    // The HUD's windows holder: WindowsHandler (it finds its windows among its children), WindowsGamepadHandler (gamepad
    // selection and hints in the windows), DisplayersHandler, and the windows, hidden until opened: the pause menu and
    // the item windows (ItemWindowsBuilder) and the machines' (MachineWindowsBuilder).
    public class WindowsBuilder
    {
        private readonly GameAssets _assets;

        public WindowsBuilder(GameAssets assets)
        {
            _assets = assets;
        }

        public void Build(GameObject ui, List<GameObject> toHideWhenInWindow)
        {
            GameObject windows = Ui.Canvas("Windows", ui);
            WindowsHandler windowsHandler = windows.AddComponent<WindowsHandler>();
            windowsHandler.postProcessMenusVolume = Ui.Node("PostProcessMenus", windows, false);
            windowsHandler.toHideWhenInWindow = toHideWhenInWindow;
            DisplayersHandler displayers = windows.AddComponent<DisplayersHandler>();
            WorldDisplayersBuilder.Build(displayers);
            displayers.informationsDisplayer = Ui.Node("Informations", windows).AddComponent<InformationsDisplayer>();
            displayers.informationsDisplayer.informationDisplayerGameObject = UiPrefabs.InformationDisplayer();
            displayers.informationsDisplayer.grid = Ui.Node("Grid", displayers.informationsDisplayer.gameObject);
            BuildGamepadHandler(windows);
            BuildPause(windows);
            MenuWindowsBuilder.Build(windows);
            ChatWindowBuilder.Build(windows, _assets.Controls);
            MapWindowBuilder.Build(windows, _assets);
            new ItemWindowsBuilder(_assets).Build(windows, displayers);
            MachineWindowsBuilder.Build(windows);
            new ProgressWindowsBuilder(_assets).Build(windows);
            new SignalWindowsBuilder(_assets).Build(windows);
            VehicleWindowsBuilder.Build(windows);
            new PortalWindowBuilder(_assets).Build(windows);
            new LogisticsWindowsBuilder(_assets).Build(windows, ui);
        }

        // While a window is open the gameplay actions are off but the pause action (it closes the window), Enter, the
        // accessibility key (held, a click in a window chains crafts or moves all items of a group) and the feedback key
        // (it toggles the feedback window).
        private void BuildGamepadHandler(GameObject windows)
        {
            PlayerControls controls = _assets.Controls;
            WindowsGamepadHandler gamepad = windows.AddComponent<WindowsGamepadHandler>();
            Serialized.Set(gamepad, "_gameplayInputsActiveInUI", new[] { controls.Reference("Escape"), controls.Reference("PressEnter"), controls.Reference("AccessibilityKey"), controls.Reference("ShowFeedback") });
            Serialized.Set(gamepad, "_inputMap", controls.Asset);
            Serialized.Set(gamepad, "_inputUISubmit", controls.Reference("Submit"));
            Serialized.Set(gamepad, "_inputUIPin", controls.Reference("Pin"));
            Serialized.Set(gamepad, "_inputUIDrop", controls.Reference("Drop"));
            Serialized.Set(gamepad, "_inputUIConsume", controls.Reference("Consume"));
            Serialized.Set(gamepad, "_inputUISort", controls.Reference("Sort"));
            Serialized.Set(gamepad, "_inputUIMoveAll", controls.Reference("MoveAll"));
            Serialized.Set(gamepad, "_inputLogistic", controls.Reference("Logistic"));
            GameObject hints = Ui.Node("WindowGamepadHints", windows);
            Serialized.Set(gamepad, "_gamepadSelectButton", Ui.Node("Select", hints, false));
            Serialized.Set(gamepad, "_gamepadPinButton", Ui.Node("Pin", hints, false));
            Serialized.Set(gamepad, "_gamepadDropButton", Ui.Node("Drop", hints, false));
            Serialized.Set(gamepad, "_gamepadUseButton", Ui.Node("Use", hints, false));
            Serialized.Set(gamepad, "_gamepadConsumeButton", Ui.Node("Consume", hints, false));
            Serialized.Set(gamepad, "_gamepadLogisticButton", Ui.Node("Logistic", hints, false));
            GameObject containerHints = Ui.Node("ContainerHints", hints);
            Serialized.Set(gamepad, "_gamepadSortButton", Ui.Node("Sort", containerHints, false));
            Serialized.Set(gamepad, "_gamepadMoveAllButton", Ui.Node("MoveAll", containerHints, false));
        }

        // The pause menu: save (shown to the host only), back to game, options, feedback, the store page (wishlist), quit, and
        // the multiplayer invites (Steam only).
        private void BuildPause(GameObject windows)
        {
            GameObject window = Ui.Node("UiWindowPause", windows, false);
            UiWindowPause pause = window.AddComponent<UiWindowPause>();
            pause.title = Ui.Text("Title", window, "Pause");
            pause.inputMap = _assets.Controls.Asset;
            pause.saveButton = Ui.Button("Save", window, pause.OnSave);
            pause.saveText = pause.saveButton.GetComponentInChildren<TextMeshProUGUI>(true);
            pause.saveText.gameObject.AddComponent<LocalizedText>().textId = "UI_SAVE";
            Ui.Button("BackToGame", window, pause.OnBackToGame, "Back to game");
            Ui.Button("Options", window, pause.OnOptions, "Options");
            Ui.Button("Feedback", window, pause.OnFeedback, "Feedback");
            Ui.Button("Wishlist", window, pause.OnWhishlist, "Wishlist");
            Ui.Button("Quit", window, pause.OnQuit, "Quit");
            pause.multiMargin = Ui.Node("MultiMargin", window);
            pause.inviteButton = Ui.Button("Invite", window, pause.OnFriendInvite, "Invite").gameObject;
            pause.inviteCodeButton = Ui.Button("InviteCode", window, pause.OnDisplayCode, "Invite code").gameObject;
        }
    }
}
