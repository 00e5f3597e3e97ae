/*
 * Breaks crafted items in one inventory back into some of their ingredients, which are placed in a
 * second inventory. SetDisintegratorInventory supplies the input inventory. If that inventory is
 * set before Start runs, Start asks the proxy for the output inventory, and receiving it starts a
 * repeating coroutine. Each powered tick takes at most one item apart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    [RequireComponent(typeof(WorldObjectAssociated))]
    public class MachineDisintegrator : MonoBehaviour
    {
        public int breakEveryXSec;
        public int giveXIngredientsBack;
        public InventoryAssociatedProxy secondInventoryAssociatedProxy;

        private Inventory firstIventory;
        private Inventory secondInventory;
        private WorldObject worldObject;

        private bool hasEnergy = false;

        private void Start()
        {
            // The output inventory is requested, and the timer started, only when the input
            // inventory was already assigned by this point.
            if (firstIventory != null)
            {
                secondInventoryAssociatedProxy.GetInventory((Inventory inventory, WorldObject wo) =>
                {
                    SetSecondInventory(inventory, wo);
                });
            }
        }
        
        public void SetDisintegratorInventory(Inventory _inventory)
        {
            firstIventory = _inventory;
            worldObject = GetComponent<WorldObjectAssociated>().GetWorldObject();
            if(Application.isEditor)
            {
                // This is set before the coroutine is created, so TryToDesintegrate receives the
                // one-second editor interval.
                breakEveryXSec = 1;
            }
        }

        private void SetSecondInventory(Inventory inventory, WorldObject wo)
        {
            secondInventory = inventory;
            StartCoroutine(TryToDesintegrate(breakEveryXSec));
        }

        public void SetHasEnergy(bool _hasEnergy)
        {
            hasEnergy = _hasEnergy;
            // Disabling the component leaves its coroutines running, which is why the loop also
            // checks hasEnergy on each tick.
            this.enabled = hasEnergy;
        }

        private IEnumerator TryToDesintegrate(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);

            while (true)
            {
                yield return wait;
                if (hasEnergy)
                {
                    TryToDesintegrateAnObjectInInventory();
                }
            }
        }

        private void TryToDesintegrateAnObjectInInventory()
        {
            if (!secondInventory.IsFull())
            {
                // Scans in inventory order and handles only the first item whose recipe has
                // ingredients; items with no ingredients are skipped.
                for (int i = 0; i < firstIventory.GetInsideWorldObjects().Count; i++)
                {
                    WorldObject wo = firstIventory.GetInsideWorldObjects()[i];
                    
                    Group group = wo.GetGroup();
                    if (group.GetRecipe().GetIngredientsGroupInRecipe().Count > 0 )
                    {
                        // The recipe is copied so that picked ingredients can be removed, which
                        // makes every returned entry a distinct one. With a recipe of A, B, C and
                        // giveXIngredientsBack of 2, two different entries are added; with 5, all
                        // three are added and the loop breaks.
                        List<Group> groupsToGiveBackCopy = new List<Group>(group.GetRecipe().GetIngredientsGroupInRecipe());
                        
                        InventoriesHandler.Instance.RemoveItemFromInventory(wo, firstIventory);
                        for (int j = 0; j < giveXIngredientsBack; j++)
                        {
                            int choice = UnityEngine.Random.Range(0, groupsToGiveBackCopy.Count);
                            Group groupSelected = groupsToGiveBackCopy[choice];
                            InventoriesHandler.Instance.AddItemToInventory(groupSelected, secondInventory);
                            groupsToGiveBackCopy.RemoveAt(choice);

                            if (groupsToGiveBackCopy.Count <= 0)
                            {
                                break;
                            }
                        }
                        return;
                    }
                }
            }
        }

        public float GetBreakEvery()
        {
            return breakEveryXSec;
        }

        public float GetNumberIngredientsBack()
        {
            return giveXIngredientsBack;
        }
    }
}
