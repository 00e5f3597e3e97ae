/*
 * Builds the game's InputActionAsset in code. The constructor creates three action maps and adds
 * one action per call to Add, each with a single binding path. Every action is wrapped in an
 * InputActionReference named "Map/Action" and stored under its bare action name, so Reference and
 * Find look actions up without naming the map. The asset and the lookup table are complete once
 * construction finishes, and nothing else adds actions afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace SpaceCraft.Host
{
    // The game's input actions asset: the "Player" map whose actions PlayerInput sends as OnXxx messages and that
    // PlayerInputDispatcher reads, and the "UI" map of the menus (navigate, submit, click, back, and the gamepad's
    // inventory actions that WindowsGamepadHandler listens to), and the "Intro" map of the main menu's keys.
    public class PlayerControls
    {
        /// <summary>
        /// The keys are bare action names with no map prefix. Add writes through the indexer, so a
        /// second action with an existing name in another map would silently replace the earlier
        /// entry. All names added in the constructor are distinct, even where two actions share a
        /// binding, such as space for Jump and SkipIntro.
        /// </summary>
        private readonly Dictionary<string, InputActionReference> _references = new Dictionary<string, InputActionReference>();

        public PlayerControls()
        {
            // The asset is created at runtime as a ScriptableObject instance, so no asset file
            // backs it.
            Asset = ScriptableObject.CreateInstance<InputActionAsset>();
            Asset.name = "PlayerControls";
            InputActionMap player = Asset.AddActionMap("Player");
            Add(player, "Move", InputActionType.Value, "<Keyboard>/wasd");
            Add(player, "Look", InputActionType.Value, "<Mouse>/delta");
            Add(player, "Run", InputActionType.Button, "<Keyboard>/leftShift");
            Add(player, "Jump", InputActionType.Button, "<Keyboard>/space");
            Add(player, "Action", InputActionType.Button, "<Mouse>/leftButton");
            Add(player, "CancelAction", InputActionType.Button, "<Mouse>/rightButton");
            Add(player, "RotateObject", InputActionType.Value, "<Mouse>/scroll");
            Add(player, "OpenInventory", InputActionType.Button, "<Keyboard>/tab");
            Add(player, "OpenConstruction", InputActionType.Button, "<Keyboard>/q");
            Add(player, "ToggleLight", InputActionType.Button, "<Keyboard>/f");
            Add(player, "ShowMap", InputActionType.Button, "<Keyboard>/m");
            Add(player, "Escape", InputActionType.Button, "<Keyboard>/escape");
            Add(player, "CloseUi", InputActionType.Button, "<Keyboard>/e");
            Add(player, "OpenChatWindow", InputActionType.Button, "<Keyboard>/t");
            Add(player, "PressEnter", InputActionType.Button, "<Keyboard>/enter");
            // DevSecretKey is a modifier for the other dev toggles, which act only while it is
            // held.
            Add(player, "DevSecretKey", InputActionType.Button, "<Keyboard>/f12");
            Add(player, "TogglePlayMode", InputActionType.Button, "<Keyboard>/f9");

            // The balancing window, with DevSecretKey held.
            Add(player, "ToggleBalancing", InputActionType.Button, "<Keyboard>/f11");

            // SkipIntro shares the space binding with Jump; they are separate actions, so both
            // fire on the same press.
            Add(player, "SkipIntro", InputActionType.Button, "<Keyboard>/space");
            Add(player, "TogglePlayerNames", InputActionType.Button, "<Keyboard>/f2");
            Add(player, "AccessibilityKey", InputActionType.Button, "<Keyboard>/leftCtrl");
            // Emote is a Value action bound only to the 1 key.
            Add(player, "Emote", InputActionType.Value, "<Keyboard>/1");
            // Throttle and Brake read the gamepad triggers as values. The UI map also binds these
            // triggers to Consume and CopyColor.
            Add(player, "Throttle", InputActionType.Value, "<Gamepad>/rightTrigger");
            Add(player, "Brake", InputActionType.Value, "<Gamepad>/leftTrigger");
            Add(player, "ResetVehicle", InputActionType.Button, "<Keyboard>/r");
            Add(player, "SwitchView", InputActionType.Button, "<Keyboard>/v");
            // The player's other keys (PlayerInputDispatcher's OnUnstuck...; the dev toggles act with DevSecretKey held).
            Add(player, "Unstuck", InputActionType.Button, "<Keyboard>/u");
            Add(player, "PhotoMode", InputActionType.Button, "<Keyboard>/f3");
            Add(player, "ShowFeedback", InputActionType.Button, "<Keyboard>/f8");
            Add(player, "RotateObjectKey", InputActionType.Button, "<Keyboard>/x");
            Add(player, "RotateObjectKey2", InputActionType.Button, "<Keyboard>/z");
            Add(player, "PressWishlist", InputActionType.Button, "<Keyboard>/f10");
            Add(player, "ToggleUi", InputActionType.Button, "<Keyboard>/f4");
            Add(player, "ToggleHand", InputActionType.Button, "<Keyboard>/f5");
            Add(player, "ToggleTerrainPerf", InputActionType.Button, "<Keyboard>/f6");
            Add(player, "ToggleCameraSmoothing", InputActionType.Button, "<Keyboard>/f7");
            // The UI map reuses several gamepad controls from the Player map and within itself;
            // rightStickPress drives both MapZoom and PasteColor.
            InputActionMap ui = Asset.AddActionMap("UI");
            Add(ui, "Navigate", InputActionType.Value, "<Gamepad>/leftStick");
            Add(ui, "Submit", InputActionType.Button, "<Gamepad>/buttonSouth");
            Add(ui, "Click", InputActionType.Button, "<Mouse>/leftButton");
            Add(ui, "Back", InputActionType.Button, "<Gamepad>/buttonEast");
            Add(ui, "Pin", InputActionType.Button, "<Gamepad>/buttonNorth");
            Add(ui, "Drop", InputActionType.Button, "<Gamepad>/buttonWest");
            Add(ui, "Consume", InputActionType.Button, "<Gamepad>/rightTrigger");
            Add(ui, "Sort", InputActionType.Button, "<Gamepad>/leftShoulder");
            Add(ui, "MoveAll", InputActionType.Button, "<Gamepad>/rightShoulder");
            Add(ui, "Logistic", InputActionType.Button, "<Gamepad>/select");
            Add(ui, "MapZoom", InputActionType.Button, "<Gamepad>/rightStickPress");
            // Hue reads only the horizontal axis of the right stick.
            Add(ui, "Hue", InputActionType.Value, "<Gamepad>/rightStick/x");
            Add(ui, "CopyColor", InputActionType.Button, "<Gamepad>/leftTrigger");
            Add(ui, "PasteColor", InputActionType.Button, "<Gamepad>/rightStickPress");
            Add(ui, "Scan", InputActionType.Button, "<Gamepad>/leftStickPress");
            Add(ui, "Launch", InputActionType.Button, "<Gamepad>/start");
            Add(ui, "PriorityPlus", InputActionType.Button, "<Gamepad>/dpad/right");
            Add(ui, "PriorityMinus", InputActionType.Button, "<Gamepad>/dpad/left");
            Add(ui, "SwitchBlueprints", InputActionType.Button, "<Gamepad>/dpad/up");
            // The main menu's keys (IntroPressKeys).
            InputActionMap intro = Asset.AddActionMap("Intro");
            Add(intro, "PressF1", InputActionType.Button, "<Keyboard>/f1");
        }

        /// <summary>
        /// Assigned once in the constructor; the property has no setter after that.
        /// </summary>
        public InputActionAsset Asset { get; }

        /// <summary>
        /// Unlike Find, this uses the indexer, so an unknown name throws KeyNotFoundException
        /// instead of returning null.
        /// </summary>
        public InputActionReference Reference(string actionName)
        {
            return _references[actionName];
        }

        // The action of that name, or null when the controls have none.
        public InputAction Find(string actionName)
        {
            return _references.TryGetValue(actionName, out InputActionReference reference) ? reference.action : null;
        }

        private void Add(InputActionMap map, string name, InputActionType type, string binding)
        {
            // AddAction creates the action with its one binding, and the reference wraps it so
            // other code can hold the action by reference.
            InputActionReference reference = InputActionReference.Create(map.AddAction(name, type, binding));
            // For example, Jump in the Player map gets the reference name "Player/Jump", while the
            // dictionary key stays "Jump".
            reference.name = map.name + "/" + name;
            _references[name] = reference;
        }
    }
}
