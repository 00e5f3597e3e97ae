/*
 * Serves the materials, prefabs and icons assigned in the Inspector to other code through getters.
 * Icons for world units, item categories and item subcategories are each set up as two parallel
 * lists. The first lookup turns each pair of lists into a dictionary by matching entries at the
 * same index, and later lookups reuse the cached dictionaries. An item group gets its category
 * icon first and falls back to its subcategory icon. Genetic trait icons skip the dictionaries and
 * are read by the trait's enum value used as a list index.
 */
using static SpaceCraft.DataConfig;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class VisualsResourcesHandler : MonoBehaviour
    {
        [Header("Materials")]
        public Material hoverMinableMaterial;
        public Material ghostMaterial;
        public Material ghostMaterialError;
        public Material ghostMaterialOverridden;
        public Material droneOnCollisionMaterial;
        public Material constructionMaterial;
        public Material deconstructionMaterial;
        public GameObject inventoryBlock;
        public GameObject inventoryDisplayer;

        [Header("World unit icons")]
        public List<WorldUnitType> unitTypes;
        public List<Sprite> unitSprites;
        /// <summary>
        /// Built lazily by InitIcons and stays null until the first GetUnitSprite call.
        /// </summary>
        Dictionary<WorldUnitType, Sprite> unitsIcons;

        [Header("Item category icons")]
        public List<ItemCategory> itemCategories;
        public List<Sprite> itemCategoriesSprites;
        Dictionary<ItemCategory, Sprite> itemCategoriesIcons;

        [Header("Item subcategory icons")]
        public List<ItemSubCategory> itemSubCategories;
        public List<Sprite> itemSubCategoriesSprites;
        Dictionary<ItemSubCategory, Sprite> itemSubCategoriesIcons;

        [Header("Item subcategory icons")]
        public List<Sprite> geneticTraitIcons;

        [Header("Game Objects")]
        public GameObject portalTunnel;

        public Material GetHoverMinableMaterial()
        {
            return hoverMinableMaterial;
        }

        public Material GetGhostMaterial()
        {
            return ghostMaterial;
        }
        public Material GetGhostMaterialError()
        {
            return ghostMaterialError;
        }
        public Material GetGhostMaterialOverridden()
        {
            return ghostMaterialOverridden;
        }

        public Material GetConstructionMaterial()
        {
            return constructionMaterial;
        }
        public Material GetDeconstructionMaterial()
        {
            return deconstructionMaterial;
        }

        public Material GetDroneOnCollisionMaterial()
        {
            return droneOnCollisionMaterial;
        }

        public GameObject GetInventoryBlock()
        {
            return inventoryBlock;
        }
        public GameObject GetInventoryDisplayer()
        {
            return inventoryDisplayer;
        }

        public GameObject GetPortalTunnelGameObject()
        {
            return portalTunnel;
        }

        void InitIcons()
        {
            // A non-null dictionary shows the lists were already converted, so later calls return
            // at once.
            if (unitsIcons != null)
            {
                return;
            }

            unitsIcons = new Dictionary<WorldUnitType, Sprite>();
            for (int i = 0; i < unitTypes.Count; i++)
            {
                // Uses indexer assignment rather than Add, so a type listed twice keeps the sprite
                // of its last entry instead of throwing.
                unitsIcons[unitTypes[i]] = unitSprites[i];
            }
        }

        public Sprite GetUnitSprite(WorldUnitType _worldUnitType)
        {
            InitIcons();
            // Throws KeyNotFoundException for a type that has no configured sprite.
            return unitsIcons[_worldUnitType];
        }

        void InitItemCategoriesIcons()
        {
            // Only the category dictionary is checked, so both dictionaries are built together on
            // the first call and never rebuilt.
            if (itemCategoriesIcons != null)
            {
                return;
            }
            itemCategoriesIcons = new Dictionary<ItemCategory, Sprite>();
            for (int i = 0; i < itemCategories.Count; i++)
            {
                itemCategoriesIcons[itemCategories[i]] = itemCategoriesSprites[i];
            }
            itemSubCategoriesIcons = new Dictionary<ItemSubCategory, Sprite>();
            for (int i = 0; i < itemSubCategories.Count; i++)
            {
                itemSubCategoriesIcons[itemSubCategories[i]] = itemSubCategoriesSprites[i];
            }
        }

        public Sprite GetGroupItemCategoriesSprite(Group _group)
        {
            InitItemCategoriesIcons();

            if (_group is GroupItem)
            {
                ItemCategory itemCategory = ((GroupItem)_group).GetItemCategory();
                // A category with no entry, or one mapped to a null sprite, falls through to the
                // subcategory lookup.
                Sprite sprite = itemCategoriesIcons.ContainsKey(itemCategory) ? itemCategoriesIcons[itemCategory] : null;
                if (sprite != null)
                {
                    return sprite;
                }
                ItemSubCategory itemSubCategory = ((GroupItem)_group).GetItemSubCategory();
                return itemSubCategoriesIcons.ContainsKey(itemSubCategory) ? itemSubCategoriesIcons[itemSubCategory] : null;
            }

            // Groups that are not GroupItem get no icon here.
            return null;
        }

        public Sprite GetGeneticTraitSprite(GeneticTraitType geneticTraitType)
        {
            // An enum value outside the list range throws ArgumentOutOfRangeException from the
            // list indexer.
            return geneticTraitIcons[(int)geneticTraitType];
        }
    }
}
