/*
 * Window for decoding blueprint chips from the active player's backpack. On open it collects
 * chips, showing either an empty-state container or up to six chip icons with a gamepad decode
 * prompt bound to an input action, and it shows the switch buttons when a biodome exists or
 * biomass is above zero. Decoding passes the first collected chip to UnlockedGroupsHandler and
 * closes all windows. The decode input is subscribed in HandleDisplay and unsubscribed in OnClose
 * only while the prompt is active, so each open with chips is paired with one removal on close.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class UiWindowBlueprints : UiWindow
    {
        public GameObject containerNeverUnlocked;
        public GameObject containerList;
        public GroupData groupBlueprint;
        public GridLayoutGroup containerChipsGrid;
        public List<GroupData> giveWhenAllUnlocked;
        public GameObject buttonsSwitch;
        public GameObject gamepadButtonDecode;
        public InputActionReference inputDecode;
        public GroupData biodomeGroup;

        private Inventory playerInventory;
        private List<WorldObject> chipsInInventory;

        public override DataConfig.UiType GetUiIdentifier()
        {
            _uiIdentifier = DataConfig.UiType.Blueprints;
            return _uiIdentifier;
        }

        public override void OnOpen()
        {
            // The inventory must be fetched first: SetSpecificChipsData reads it, and
            // HandleDisplay reads the list that call builds.
            playerInventory = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerBackpack().GetInventory();
            SetSpecificChipsData();
            HandleDisplay();
            ShowBiomassButtons();
            base.OnOpen();
        }

        public override void OnClose()
        {
            base.OnClose();
            // Prompt visibility marks whether the decode handler was added on open, so it is
            // removed only then.
            if (gamepadButtonDecode.activeSelf)
            {
                gamepadButtonDecode.SetActive(false);
                inputDecode.action.performed -= OnDecodeBlueprint;
            }
        }

        private void OnDecodeBlueprint(InputAction.CallbackContext context)
        {
            DecodeBlueprint();
        }

        private void HandleDisplay()
        {
            if (chipsInInventory.Count > 0)
            {
                containerNeverUnlocked.SetActive(false);
                containerList.SetActive(true);
                GameObjects.DestroyAllChildren(containerChipsGrid.gameObject, false);
                for(int i = 0; i < chipsInInventory.Count; i++)
                {
                    // Indices 0 to 5 are drawn, so at most six icons show; with nine chips, six
                    // appear.
                    if (i > 5)
                        break;
                    GameObject newChipImage = new GameObject("ImageChip");
                    Image imageComponent = newChipImage.AddComponent<Image>();
                    imageComponent.sprite = groupBlueprint.icon;
                    // SetParent keeps the world transform by default, so the local scale is reset
                    // to 1 afterwards.
                    newChipImage.transform.SetParent(containerChipsGrid.transform);
                    newChipImage.transform.localScale = new Vector3(1f, 1f, 1f);
                }
                gamepadButtonDecode.SetActive(true);
                inputDecode.action.performed += OnDecodeBlueprint;
            }
            else
            {
                containerNeverUnlocked.SetActive(true);
                containerList.SetActive(false);
            }
        }

        private void ShowBiomassButtons()
        {
            // Buttons appear if a biodome group object exists in the world or the biomass unit
            // value is above zero.
            buttonsSwitch.SetActive(WorldObjectsHandler.Instance.HasObjectInWorldObjects(biodomeGroup, false) || Managers.GetManager<WorldUnitsHandler>().GetUnit(DataConfig.WorldUnitType.Biomass).GetValue() > 0);
        }

        public void DecodeBlueprint()
        {
            containerNeverUnlocked.SetActive(false);
            containerList.SetActive(false);
            // Always decodes the first collected chip, in inventory order; this needs at least one
            // chip collected by the last OnOpen.
            UnlockedGroupsHandler.Instance.DecodeBlueprint(chipsInInventory[0]);
            base.CloseAll();
        }

        private void SetSpecificChipsData()
        {
            chipsInInventory = new List<WorldObject>();
            foreach (WorldObject insideWorldObject in playerInventory.GetInsideWorldObjects())
            {
                // Items whose group is not a GroupItem are skipped.
                if (!(insideWorldObject.GetGroup() is GroupItem))
                {
                    // Not a chip
                    continue;
                }
                // Blueprint (tutorial)
                if (insideWorldObject.GetGroup().GetGroupData() == groupBlueprint)
                {
                    chipsInInventory.Add(insideWorldObject);
                }
                else
                {
                    // Blueprint (other)
                    if ((insideWorldObject.GetGroup() as GroupItem).GetUnlocksGroup() != null)
                    {
                        // Other items count only when their group unlocks another group.
                        chipsInInventory.Add(insideWorldObject);
                    }
                }
            }
        }
    }
}
