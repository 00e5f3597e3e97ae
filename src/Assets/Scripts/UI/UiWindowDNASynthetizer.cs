/*
 * Enables synthesis once the right inventory holds a Species, a ColorA and a ColorB trait, then
 * packs those traits into a new DNA sequence item. Every content change in the right inventory
 * reruns HandleDisplay, which switches between the synthesize button and the missing-traits
 * notice. Synthesis is a chain of callbacks: remove all items, add the DNA sequence item, create
 * that item's own inventory, then add the removed items into it.
 */
using System.Collections.Generic;
using SpaceCraft;
using UnityEngine;
using static SpaceCraft.DataConfig;

namespace SpaceCraft
{
    public class UiWindowDNASynthetizer : UiWindowContainer
    {
        public GameObject buttonSynthetize;
        public GameObject notAllTraitsContainer;

        /// <summary>
        /// Trait types that must each be present at least once. HandleDisplay works on a copy, so
        /// this list itself is never consumed.
        /// </summary>
        private List<GeneticTraitType> _requiredGeneticsTraitsType;

        public UiWindowDNASynthetizer()
        {
            List<GeneticTraitType> requiredGeneticsTraitsType = new List<GeneticTraitType>();
            requiredGeneticsTraitsType.Add(GeneticTraitType.Species);
            requiredGeneticsTraitsType.Add(GeneticTraitType.ColorA);
            requiredGeneticsTraitsType.Add(GeneticTraitType.ColorB);
            this._requiredGeneticsTraitsType = requiredGeneticsTraitsType;
        }

        public override UiType GetUiIdentifier()
        {
            _uiIdentifier = UiType.DNASynthetizer;
            return _uiIdentifier;
        }

        public override void SetInventories(Inventory inventoryLeft, Inventory inventoryRight, bool isObjectFromScene)
        {
            // Each later content change reruns HandleDisplay; the direct call below covers the
            // content already present on opening.
            inventoryRight.inventoryContentModified += OnInventoryModified;

            base.SetInventories(inventoryLeft, inventoryRight, isObjectFromScene);

            HandleDisplay();
        }

        private void OnInventoryModified(WorldObject worldObjectModified, bool added)
        {
            HandleDisplay();
        }

        public void HandleDisplay()
        {
            List<GeneticTraitType> requiredGeneticsTraitsType = new List<GeneticTraitType>(_requiredGeneticsTraitsType);

            // Each item removes one matching required entry. For example, items Species, Species,
            // ColorA leave ColorB outstanding, so the button stays hidden. Duplicates and
            // unrelated types change nothing.
            foreach (WorldObject woInventory in _inventoryRight.GetInsideWorldObjects())
            {
                GeneticTraitType gtd = woInventory.GetGeneticTraitType();
                requiredGeneticsTraitsType.Remove(gtd);
            }

            bool show = requiredGeneticsTraitsType.Count == 0;
            ShowButtonSynthetize(show);
        }

        private void ShowButtonSynthetize(bool show)
        {
            buttonSynthetize.SetActive(show);
            notAllTraitsContainer.SetActive(!show);
        }

        public void OnClickSynthethize()
        {
            Group dnaSequenceGroup = GeneticTraitHandler.Instance.GetGroupOfDnaSequence();
            // Copies the items first so the list outlives their removal from the inventory that
            // holds them.
            List<WorldObject> itemsInInventory = new List<WorldObject>();
            foreach (WorldObject itemInInventory in _inventoryRight.GetInsideWorldObjects())
            {
                itemsInInventory.Add(itemInInventory);
            }

            InventoriesHandler.Instance.RemoveItemsFromInventory(itemsInInventory.AsReadOnly(), _inventoryRight, 
                false, 
                false,
                (success) => 
                {
                    if (success)
                    {
                        InventoriesHandler.Instance.AddItemToInventory(dnaSequenceGroup, _inventoryRight,
                            (bool a, int woId) =>
                            {
                                if (a)
                                {
                                    // The new inventory is tied to the created DNA sequence object
                                    // through woId and sized from its group. It then receives the
                                    // removed items from last to first.
                                    InventoriesHandler.Instance.CreateNewInventory(dnaSequenceGroup.GetInventorySize(), 0, woId, null, null,
                                        (Inventory newInventory) =>    
                                        {
                                            for (int j = itemsInInventory.Count - 1; j > -1; j--)
                                            {
                                                InventoriesHandler.Instance.AddItemToInventory(itemsInInventory[j], newInventory);
                                            }
                                        });
                                }
                            });
                    }
    });
        }
    }
}
