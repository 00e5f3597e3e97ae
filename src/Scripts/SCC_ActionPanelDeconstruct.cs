/*
 * Replaces a built panel with its plain or base variant when the player acts on it with the
 * multitool in deconstruct mode, returning each recipe ingredient to the backpack or dropping it
 * on the floor. Start asks PlayersManager to supply the player references once the local player
 * has started, and both OnHover and Deconstruct depend on the multitool state. Deconstruction runs
 * at most once per component.
 */
using System.Collections.Generic;
using UnityEngine;


namespace SpaceCraft
{
    /// <summary>
    /// Class that trigger a deconstruct dor an object
    /// </summary>
    public class ActionPanelDeconstruct : Actionnable
    {
        //===============================  VARIABLES =======================
        static private PlayerMultitool playerMultitool;
        /// <summary>
        /// Filled by the local-player-started callback registered in Start, not at construction.
        /// </summary>
        private Inventory playerInventory;
        private PlayerEquipment playerEquipment;
        /// <summary>
        /// Set by the first Deconstruct that passes the tool check and never cleared in this class,
        /// so later actions on this component return early.
        /// </summary>
        private bool isDestroying = false;
        private Panel panel;


        //===============================  METHODS =========================
        public override void Start()
        {
            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
            {
                playerMultitool = playerMultitool != default ? playerMultitool : Managers.GetManager<PlayersManager>().GetActivePlayerController().GetMultitool();
                // Each reference is only looked up while still unset; the multitool is static and
                // shared by all instances.
                playerInventory = playerInventory != default ? playerInventory : Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerBackpack().GetInventory();
                playerEquipment = playerEquipment != default ? playerEquipment : Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerEquipment();
            });
            panel = gameObject.GetComponent<Panel>();
        }

        public override void OnAction()
        {
            Deconstruct();
        }

        public override void OnHover()
        {
            // Hover prompts only appear while the multitool is in deconstruct mode; otherwise
            // base.OnHover is not called either.
            if (playerMultitool.GetState() != DataConfig.MultiToolState.Deconstruct)
            {
                return;
            }
            _hudHandler.DisplayCursorText(!GamepadConfig.Instance.GetIsUsingController() ? "UI_Deconstruct" : string.Empty, 0f, panel.GetPanelGroupConstructible());
            GamepadConfig.Instance.SetGamepadHintButtonVisible("Deconstruct", true);

            base.OnHover();
        }

        public override void OnHoverOut()
        {
            OnDestroy();
            base.OnHoverOut();
        }

        private void OnDestroy()
        {
            _hudHandler.CleanCursorTextIfCode(string.Empty);
            if (GamepadConfig.Instance != null)
            {
                GamepadConfig.Instance.SetGamepadHintButtonVisible("Deconstruct", false);
            }
        }

        private void Deconstruct()
        {
            if (playerMultitool.GetState() != DataConfig.MultiToolState.Deconstruct)
            {
                return;
            }

            if (isDestroying)
            {
                return;
            }
            // The flag, sound, shared state and recolt animation are all set before the panel
            // group is checked, so a panel with no constructible group still plays them and then
            // returns.
            isDestroying = true;
            Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerAudio().PlayDeconstruct();
            Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerShareState().StartDeconstructing();
            Managers.GetManager<PlayersManager>().GetActivePlayerController().GetAnimations().AnimateRecolt(true, 1f);
            // If the callback has not filled the inventory yet, Start is run again to register it.
            if (playerInventory == null)
            {
                Start();
            }
            List<Group> ingredientsDone = new();



            InformationsDisplayer informationsDisplayer = Managers.GetManager<DisplayersHandler>().GetInformationsDisplayer();
            float informationTime = 2.5f;
            GroupConstructible groupObject = panel.GetPanelGroupConstructible();
            if (groupObject == null)
            {
                return;
            }
            // Ingredients are copied into a list first and handed back one unit per recipe entry.
            foreach(var ingredient in groupObject.GetRecipe().GetIngredientsGroupInRecipe())
            {
                ingredientsDone.Add(ingredient);
            }

            foreach (Group group in ingredientsDone)
            {
                // A full backpack drops the ingredient 1 unit above the multitool; otherwise it is
                // added asynchronously, and a failed add falls back to the same drop. Each case
                // posts a 2.5 s notice naming the group.
                if (playerInventory.IsFull())
                {
                    WorldObjectsHandler.Instance.CreateAndDropOnFloor(group, playerMultitool.gameObject.transform.position + new Vector3(0f, 1f, 0f));
                    informationsDisplayer.AddInformation(informationTime, Readable.GetGroupName(group), DataConfig.UiInformationsType.DropOnFloor, group.GetImage());
                }
                else
                {
                    InventoriesHandler.Instance.AddItemToInventory(group, playerInventory, (bool success, int _) =>
                    {
                        if (!success)
                        {
                            WorldObjectsHandler.Instance.CreateAndDropOnFloor(group, playerMultitool.gameObject.transform.position + new Vector3(0f, 1f, 0f));
                            informationsDisplayer.AddInformation(informationTime, Readable.GetGroupName(group), DataConfig.UiInformationsType.DropOnFloor, group.GetImage());
                            return;
                        }
                        informationsDisplayer.AddInformation(informationTime, Readable.GetGroupName(group), DataConfig.UiInformationsType.InInventory, group.GetImage());
                    });
                }
            }

            // Floor panels become FloorLight when they are a ceiling and FloorPlain otherwise;
            // wall panels become WallCorridor when GetContingousPanels(2) returns something, else
            // WallPlain. Any other panel type keeps its shape.
            if (panel.GetPanelType() == DataConfig.BuildPanelType.Floor)
            {
                if (panel.GetIsCeiling())
                {
                    panel.ChangePanel(DataConfig.BuildPanelSubType.FloorLight, true);
                    return;
                }
                panel.ChangePanel(DataConfig.BuildPanelSubType.FloorPlain, true);
                return;
            }

            if (panel.GetPanelType() == DataConfig.BuildPanelType.Wall)
            {
                if (panel.GetContingousPanels(2) != null)
                {
                    panel.ChangePanel(DataConfig.BuildPanelSubType.WallCorridor, true);
                    return;
                }
                panel.ChangePanel(DataConfig.BuildPanelSubType.WallPlain, true);
                return;
            }

        }

    }
}
