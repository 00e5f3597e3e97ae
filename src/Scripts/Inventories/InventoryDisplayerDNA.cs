/*
 * A DNA-specific inventory view that places items into fixed slots, one per genetic trait type,
 * instead of the base grid. When the inventory holds a DNA sequence object, only that object is
 * shown in a separate sequence container. Otherwise every placeholder block on the left side is
 * swapped for a fresh block that keeps the same trait type, and the inventory object with that
 * trait is placed in it. Blocks on the right side work as a legend: hovering one shows the name
 * and description of its trait in a floating panel.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.InputSystem;

namespace SpaceCraft
{
    public class InventoryDisplayerDNA : InventoryDisplayer
    {

        /// <summary>
        /// The prefab that replaces each left-side placeholder on every rebuild.
        /// </summary>
        public GameObject dnaInventoryBlockGameObject;
        /// <summary>
        /// Holds the trait slots that receive inventory objects. Their trait type and optional flag
        /// define the layout.
        /// </summary>
        public GameObject containerInventoryBlocksLeft;
        /// <summary>
        /// Holds the legend blocks whose hover shows trait information.
        /// </summary>
        public GameObject containerInventoryBlocksRight;
        /// <summary>
        /// Shown only while the inventory holds a DNA sequence object, and always in the opposite
        /// state to containerAllDnaBlocks.
        /// </summary>
        public GameObject containerInventoryBlockDnaSequence;
        public GameObject containerAllDnaBlocks;
        /// <summary>
        /// The floating trait-info panel. It is expected to contain at least two TextMeshPro texts,
        /// name first and description second.
        /// </summary>
        public GameObject hoverContentInfos;

        public override void SetInventory(Inventory inventory, bool autoSelectFirstItem = false)
        {
            // Hides the hover panel and the sequence view before the first rebuild decides which
            // view to show.
            hoverContentInfos.SetActive(false);
            containerInventoryBlockDnaSequence.SetActive(false);

            // Adds the legend hover events before the base setup. The base setup does not rebuild
            // the right-side blocks.
            SetIconsForDnaTypes();

            base.SetInventory(inventory, autoSelectFirstItem);

        }

        private void SetIconsForDnaTypes()
        {
            List<InventoryBlockDNA> blocks = new List<InventoryBlockDNA>(containerInventoryBlocksRight.GetComponentsInChildren<InventoryBlockDNA>());
            for (int i = 0; i < blocks.Count; i++)
            {
                InventoryBlockDNA block = blocks[i];
                block.SetGeneticTraitTypeSprite();
                // The enter event carries the block's index i, so the hover handler can find that
                // block again.
                EventsHelpers.AddTriggerEvent(block.gameObject, UnityEngine.EventSystems.EventTriggerType.PointerEnter, OnHoverDnaInfos, null, null, i);
                EventsHelpers.AddTriggerEvent(block.gameObject, UnityEngine.EventSystems.EventTriggerType.PointerExit, OnHoverOutDnaInfos, null, null, 0);
            }
        }

        // ---------- INTERACTIONS -----------
        private void OnHoverDnaInfos(EventTriggerCallbackData eventTriggerCallbackData)
        {
            hoverContentInfos.SetActive(true);
            // Looks the block up again by index in a fresh child list, relying on the same child
            // order as when the events were added.
            InventoryBlockDNA block = new List<InventoryBlockDNA>(containerInventoryBlocksRight.GetComponentsInChildren<InventoryBlockDNA>())[eventTriggerCallbackData.intValue];

            Vector2 blockPos = block.GetComponent<RectTransform>().anchoredPosition;
            // Puts the panel 50 units left of and 350 units above the block. For example, a block
            // at (200, 100) puts the panel at (150, 450).
            hoverContentInfos.GetComponent<RectTransform>().anchoredPosition = blockPos - new Vector2(50, -350);

            TMPro.TextMeshProUGUI[] texts = hoverContentInfos.GetComponentsInChildren<TMPro.TextMeshProUGUI>();
            // The first text gets the trait's name and the second its description.
            texts[0].text = Readable.GetGeneticTraitName(block.GetGeneticTraitType());
            texts[1].text = Readable.GetGeneticTraitDescription(block.GetGeneticTraitType());
        }

        private void OnHoverOutDnaInfos(EventTriggerCallbackData eventTriggerCallbackData)
        {
            hoverContentInfos.SetActive(false);
        }

        /// <summary>
        /// Does not call the base version, so the base grid is not used for DNA inventories.
        /// </summary>
        protected override void SetInventoryBlocks(ReadOnlyCollection<WorldObject> inventoryWorldObjects, GroupInfosDisplayerBlocksSwitches infosDisplayerBlockSwitches, bool shouldCheckItemsLogisticsStatus, bool enabled)
        {
            // Any object of the DNA sequence group switches to the single-sequence view. Only the
            // first such object is shown.
            List<WorldObject> sequence = _inventory.GetWorldObjectsOfGroup(GeneticTraitHandler.Instance.GetGroupOfDnaSequence());

            if (sequence.Count > 0)
            {
                ShowDnaSequence(true);
                // Display the group only
                InventoryBlockDNA blockSequence = containerInventoryBlockDnaSequence.GetComponentInChildren<InventoryBlockDNA>();
                WorldObject content = sequence[0];
                blockSequence.SetDisplay(content, infosDisplayerBlockSwitches);
                // Can't add the event in the inventory block displayer because it's generated
                EventsHelpers.AddTriggerEvent(blockSequence.gameObject, UnityEngine.EventSystems.EventTriggerType.PointerClick, OnImageClicked, null, content);
                blockSequence.gameObject.AddComponent<EventGamepadAction>().SetEventGamepadAction(OnActionViaGamepad, content.GetGroup(), content, 0);
                // In the sequence view the sequence block always takes controller focus, whatever
                // _selectionIndex holds.
                _windowsHandlerControllers.SelectForController(blockSequence.gameObject, true, false, true, true, true);
            }
            else
            {
                // Without a sequence, the full trait layout is shown and filled.
                ShowDnaSequence(false);

                // Placeholders are taken in child order, and each position in this list is used as
                // the slot index.
                List<InventoryBlockDNA> blocks = new List<InventoryBlockDNA>(containerInventoryBlocksLeft.GetComponentsInChildren<InventoryBlockDNA>());
                // Runs over at most the smaller of the inventory size and the number of
                // placeholders. For example, size 8 with 6 placeholders fills 6 slots.
                for (int i = 0; i < _inventory.GetSize(); i++)
                {
                    if (i >= blocks.Count)
                    {
                        break;
                    }

                    /// Replace block
                    /// 
                    GameObject block = blocks[i].gameObject;
                    // A new block is created next to the placeholder, under the same parent, so a
                    // later rebuild finds it in the same container.
                    GameObject blockGameObject = GameObject.Instantiate(dnaInventoryBlockGameObject, block.transform.parent);
                    InventoryBlockDNA dnaBlock = blockGameObject.GetComponent<InventoryBlockDNA>();
                    DataConfig.GeneticTraitType geneticTraitType = blocks[i].GetGeneticTraitType();
                    dnaBlock.SetGeneticTraitType(geneticTraitType);
                    // The new block takes over the placeholder's trait type, optional status and
                    // world position, so the layout stays the same after the swap.
                    dnaBlock.SetOptionnalStatus(blocks[i].GetIsOptionnal());
                    blockGameObject.transform.position = block.transform.position;
                    // The old placeholder is destroyed, so each rebuild swaps the previous blocks
                    // for new ones.
                    GameObject.Destroy(block);

                    /// Setup the Inventory Displayer
                /// If has an item to display, update the UI
                WorldObject content = null;
                    // Any inventory object whose genetic trait type matches this slot's trait is
                    // shown in this block and wired for click and gamepad.
                    foreach (WorldObject inventoryObj in inventoryWorldObjects)
                    {
                        if ((content = inventoryObj).GetGeneticTraitType() == geneticTraitType)
                        {
                            dnaBlock.SetDisplay(content, infosDisplayerBlockSwitches);
                            // Can't add the event in the inventory block displayer because it's generated
                            EventsHelpers.AddTriggerEvent(blockGameObject, UnityEngine.EventSystems.EventTriggerType.PointerClick, OnImageClicked, null, content);
                            blockGameObject.AddComponent<EventGamepadAction>().SetEventGamepadAction(OnActionViaGamepad, content.GetGroup(), content, i);
                        }
                    }

                    // Focus and interactable handling follow the same rules as the base grid,
                    // using the placeholder index i.
                    blockGameObject.SetActive(true);
                    if (enabled)
                    {
                        // Select the associated block for Controller inputs
                        if (i == _selectionIndex && (_inventoryInteracting == null || _inventoryInteracting == _inventory))
                        {
                            _windowsHandlerControllers.SelectForController(blockGameObject, true, false, true, true, true);
                        }
                    }
                    else
                    {
                        blockGameObject.GetComponentInChildren<UnityEngine.UI.Selectable>().interactable = false;
                    }
                }
            }
        }

        private void ShowDnaSequence(bool show)
        {
            // The sequence container and the full trait layout are never shown together.
            containerInventoryBlockDnaSequence.SetActive(show);
            containerAllDnaBlocks.SetActive(!show);
        }

    }
}
