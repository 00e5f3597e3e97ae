/*
 * Opens a container-style window that pairs the player's backpack with this object's inventory,
 * then fills in the window's loading display, hover info and setting controls from the serialized
 * fields. OnAction fetches the inventory through one of two asynchronous sources, and both end in
 * OpenInventories. While hovered it labels the cursor with the object's custom text or its group.
 * Start flags the inventory of a DNASynthetizer window once it arrives.
 */
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Class that trigger a display of a container ui
    /// </summary>
    public class ActionOpenable : Actionnable
    {

        //===============================  VARIABLES =======================

        public DataConfig.UiType uiType = DataConfig.UiType.Container;
        [Tooltip("Display a group display in inventory UI if group loading selected")]
        public GroupData groupLoading;
        [Tooltip("If check, will show the loading without a group")]
        public bool showEmptyLoading;
        [Tooltip("If set, will show this sprite instead")]
        public Sprite imageToShowIfNoGroup;
        [Tooltip("If not null, a setting UI will appear on the container UI")]
        public DataConfig.UiSettingType settingType;
        [Tooltip("If not null, a information tooltip will appear with localized text")]
        public string infosHoverLocalizationId;
        public bool notAContainer;
        [Tooltip("For genetics, type of craft station")]
        public DataConfig.CraftableIn craftableType;
        public bool hideLogistics;
        /// <summary>
        /// Cached in a static by the first OnAction and then shared by all instances.
        /// </summary>
        static private PlayerMultitool playerMultitool;

        //===============================  METHODS =========================

        public override void Start()
        {
            base.Start();
            // For DNASynthetizer windows the inventory is flagged as a DNA inventory when the
            // proxy returns it; this needs an InventoryAssociatedProxy in the parents.
            if (uiType == DataConfig.UiType.DNASynthetizer)
            {
                GetComponentInParent<InventoryAssociatedProxy>().GetInventory((Inventory inventory, WorldObject wo) =>
                {
                    inventory.SetIsDNAInventory(true);

                });
            }
        }

        public override void OnAction()
        {
            playerMultitool = playerMultitool != default ? playerMultitool : Managers.GetManager<PlayersManager>().GetActivePlayerController().GetMultitool();
            InventoryAssociated mainObjectInventory = GetComponentInParent<InventoryAssociated>();
            InventoryAssociatedProxy inventoryAssociatedProxy = GetComponentInParent<InventoryAssociatedProxy>();

            // With an InventoryAssociated but no proxy, the inventory is read directly and the
            // world object comes from a parent WorldObjectAssociated. When a proxy exists it takes
            // precedence and supplies both values; with neither, nothing opens.
            if (mainObjectInventory != null && inventoryAssociatedProxy == null)
            {
                mainObjectInventory.GetInventory((Inventory inventory) =>
                {
                    OpenInventories(inventory, GetComponentInParent<WorldObjectAssociated>().GetWorldObject());
                });
                return;
            }

            if (inventoryAssociatedProxy != null)
            {
                inventoryAssociatedProxy.GetInventory(OpenInventories);
            }
        }

        private void OpenInventories(Inventory objectInventory, WorldObject worldObject)
        {
            // Authorized groups on this object are written onto the inventory before the window
            // opens.
            if (GetComponent<InventoryAuthorizedGroups>())
            {
                objectInventory.SetAuthorizedGroups(GetComponent<InventoryAuthorizedGroups>().GetAuthorizedGroups());
            }
            Inventory playerInventory = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerBackpack().GetInventory();
            // The result is cast to UiWindowContainer, so uiType must name a window of that kind;
            // a null window stops the setup after the inventories step.
            UiWindowContainer openedContainerUi = (UiWindowContainer)Managers.GetManager<WindowsHandler>().OpenAndReturnUi(uiType);
            if (openedContainerUi != null)
            {
                // Logistics controls are hidden when hideLogistics is set or the object or its
                // inventory comes from the scene, meaning a WorldObjectFromScene on this object or
                // an InventoryFromScene above or below it.
                openedContainerUi.SetInventories(playerInventory, objectInventory, hideLogistics || GetComponent<WorldObjectFromScene>() != null || GetComponentInChildren<InventoryFromScene>() != null || GetComponentInParent<InventoryFromScene>() != null);
                openedContainerUi.SetUsefullInfos(gameObject, craftableType);
            }

            if (openedContainerUi == null)
            {
                return;
            }

            // The loading display uses groupLoading when set; otherwise showEmptyLoading shows it
            // with no group. Both read whether the Energy world unit is increasing.
            if (groupLoading != null)
            {
                //get energy direction:
                bool isIncreasing = Managers.GetManager<WorldUnitsHandler>().GetUnit(DataConfig.WorldUnitType.Energy).IsIncreasing();
                openedContainerUi.SetGroupLoading(true, GroupsHandler.GetGroupViaId(groupLoading.id), isIncreasing, imageToShowIfNoGroup);
            }
            else if (showEmptyLoading)
            {
                bool isIncreasing = Managers.GetManager<WorldUnitsHandler>().GetUnit(DataConfig.WorldUnitType.Energy).IsIncreasing();
                openedContainerUi.SetGroupLoading(true, null, isIncreasing, imageToShowIfNoGroup);
            }

            // Compared only against the empty string.
            if (infosHoverLocalizationId != "")
            {
                openedContainerUi.SetHoversInfosText(infosHoverLocalizationId);
            }
            
            SettingProxy settingProxy = GetComponentInParent<SettingProxy>();

            if (settingProxy != null)
            {
                // The handler pushes later setting changes into the open window, each time with a
                // callback that writes the player's choice back through the proxy; the call right
                // after seeds the window with the current setting.
                settingProxy.OnSettingUpdate += (int setting) =>
                {
                    openedContainerUi.SetSettingsData((int value) =>
                    {
                        settingProxy.SetSetting(value);
                    }, setting, settingType);
                };
                
                openedContainerUi.SetSettingsData((int value) =>
                {
                    settingProxy.SetSetting(value);
                }, settingProxy.GetSetting(), settingType);
            }
            else
            {
                // Without a SettingProxy, the window gets no callback and a value of 0.
                openedContainerUi.SetSettingsData(null, 0, settingType);        // designed for station uis
            }
        }

        public override void OnHover()
        {
            // A WorldObjectText with its text set takes priority: its text is shown, and with a
            // controller the code part is left empty.
            if (GetComponent<WorldObjectText>() != null && GetComponent<WorldObjectText>().GetTextIsSet())
            {
                _hudHandler.DisplayCursorText(!GamepadConfig.Instance.GetIsUsingController() ? "UI_Open" : string.Empty, 0f, GetComponent<WorldObjectText>().GetText());
                GamepadConfig.Instance.SetGamepadHintButtonVisible("Open", true);
            }
            else
            {
                // Otherwise the group comes from a WorldObjectAssociated in parents, then
                // children, then a ConstructibleProxy on this object; with no group found neither
                // hint nor cursor text is shown, but base.OnHover still runs.
                Group _group = null;
                WorldObjectAssociated mainObjectInventory = GetComponentInParent<WorldObjectAssociated>();
                if (mainObjectInventory == null)
                {
                    mainObjectInventory = GetComponentInChildren<WorldObjectAssociated>();
                }
                if (mainObjectInventory != null && mainObjectInventory.GetWorldObject() != null)
                {
                    _group = mainObjectInventory.GetWorldObject().GetGroup();
                }
                else if (GetComponent<ConstructibleProxy>())
                {
                    _group = GetComponent<ConstructibleProxy>().GetGroup();
                }
                if (_group != null)
                {
                    GamepadConfig.Instance.SetGamepadHintButtonVisible("Open", true);
                    
                    if (!GamepadConfig.Instance.GetIsUsingController())
                    {
                        _hudHandler.DisplayCursorText("UI_Open", 0f, _group);
                    }
                    
                }
            }
            base.OnHover();
        }

        public override void OnHoverOut()
        {
            OnDestroy();
            base.OnHoverOut();
        }

        private void OnDestroy()
        {
            // Cleanup used both on hover out and on destruction; GamepadConfig.Instance is checked
            // for null first.
            _hudHandler.CleanCursorTextIfCode(string.Empty);
            
            if (GamepadConfig.Instance != null)
            {
                GamepadConfig.Instance.SetGamepadHintButtonVisible("Open", false);
            }

        }

        public GroupData GetGroupLoading()
        {
            return groupLoading;
        }

        public void SetGroupLoading(GroupData _groupLoading)
        {
            groupLoading = _groupLoading;
        }


    }
}
