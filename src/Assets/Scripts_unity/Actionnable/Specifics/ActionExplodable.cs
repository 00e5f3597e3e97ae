/*
 * Lets the player set a parent SettingProxy to a fixed value, 3 by default, with a trigger action,
 * and shows a Trigger hint while hovering. Hover and action both do nothing when the setting
 * already has that value, when the multitool has not been cached yet, or when it is in deconstruct
 * mode. The multitool is cached in a static field once the local player has started.
 */
using UnityEngine;

namespace SpaceCraft {
public class ActionExplodable : Actionnable {
    [SerializeField] private int _settingValue = 3;
    private SettingProxy _proxy;
    private static PlayerMultitool _playerMultitool;

    public override void Start() {
        Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() => {
            _playerMultitool = _playerMultitool != null
                ? _playerMultitool
                : Managers.GetManager<PlayersManager>().GetActivePlayerController().GetMultitool();
        });
        _proxy = GetComponentInParent<SettingProxy>();
    }

    public override void OnAction() {
        if (
            _proxy.GetSetting() == _settingValue || 
            _playerMultitool == null ||
            _playerMultitool.GetState() == DataConfig.MultiToolState.Deconstruct
        ) {
            return;
        }

        // After the setting changes, the hover-out cleanup is called so the trigger hint
        // disappears. Further hovers then stop at the first check because the setting now matches.
        _proxy.SetSetting(_settingValue);
        OnHoverOut();
        base.OnAction();
    }

    public override void OnHover() {
        if (
            _proxy.GetSetting() == _settingValue ||
            _playerMultitool == null ||
            _playerMultitool.GetState() == DataConfig.MultiToolState.Deconstruct
        ) {
            return;
        }
        
        if (!GamepadConfig.Instance.GetIsUsingController()) {
            _hudHandler.DisplayCursorText("UI_Trigger", 0, "", "");    
        }
        GamepadConfig.Instance.SetGamepadHintButtonVisible("Trigger", true);
        base.OnHover();
    }

    public override void OnHoverOut() {
        // Cleanup and base.OnHoverOut run only while the _hovering flag is set.
        if (_hovering) {
            OnDestroy();
            base.OnHoverOut();
        }
    }

    private void OnDestroy() {
        _hudHandler.CleanCursorTextIfCode("UI_Trigger");
        if (GamepadConfig.Instance != null) {
            GamepadConfig.Instance.SetGamepadHintButtonVisible("Trigger", false);
        }
    }
}
}
