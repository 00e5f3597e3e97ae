using UnityEngine;

namespace SpaceCraft {
/// <summary>
/// Lets the player drink, raising the drink gauge by drinkValue, but only while the player's
/// equipment holds the water filter group named by groupDataWaterFilter. Hover and action both
/// check this condition first. On hover, the drink text floats 1.5 units along the aim ray, or a
/// Drink gamepad hint is shown when a controller is in use.
/// </summary>
public class ActionDrink : Actionnable {
    public int drinkValue;
    public GroupData groupDataWaterFilter;

    /// <summary>
    /// These static caches are shared by every instance and are filled together on the first hover
    /// or action, once playerSource is null.
    /// </summary>
    private static TextWorldDisplayer textWorldDisplayer;
    private static PlayerMainController playerSource;
    private static GameObject cameraGameObject;

    private void InitIfNeeded() {
        if (playerSource == null) {
            playerSource = Managers.GetManager<PlayersManager>().GetActivePlayerController();
            textWorldDisplayer = Managers.GetManager<DisplayersHandler>().GetTextWorldDisplayer();
            cameraGameObject = playerSource.gameObject.GetComponentInChildren<Camera>().gameObject;
        }
    }

    public override void OnAction() {
        InitIfNeeded();
        
        if (!CanDrink()) {
            return;
        }
        
        playerSource.GetGaugesHandler().Drink(drinkValue);
    }

    public override void OnHover() {
        InitIfNeeded();
        // Without the filter, hovering shows nothing and base.OnHover is not called.
        if (!CanDrink()) {
            return;
        }
        
        if (!GamepadConfig.Instance.GetIsUsingController()) {
            string textToDisplay = Localization.GetLocalizedString("UI_action_drink");
            textWorldDisplayer.ShowTo(textToDisplay, playerSource.GetAimController().GetAimRay().GetPoint(1.5f), cameraGameObject);
        }
        
        GamepadConfig.Instance.SetGamepadHintButtonVisible("Drink", true);
        base.OnHover();
        
    }

    public override void OnHoverOut() {
        OnDestroy();
        base.OnHoverOut();
    }

    private void OnDestroy() {
        if (GamepadConfig.Instance != null) {
            GamepadConfig.Instance.SetGamepadHintButtonVisible("Drink", false);
        }
        
        if (textWorldDisplayer != null) {
            textWorldDisplayer.Hide();
        }
    }

    /// <summary>
    /// Returns false when no filter group data is assigned. Otherwise it looks up the group by its
    /// id and asks the equipment inventory, not the backpack, whether it contains a one-item list
    /// made of that group.
    /// </summary>
    private bool CanDrink() {
        if (groupDataWaterFilter == null) {
            return false;
        }
        
        Group waterFilter = GroupsHandler.GetGroupViaId(groupDataWaterFilter.id);
        
        Inventory playerInventory = playerSource.GetPlayerEquipment().GetInventory();
        
        System.Collections.Generic.List<Group> itemsToSearch = new System.Collections.Generic.List<Group>();
        itemsToSearch.Add(waterFilter);
        return playerInventory.ContainsItems(itemsToSearch);
    }
}
}
