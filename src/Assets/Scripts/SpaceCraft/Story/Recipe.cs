/*
 * Turns a list of ingredient items into their Group objects by trimmed id, skipping null entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class Recipe 
    {
        private List<Group> _ingredientsGroups;

        public Recipe(List<GroupDataItem> groupItemDatasIngredients)
        {
            _ingredientsGroups = new List<Group>();
            foreach (var item in groupItemDatasIngredients)
            {
                if (item == null)
                    continue;
                
                var obj = GroupsHandler.GetGroupViaId(item.id.Trim());
                _ingredientsGroups.Add(obj);
            }
        }

        /// <summary>
        /// Returns the internal list itself, so changes made by a caller alter this recipe.
        /// </summary>
        public List<Group> GetIngredientsGroupInRecipe()
        {
            return _ingredientsGroups;
        }
    }
}
