/*
 * Empties the parent's inventory and destroys its items when the player acts on it, then shakes
 * the camera. Hovering shows a destroy-inventory hint.
 */
using UnityEngine;

namespace SpaceCraft {
public class ActionDestroyInventory : Actionnable {
    public override void OnAction() {
        // The inventory arrives through a callback. An empty inventory returns early, so it gets
        // no shake and no base action feedback.
        base.GetComponentInParent<InventoryAssociatedProxy>().GetInventory((inventory, _) => {
            if (inventory.GetInsideWorldObjects().Count == 0) {
                return;
            }
            
            InventoriesHandler.Instance.RemoveAndDestroyAllItemsFromInventory(inventory);
            // The shake arguments are 0.06 and 0.2 and are passed to SetShaking together with
            // true.
            Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerCameraShake().SetShaking(true, 0.06f, 0.2f);
                
            base.OnAction();
        });
    }

    public override void OnHover() {
        if (!GamepadConfig.Instance.GetIsUsingController()) {
            _hudHandler.DisplayCursorText("UI_action_destroy_inventory", 0, "", "");
        }
        GamepadConfig.Instance.SetGamepadHintButtonVisible("DestroyInventory", true);
        base.OnHover();
    }

    public override void OnHoverOut() {
        OnDestroy();
        base.OnHoverOut();
    }

    private void OnDestroy() {
        _hudHandler.CleanCursorTextIfCode("UI_action_destroy_inventory");
        
        if (GamepadConfig.Instance != null) {
            GamepadConfig.Instance.SetGamepadHintButtonVisible("DestroyInventory", false);
        }
    }
}
}
