using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Hold the reference of the WO groups authorized to be added inside the inventory
    /// </summary>
    public class InventoryAuthorizedGroups : MonoBehaviour
    {
        [SerializeField] List<DataConfig.ItemCategory> authorizedItemCategories;
        [SerializeField] List<DataConfig.ItemSubCategory> authorizedItemSubCategories;

        /// <summary>
        /// Built on the first call and cached, so later edits to the serialized lists are ignored.
        /// </summary>
        HashSet<Group> authorizedGroups = null;
        /// <summary>
        /// Create a hashset of the allow groups selected in the editor
        /// </summary>
        public HashSet<Group> GetAuthorizedGroups()
        {
            // The result is the union of every group in the chosen categories and subcategories.
            // With both lists empty the set is empty, and Inventory then accepts any group.
            if(authorizedGroups == null)
            {
                authorizedGroups = new HashSet<Group>();
                List<Group> groups = GroupsHandler.GetAllGroups();

                // Once time
                foreach (DataConfig.ItemCategory itemCategory in authorizedItemCategories)
                    foreach (Group group in groups)
                    {
                        GroupItem groupItem = group as GroupItem;
                        if (groupItem != null)
                        {
                            // For every categorie single groups
                            if (groupItem.GetItemCategory() == itemCategory)
                                authorizedGroups.Add(GroupsHandler.GetGroupViaId(groupItem.id));
                        }
                    }

                // Altough once time. But I have to add new items in here, this is why the subcategories are SO important.
                foreach (DataConfig.ItemSubCategory itemSubCategory in authorizedItemSubCategories)
                    foreach (Group group in groups)
                    {
                        GroupItem groupItem = group as GroupItem;
                        if (groupItem != null)
                        {
                            // For every categorie single groups
                            if (groupItem.GetItemSubCategory() == itemSubCategory)
                                authorizedGroups.Add(GroupsHandler.GetGroupViaId(groupItem.id));
                        }
                    }
            }

            return authorizedGroups;
        }
    }
}
