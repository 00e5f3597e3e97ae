/*
 * Lets the player pick up the object it sits on. OnAction checks three things: a
 * WorldObjectAssociated in a parent, free backpack space and an unlocked OwnershipSwitcher. It
 * then calls Grab, which finds the WorldObject, and AddToInventory moves it into the backpack.
 * When no WorldObject is known yet, its id comes asynchronously from a WorldObjectAssociatedProxy,
 * and a WorldObject is looked up or created for that id before the transfer. Hovering shows the
 * group name or a tooltip code plus the gamepad grab hint, and hover-out or destruction clears
 * them; the player controller and item displayer are cached in static fields shared by every
 * instance.
 */
using System;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Grab : Add an object to the player's inventory
    /// Needs a WorldObjectAssociated on the same GameObject
    /// </summary>
    public class ActionGrabable : Actionnable
    {
        /// <summary>
        /// When true, hovering shows the group name in the world; when false, the cursor text in
        /// tooltipCodeToShowOnHover is shown instead, if it is not empty.
        /// </summary>
        public bool showNameOnHover = true;

        /// <summary>
        /// Static, so the first InitIfNeeded of any instance fills it and every other instance
        /// reuses it.
        /// </summary>
        static private PlayerMainController _playerSource;
        static private ItemWorldDislpayer _itemWorldDisplayer;
        [Tooltip("If set, the informations will be shown at this location")]
        public GameObject showInfosPosition;
        public string tooltipCodeToShowOnHover;
        /// <summary>
        /// When set, Grab always goes through the proxy lookup and adds the object only if its own
        /// inventory holds no world objects.
        /// </summary>
        public bool checkInventoryEmptyBeforeGrab;
        /// <summary>
        /// Invoked from OnDestroy with the destroyed object's WorldObject and false.
        /// </summary>
        public Grabed grabedEvent;
        OwnershipSwitcher _ownershipSwitcher;
        /// <summary>
        /// Changed through SetCanGrab; while false, Grab does nothing and OnHover shows the
        /// not-yet-harvestable text.
        /// </summary>
        bool _canGrab = true;

        private void InitIfNeeded()
        {
            // Looked up on every call, unlike the static fields, because each instance has its own
            // parent hierarchy.
            _ownershipSwitcher = GetComponentInParent<OwnershipSwitcher>();

            if (_playerSource == null)
            {
                _playerSource = Managers.GetManager<PlayersManager>().GetActivePlayerController();
                _itemWorldDisplayer = Managers.GetManager<DisplayersHandler>().GetItemWorldDisplayer();
            }

            InEditorVerifications();
        }

        public override void OnAction()
        {
            InitIfNeeded();

            // Import uniquement pour le désynchroniser avec le serveur
            if (GetComponentInParent<WorldObjectAssociated>() == null)
            {
                return;
            }

            // A full backpack shows a one-second cursor message and stops before the ownership
            // check or any network request.
            if (_playerSource.GetPlayerBackpack().GetInventory().IsFull() == true)
            {
                Managers.GetManager<BaseHudHandler>().DisplayCursorText("UI_InventoryFull", 1f);
                return;
            }

            // Objects without an OwnershipSwitcher pass this step; with one, a locked switcher
            // blocks the grab without any message.
            if (_ownershipSwitcher != null)
            {
                if (_ownershipSwitcher.GetIsLocked())
                {
                    return;
                }
            }

            Grab();
        }

        private void Grab()
        {
            if (!_canGrab)
            {
                return;
            }

            WorldObject worldObject = GetComponentInParent<WorldObjectAssociated>().GetWorldObject();
            // Two cases take the asynchronous path: the WorldObject is unknown but a proxy can
            // supply its id, or the empty-inventory check is required. Otherwise the known
            // WorldObject is added directly.
            if ((worldObject == null && GetComponentInParent<WorldObjectAssociatedProxy>() != null) || checkInventoryEmptyBeforeGrab)
            {
                GetComponentInParent<WorldObjectAssociatedProxy>().GetId((id) =>
                {
                    // Runs only when the proxy returns the id, so worldObject is reassigned inside
                    // the callback and every later step depends on that id.
                    worldObject = WorldObjectsHandler.Instance.GetWorldObjectViaId(id);

                    if (worldObject == null)
                    {
                        GroupNetworkContainer groupNetworkContainer = GetComponentInParent<GroupNetworkContainer>();

                        // Demande au serveur de se créer un WorldObject pour cet associatedProxy
                        worldObject = WorldObjectsHandler.Instance.CreateNewWorldObject(
                            groupNetworkContainer.GetGroup(),
                            id,
                            groupNetworkContainer.gameObject,
                            true);
                    }

                    // The inventory checked here is the grabbed object's own, read through its
                    // InventoryAssociatedProxy, not the player's.
                    if (checkInventoryEmptyBeforeGrab)
                    {
                        GetComponentInParent<InventoryAssociatedProxy>().GetInventory((Inventory inventory, WorldObject wo) =>
                        {
                        // Only a count of exactly zero allows the grab; any content leaves the
                        // object in place and shows a three-second message.
                        if (inventory.GetInsideWorldObjects().Count == 0)
                            {
                                AddToInventory(worldObject);
                            }
                            else
                            {
                                _hudHandler.DisplayCursorText("UI_CantGrabIfInventory", 3f);
                            }
                        });

                    }
                    else
                    {
                        AddToInventory(worldObject);
                    }
                });
            }
            else
            {
                AddToInventory(worldObject);
            }
        }

        private void AddToInventory(WorldObject worldObject)
        {
            // The result comes back in a callback: on success the grab sound plays and the hover
            // display is hidden; on failure nothing happens.
            InventoriesHandler.Instance.AddWorldObjectToInventory(
                worldObject,
                _playerSource.GetPlayerBackpack().GetInventory(),
                true,
                    (bool success) =>
                    {
                        if (success)
                        {
                            _playerSource.GetPlayerAudio().PlayGrab();
                            _itemWorldDisplayer.Hide();
                        }
                    });
        }

        private void OnDestroy()
        {
            // Dans certains cas, l'objet est détruit lorsqu'on change de scene, ce qui entraine un output console / erreur
            if (gameObject.scene.isLoaded)
            {
                if (_hovering)
                {
                    _itemWorldDisplayer.Hide();
                    _hudHandler.CleanCursorTextIfCode(string.Empty);
                    GamepadConfig.Instance.SetGamepadHintButtonVisible("Grab", false);
                }

                // Reads the WorldObjectAssociated on this same GameObject, not a parent, so the
                // event fires only when that component is here and still has a WorldObject.
                WorldObjectAssociated woa = GetComponent<WorldObjectAssociated>();
                if (woa != null)
                {
                    WorldObject wo = woa.GetWorldObject();

                    if (grabedEvent != null && wo != null)
                    {
                        // False because it should not make the destination point
                        grabedEvent.Invoke(wo, false);
                    }
                }
            }
        }

        public override void OnHover()
        {
            // Takes the group from a WorldObjectAssociated on this GameObject; if that is absent
            // or has no WorldObject, the next step falls back to the parent GroupNetworkContainer.
            Group groupToDisplay = GetComponent<WorldObjectAssociated>() != null && GetComponent<WorldObjectAssociated>().GetWorldObject() != null ? GetComponent<WorldObjectAssociated>().GetWorldObject().GetGroup() : null;

            // Si pas de worldObject on recup le groupe du groupNetworkContainer
            if (groupToDisplay == null && GetComponentInParent<GroupNetworkContainer>() != null)
            {
                groupToDisplay = GetComponentInParent<GroupNetworkContainer>().GetGroup();
            }

            InitIfNeeded();

            // L'endroit où les textes sont affichés
            Vector3 pos = showInfosPosition == null ? gameObject.transform.position : showInfosPosition.transform.position;

            // Cas pour la graine
            if (!_canGrab)
            {
                // Returns before base.OnHover, so in this state the base hover handling is
                // skipped.
                _itemWorldDisplayer.ShowTo(Localization.GetLocalizedString("Ui_can_recolt_yet"), pos, _playerSource.gameObject.GetComponentInChildren<Camera>().gameObject);
                return;
            }
            else
            {
                // With no group from either source, nothing is displayed and no gamepad hint
                // appears, but base.OnHover still runs.
                if (groupToDisplay != null)
                {
                    // Si le parametre est actif on affiche le nom
                    if (showNameOnHover)
                    {
                        string name = Readable.GetGroupName(groupToDisplay);
                        _itemWorldDisplayer.ShowTo(name, pos, _playerSource.gameObject.GetComponentInChildren<Camera>().gameObject);
                    }
                    else
                    {
                        // Sinon on affiche le texte saisi
                        if (!String.IsNullOrEmpty(tooltipCodeToShowOnHover))
                        {
                            _hudHandler.DisplayCursorText(tooltipCodeToShowOnHover);
                        }
                    }

                    // Sur gamepad on affiche le bouton
                    GamepadConfig.Instance.SetGamepadHintButtonVisible("Grab", true);
                }
            }
            base.OnHover();
        }

        public override void OnHoverOut()
        {
            // Hides both displays and the grab hint whichever of them OnHover actually showed.
            _hudHandler.CleanCursorTextIfCode(string.Empty);
            _itemWorldDisplayer.Hide();
            GamepadConfig.Instance.SetGamepadHintButtonVisible("Grab", false);

            base.OnHoverOut();
        }

        public void SetCanGrab(bool _canGrab)
        {
            this._canGrab = _canGrab;
        }

        public bool GetCanGrab()
        {
            return _canGrab;
        }

        // In editor tests
        private void InEditorVerifications()
        {
        }
    }
}
