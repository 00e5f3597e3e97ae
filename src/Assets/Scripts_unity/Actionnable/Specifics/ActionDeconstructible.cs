 /*
  * Handles deconstruction of built and scene objects with the multitool in deconstruct mode.
  * OnAction checks the tool state and the chip level, then Deconstruct either destroys a scene
  * object locally and returns its resources, or hands the work to the GroupNetworkBase in a
  * parent. CheckDeconstructOnServer decides whether objects inside the bounds or non-empty
  * inventories block the removal, and DisplayStatus turns that result into cursor text. The
  * multitool and equipment are cached only after the local player has started, and OnHover skips
  * its work until then.
  */
 using UnityEngine;

namespace SpaceCraft {
public class ActionDeconstructible : Actionnable {
    public GameObject gameObjectRoot;
    
    [Tooltip("Tier of deconstruction chip required. Default : 1")]
    public int levelRequiredToDeconstruct = 1;
    [Tooltip("Check Inside Before Deconstruction")]
    public bool checkInsideBeforeDeconstruction = false;
    [Tooltip("Can Deconstruct If Container Not Empty, this will destroy worldobjects in container")]
    public bool canDeconstructIfContainerNotEmpty = false;
    [Tooltip("Everything built in the collider will block deconstruction (gameObjectRoot bounds if not set)")]
    public Collider insideObjectsColliderDetection = null;
    [Tooltip("Time for the object to be deconstructed. Default : 1")] 
    public float deconstructTime;

    /// <summary>
    /// The multitool is static and shared by every instance, while the equipment is cached per
    /// instance. Both are filled by the local-player-started callback registered in Start.
    /// </summary>
    private static PlayerMultitool playerMultitool;
    private PlayerEquipment playerEquipment;

    public override void Start() {
        Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() => {
            playerMultitool = playerMultitool != null ? playerMultitool : Managers.GetManager<PlayersManager>().GetActivePlayerController().GetMultitool();
            playerEquipment = playerEquipment != null ? playerEquipment : Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerEquipment();
        });
        // An unset time of 0 becomes 1 second, the default given in the tooltip.
        if (deconstructTime == 0) {
            deconstructTime = 1;
        }
        gameObject.layer = LayerMask.NameToLayer(GameConfig.layerDeconstructionName);
    }
    
    public override void OnAction() {
        if (playerMultitool.GetState() != DataConfig.MultiToolState.Deconstruct) {
            return;
        }

        // Only a requirement of exactly 2 is enforced here. A requirement of 1 passes for any
        // deconstructor level.
        if (levelRequiredToDeconstruct == 2 && playerEquipment.GetDeconstructorLevel() < 2) {
            _hudHandler.DisplayCursorText("UI_Deconstruct_chip2_required", 3, "", "");
            Managers.GetManager<GlobalAudioHandler>().PlayCantDo();
            return;
        }
        
        base.OnAction();
        Deconstruct();
    }

    public override void OnHover() {
        if (playerMultitool == null) {
            return;
        }
        if (playerMultitool.GetState() != DataConfig.MultiToolState.Deconstruct) {
            return;
        }
        if (gameObjectRoot == null) {
            return;
        }

        Group group = null;
        WorldObjectAssociated woAssoc = gameObjectRoot.GetComponent<WorldObjectAssociated>();
        if (woAssoc != null && woAssoc.GetWorldObject() != null && woAssoc.GetWorldObject().GetGroup() != null) {
            group = woAssoc.GetWorldObject().GetGroup();
        } else if (gameObjectRoot.GetComponentInParent<GroupNetworkBase>() != null && gameObjectRoot.GetComponentInParent<GroupNetworkBase>().IsSpawned) {
            group = gameObjectRoot.GetComponentInParent<GroupNetworkBase>().GetGroup();
        }

        if (group != null) {
            // With a controller, the cursor text code is empty and only the group is passed. The
            // gamepad hint appears only when a group was found, either through
            // WorldObjectAssociated or through a spawned GroupNetworkBase in a parent.
            _hudHandler.DisplayCursorText(GamepadConfig.Instance.GetIsUsingController() ? string.Empty : "UI_Deconstruct", 0, group);
            GamepadConfig.Instance.SetGamepadHintButtonVisible("Deconstruct", true);
        }

        base.OnHover();
    }

    public override void OnHoverOut() {
        _hudHandler.CleanCursorTextIfCode(string.Empty);
        GamepadConfig.Instance.SetGamepadHintButtonVisible("Deconstruct", false);
        base.OnHoverOut();
    }

    private void OnDestroy() {
        _hudHandler.CleanCursorTextIfCode(string.Empty);
        if (GamepadConfig.Instance != null) {
            GamepadConfig.Instance.SetGamepadHintButtonVisible("Deconstruct", false);
        }
        StopDeconstructAnim();
    }
    
    private void Deconstruct() {
        if (playerMultitool.GetState() != DataConfig.MultiToolState.Deconstruct) {
            return;
        }

        float currentDeconstructTime = deconstructTime;
        // Only deconstructor levels above 2 shorten the time, by dividing it by the level. For
        // example, 1 second at level 4 becomes 0.25 seconds, while levels 1 and 2 keep the full
        // time.
        if (playerEquipment.GetDeconstructorLevel() > 2) {
            currentDeconstructTime = (currentDeconstructTime / playerEquipment.GetDeconstructorLevel());
        }
        
        // DECONSTRUCT ONLY WORLD OBJECT FROM SCENE
        if (gameObjectRoot.GetComponent<WorldObjectFromScene>()) {

            // A scene object that has an inventory is removed only when that inventory holds no
            // items. Otherwise the SomethingInside message is shown and nothing is destroyed.
            if (gameObjectRoot.GetComponent<InventoryAssociated>() != null) {
                gameObjectRoot.GetComponent<InventoryAssociated>().GetInventory(inventory => {
                    if (inventory.GetInsideWorldObjects().Count > 0) {
                        DisplayStatus(DeconstructStatus.SomethingInside);
                    } else {
                        DestroyPure();
                    }
                });
            } else {
                DestroyPure();
            }
            
            void DestroyPure() {
                WorldObject worldObject = gameObjectRoot.GetComponent<WorldObjectAssociated>().GetWorldObject();
                // The deconstruct animation and the resource transfer to the active player's
                // backpack happen only when the handler reports success. The resources are tied to
                // the root object's position.
                WorldObjectsHandler.Instance.DestroyWorldObjectFromScene(worldObject, currentDeconstructTime, success => {
                    if (success) {
                        StartDeconstructAnim();
                        WorldObjectsHandler.Instance.RetrieveResourcesFromDeconstruction(worldObject, Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerBackpack().GetInventory(), gameObjectRoot.transform.position);
                    }
                });
            }
        } else {
            // DECONSTRUCT
            gameObjectRoot.GetComponentInParent<GroupNetworkBase>().Deconstruct(currentDeconstructTime);
        }
    }

    /// <summary>
    /// The checks run in a fixed order. Objects inside the bounds come first and return
    /// SomethingInside. Then, unless canDeconstructIfContainerNotEmpty is set, the main inventory
    /// and each secondary inventory return InventoryNotEmpty if they hold anything. When every
    /// check passes, the result is Ok.
    /// </summary>
    public DeconstructStatus CheckDeconstructOnServer() {
        if (!CheckSomethingInsideIfNeeded()) {
            return DeconstructStatus.SomethingInside;
        }
        if (!canDeconstructIfContainerNotEmpty && gameObjectRoot.GetComponent<InventoryAssociated>() != null) {
            if (InventoriesHandler.Instance.GetInventoryById(gameObjectRoot.GetComponent<InventoryAssociated>().GetInventoryId()).GetInsideWorldObjects().Count > 0) {
                return DeconstructStatus.InventoryNotEmpty;
            }

            System.Collections.Generic.List<int> secondaryInventories =  gameObjectRoot.GetComponent<WorldObjectAssociated>().GetWorldObject().GetSecondaryInventoriesId();
            if (secondaryInventories != null) {
                foreach (int secondaryInventoryId in secondaryInventories) {
                    if (InventoriesHandler.Instance.GetInventoryById(secondaryInventoryId).GetInsideWorldObjects().Count > 0) {
                        return DeconstructStatus.InventoryNotEmpty;
                    }
                }
            }

        }
        return DeconstructStatus.Ok;
    }

    /// <summary>
    /// An Ok status displays nothing. Each refusal shows its message for 3 seconds.
    /// </summary>
    public void DisplayStatus(DeconstructStatus status) {
        if (status == DeconstructStatus.SomethingInside) {
            _hudHandler.DisplayCursorText("UI_CantDeconstructIfSomethingInside", 3, "", "");
        } else if (status == DeconstructStatus.InventoryNotEmpty) {
            _hudHandler.DisplayCursorText("UI_CantDeconstructIfInventory", 3, "", "");
        }
    }

    public void StartDeconstructAnim() {
        Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerAudio().PlayDeconstruct();
        Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerShareState().StartDeconstructing();

        PlayerMainController playerToAnimate = Managers.GetManager<PlayersManager>().GetActivePlayerController();
        if (playerToAnimate != null) {
            playerToAnimate.GetAnimations().AnimateRecolt(true);
        }
    }
    
    /// <summary>
    /// This runs from OnDestroy, so the PlayersManager lookup is null-checked before the active
    /// player is read.
    /// </summary>
    private void StopDeconstructAnim() {
        PlayerMainController playerToAnimate = Managers.GetManager<PlayersManager>() != null ? Managers.GetManager<PlayersManager>().GetActivePlayerController() : null;
        if (playerToAnimate != null) {
            playerToAnimate.GetAnimations().AnimateRecolt(false);
        }
    }

    /// <summary>
    /// Uses the assigned collider's bounds if one is set, otherwise the bounds of the root's
    /// children. Deconstruction is blocked only by another constructed object whose position lies
    /// inside those bounds and whose group is a GroupConstructible with a category other than
    /// BaseBuilding. When checkInsideBeforeDeconstruction is false, this always returns true.
    /// </summary>
    private bool CheckSomethingInsideIfNeeded() {
        bool canDeconstruct = true;
        Bounds bounds = insideObjectsColliderDetection != null ? insideObjectsColliderDetection.bounds : BoundsHelper.GetBoundsOfChildren(gameObjectRoot);
        if (checkInsideBeforeDeconstruction) {
            System.Collections.Generic.List<WorldObject> allConstructed = WorldObjectsHandler.Instance.GetConstructedWorldObjects();
            WorldObjectAssociated assoc = gameObjectRoot.GetComponent<WorldObjectAssociated>();
            foreach (WorldObject availableConstructed in allConstructed) {
                if (bounds.Contains(availableConstructed.GetPosition()) && availableConstructed != assoc.GetWorldObject()) {
                    if (availableConstructed.GetGroup() is GroupConstructible groupConstructible && groupConstructible.GetGroupCategory() != DataConfig.GroupCategory.BaseBuilding)
                        canDeconstruct = false;
                }
            }
        }

        return canDeconstruct;
    }

    public GameObject GetRootGameObject() {
        return gameObjectRoot;
    }
}
}
