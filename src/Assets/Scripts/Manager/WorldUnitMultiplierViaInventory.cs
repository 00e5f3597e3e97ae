/*
 * Adds each item in a linked inventory to the host world object's multiplier for one world unit,
 * using the item group's per-unit multiplier as a percentage. SetReferenceInventory subscribes to
 * content changes and adds the current contents once. After that, every change adds or subtracts
 * that item's share and forces the unit to recompute. When influencedByHunger is set, each item
 * records the share it contributed, so removing the item subtracts exactly that amount.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    [RequireComponent(typeof(WorldObjectAssociated))]
    public class WorldUnitMultiplierViaInventory : MonoBehaviour
    {
        public DataConfig.WorldUnitType worldUnitType;
        public bool influencedByHunger;

        Inventory inventory;

        WorldObjectAssociated worldObjectAssociated;

        public void SetReferenceInventory(Inventory _inventory)
        {
            this.inventory = _inventory;
            worldObjectAssociated = GetComponent<WorldObjectAssociated>();
            inventory.inventoryContentModified += OnInventoryModified;
            OnInventorySet();
        }

        void OnInventorySet()
        {
            // Skips the initial pass when no WorldObjectAssociated component was found.
            if (worldObjectAssociated == null)
                return;

            IReadOnlyList<WorldObject> wos = inventory.GetInsideWorldObjects();
            for (int i = 0; i < wos.Count; i++)
            {
                UpdateGenerationMultiplier(wos[i]);
            }
            Managers.GetManager<WorldUnitsHandler>().GetUnit(worldUnitType).ForceResetValues();
        }

        void OnInventoryModified(WorldObject worldObjectModified, bool added)
        {
            UpdateGenerationMultiplier(worldObjectModified, added);
            Managers.GetManager<WorldUnitsHandler>().GetUnit(worldUnitType).ForceResetValues();
        }

        void UpdateGenerationMultiplier(WorldObject worldObjectModified, bool added = true, float multiplier = 1)
        {
            if (worldObjectModified == null)
                return;

            // Converts the percentage to a signed fraction: a group multiplier of 150 gives +1.5
            // when added and -1.5 when removed, before scaling by multiplier.
            float value = ((GroupItem)worldObjectModified.GetGroup()).GetGroupUnitMultiplier(worldUnitType) / 100f * (added ? 1 : -1) * multiplier;

            if (influencedByHunger)
            {
                if (added)
                {
                    if (worldObjectModified.GetHunger() < 0)
                    {
                        // Negative hunger halves the contribution, e.g. 1.5 becomes 0.75.
                        value *= 0.5f;
                    }
                    // Resetting first means the item stores only this share, replacing any earlier
                    // one.
                    worldObjectModified.ResetUnitGenerationMultiplier(worldUnitType);
                    worldObjectModified.AddUnitGenerationMultiplier(worldUnitType, value);
                }
                else
                {
                    // Uses the stored share rather than a recomputed one, so the host loses what
                    // was added even if hunger has changed since.
                    value = -worldObjectModified.GetUnitMultiplier(worldUnitType);
                    worldObjectModified.ResetUnitGenerationMultiplier(worldUnitType);
                }
            }

            worldObjectAssociated.GetWorldObject().AddUnitGenerationMultiplier(worldUnitType, value);
        }

        /// <summary>
        /// Removes the item and adds it again so its share is recalculated with the current hunger
        /// and the given multiplier, then forces a single recompute.
        /// </summary>
        public void RefreshGenerationMultiplier(WorldObject wo, float multiplier = 1)
        {
            UpdateGenerationMultiplier(wo, false, multiplier);
            UpdateGenerationMultiplier(wo, true, multiplier);
            Managers.GetManager<WorldUnitsHandler>().GetUnit(worldUnitType).ForceResetValues();
        }
    }
}
