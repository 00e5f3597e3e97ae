/*
 * Creates GroupData ScriptableObjects in code. Item and Constructible both use the id as the
 * asset's name and id, give it a blank 64×64 sprite as icon and an unlocking value of 0 on
 * terraformation; Item starts with an empty craftableInList and no recipe, while Constructible
 * takes its recipe as params. WithRecipe and Internal change a group in place and return it, so
 * the builders can wrap an Add call or chain further settings onto the result.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft.Host
{
    // Makes GroupData assets as the game's editor would: an id, a recipe, the unlocking unit and the world prefab.
    public static class GroupAssets
    {
        public static GroupDataItem Item(string id, GameObject prefab, DataConfig.ItemCategory category = DataConfig.ItemCategory.Null)
        {
            GroupDataItem item = ScriptableObject.CreateInstance<GroupDataItem>();
            item.name = id;
            item.id = id;
            item.associatedGameObject = prefab;
            item.icon = Icon(id);
            item.itemCategory = category;
            // A fresh list, so callers can add craft stations to it straight away.
            item.craftableInList = new List<DataConfig.CraftableIn>();
            item.unlockingWorldUnit = DataConfig.WorldUnitType.Terraformation;
            item.unlockingValue = 0;
            // Items show in the logistics selector unless Internal is applied later.
            item.displayInLogisticType = DataConfig.LogisticDisplayType.Display;
            return item;
        }

        public static GroupDataConstructible Constructible(string id, GameObject prefab, DataConfig.GroupCategory category, params GroupDataItem[] recipe)
        {
            GroupDataConstructible constructible = ScriptableObject.CreateInstance<GroupDataConstructible>();
            constructible.name = id;
            constructible.id = id;
            constructible.associatedGameObject = prefab;
            constructible.icon = Icon(id);
            constructible.groupCategory = category;
            // Copies the params array, so each constructible gets its own list, even when the
            // recipe is empty.
            constructible.recipeIngredients = new List<GroupDataItem>(recipe);
            constructible.unlockingWorldUnit = DataConfig.WorldUnitType.Terraformation;
            constructible.unlockingValue = 0;
            return constructible;
        }

        public static T WithRecipe<T>(T group, params GroupDataItem[] recipe) where T : GroupData
        {
            // Replaces any earlier recipe rather than appending to it.
            group.recipeIngredients = new List<GroupDataItem>(recipe);
            return group;
        }

        // A group of the game's own that drones are not asked for (not in the logistics selector).
        public static GroupDataItem Internal(GroupDataItem item)
        {
            item.displayInLogisticType = DataConfig.LogisticDisplayType.AlwaysHide;
            return item;
        }

        public static Sprite Icon(string name)
        {
            // The sprite spans the whole blank texture, with its pivot at the centre.
            Sprite sprite = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }
    }
}
