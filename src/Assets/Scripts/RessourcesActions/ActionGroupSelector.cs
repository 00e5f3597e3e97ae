/*
 * Opens the group selector window on a machine. OnAction finds the world object and inventory
 * attached above it and fetches that inventory, either directly or through its network proxy.
 * OpenInventories then shows that inventory next to the player's backpack. The isAutoCrafter and
 * isOreExtractor flags choose the hover text in Awake and the extra setup that runs once the
 * window is open; oreList goes to the ore extractor setup.
 */
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Open the Group Selector Inventory
    /// Needs a WorldObjectAssociated on the same GameObject
    /// </summary>
    public class ActionGroupSelector : Actionnable
    {
        public bool isAutoCrafter = false;
        public bool isOreExtractor = false;
        public List<GroupData> oreList;

        string _textHoverId;
        string _gamepadHint;

        private void Awake()
        {
            // The auto-crafter check comes first and returns, so if both flags are set only the
            // auto-crafter text is used and _gamepadHint stays unset.
            if(isAutoCrafter)
            {
                _textHoverId = "AutoCrafter_use";
                return;
            }
            if (isOreExtractor)
            {
                _textHoverId = "UI_Open";
                _gamepadHint = "Open";
            }

        }

        public override void OnAction()
        {
            WorldObjectAssociated worldObjectAsso = GetComponentInParent<WorldObjectAssociated>();

            // Import uniquement pour le désynchroniser avec le serveur
            if (worldObjectAsso == null)
            {
                return;
            }

            InventoryAssociated inventoryAssociated = GetComponentInParent<InventoryAssociated>();
            if (inventoryAssociated == null)
            {
                return;
            }

            // Without a proxy, or on the server, the inventory is read directly and paired with
            // the WorldObject from worldObjectAsso. A client with a proxy asks the proxy instead,
            // and its callback supplies both values.
            InventoryAssociatedProxy ia_proxy = GetComponentInParent<InventoryAssociatedProxy>();
            // Si on est le serveur
            // When local, only server can open object Inventory
            if (ia_proxy == null || Unity.Netcode.NetworkManager.Singleton.IsServer)
            {
                inventoryAssociated.GetInventory((Inventory inventory) =>
                {
                    OpenInventories(inventory, worldObjectAsso.GetWorldObject());
                });
            }
            else
            {
                // 1. on récup l'inventaire de l'objet
                if (ia_proxy != null)
                {
                    // OpenInventories matches the proxy callback's two parameters, so it is passed
                    // as a method group.
                    ia_proxy.GetInventory(OpenInventories);
                }
            }
        }

        // 2. on ouvre l'UI pour gérer les transferts
        private void OpenInventories(Inventory objectInventory, WorldObject worldObject)
        {
            // On recup l'inventaire du joueur
            Inventory inventory1 = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerBackpack().GetInventory();

            UiWindowGroupSelector uiGroupSelector = (UiWindowGroupSelector)Managers.GetManager<WindowsHandler>()
                .OpenAndReturnUi(DataConfig.UiType.GroupSelector);

            uiGroupSelector.SetGroupSelectorWorldObject(GetComponentInParent<LinkedGroupsProxy>());
            // The player's backpack is passed first and the machine's inventory second.
            uiGroupSelector.SetInventories(inventory1, objectInventory, false);


            if (isAutoCrafter)
            {
                uiGroupSelector.OnOpenAutoCrafter();
            }

            if (isOreExtractor)
            {
                uiGroupSelector.OnOpenOreExtractor(oreList);
            }
        }

        public override void OnHover()
        {
            // Cursor text is shown only when no controller is in use; the gamepad hint is set
            // either way.
            if (!GamepadConfig.Instance.GetIsUsingController())
            {
                _hudHandler.DisplayCursorText(_textHoverId);
            }

            GamepadConfig.Instance.SetGamepadHintButtonVisible(_gamepadHint, true);

            base.OnHover();
        }

        public override void OnHoverOut()
        {
            // Reuses the destroy cleanup so hover-out and destruction clear the same text and
            // hint.
            OnDestroy();
            base.OnHoverOut();
        }

        /// <summary>
        /// Appends to the same list later passed to OnOpenOreExtractor.
        /// </summary>
        public void AddGroupToList(GroupData _groupData)
        {
            oreList.Add(_groupData);
        }

        private void OnDestroy()
        {
            _hudHandler.CleanCursorTextIfCode(_textHoverId);
            if(GamepadConfig.Instance != null)
            {
                GamepadConfig.Instance.SetGamepadHintButtonVisible(_gamepadHint, false);
            }
        }
    }
}
