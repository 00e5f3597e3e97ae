/*
 * Keeps a static index of item groups whose category is a plant or tree seed, or whose subcategory
 * is butterfly larvae, fish egg or amphibian egg, so callers can list them by category or
 * subcategory. AddToRegisteredGroups and RemoveFromRegisteredGroups check each incoming group
 * against two allow lists that are filled on first use. They then update two dictionaries, one
 * keyed by category and one by subcategory. A group whose category and subcategory both match is
 * stored in both dictionaries. The getters read the dictionaries directly and return either the
 * stored list or a fresh empty one.
 */
using System.Collections.Generic;
using static SpaceCraft.DataConfig;

namespace SpaceCraft
{
    public static class InventoriesRegister
    {
        /// <summary>
        /// Each list is created on the first matching add and is kept afterwards, even once it is
        /// empty.
        /// </summary>
        static Dictionary<ItemCategory, List<GroupItem>> _worldObjectRegisterByCategories = new Dictionary<ItemCategory, List<GroupItem>>();
        static Dictionary<ItemSubCategory, List<GroupItem>> _worldObjectRegisterBySubCategories = new Dictionary<ItemSubCategory, List<GroupItem>>();

        static List<ItemCategory> categoriesToRegister = new List<ItemCategory>();
        static List<ItemSubCategory> subCategoriesToRegister = new List<ItemSubCategory>();

        /// <summary>
        /// The Count guard makes this fill the allow lists only once; later calls return at once.
        /// Both mutators call it first, because until then the lists are empty and nothing would
        /// match.
        /// </summary>
        static void Init()
        {
            if (categoriesToRegister.Count > 0 || subCategoriesToRegister.Count > 0)
                return;

            categoriesToRegister.Add(ItemCategory.SeedPlant);
            categoriesToRegister.Add(ItemCategory.SeedTree);

            subCategoriesToRegister.Add(ItemSubCategory.LarvaeButterfly);
            subCategoriesToRegister.Add(ItemSubCategory.EggFish);
            subCategoriesToRegister.Add(ItemSubCategory.EggAmphibian);
        }

        public static void AddToRegisteredGroups(Group group)
        {
            Init();

            if (group is GroupItem groupItem)
            {
                ItemCategory itemCategory = groupItem.GetItemCategory();
                ItemSubCategory itemSubCategory = groupItem.GetItemSubCategory();

                if (categoriesToRegister.Contains(itemCategory))
                {
                    // Adding the same group twice stores it twice, since List.Add does no
                    // duplicate check; a single remove then leaves one copy.
                    if (_worldObjectRegisterByCategories.TryGetValue(itemCategory, out List<GroupItem> worldObjects))
                        worldObjects.Add(groupItem);
                    else
                        _worldObjectRegisterByCategories[itemCategory] = new List<GroupItem>() { groupItem };
                }

                if (subCategoriesToRegister.Contains(itemSubCategory))
                {
                    if (_worldObjectRegisterBySubCategories.TryGetValue(itemSubCategory, out List<GroupItem> worldObjects))
                        worldObjects.Add(groupItem);
                    else
                        _worldObjectRegisterBySubCategories[itemSubCategory] = new List<GroupItem>() { groupItem };
                }
            }
        }

        public static void RemoveFromRegisteredGroups(Group group)
        {
            Init();
            if (group is GroupItem groupItem)
            {
                ItemCategory itemCategory = groupItem.GetItemCategory();
                ItemSubCategory itemSubCategory = groupItem.GetItemSubCategory();

                if (categoriesToRegister.Contains(itemCategory))
                {
                    // List.Remove drops only the first occurrence and does nothing when the group
                    // is absent.
                    if (_worldObjectRegisterByCategories.TryGetValue(itemCategory, out List<GroupItem> worldObjects))
                        worldObjects.Remove(groupItem);
                }

                if (subCategoriesToRegister.Contains(itemSubCategory))
                {
                    if (_worldObjectRegisterBySubCategories.TryGetValue(itemSubCategory, out List<GroupItem> worldObjects))
                        worldObjects.Remove(groupItem);
                }
            }
        }

        public static List<GroupItem> GetAllRegisteredGroupsForCategory(ItemCategory itemCategory)
        {
            // The stored list is returned, not a copy, so a caller that changes it also changes
            // the register.
            if (_worldObjectRegisterByCategories.TryGetValue(itemCategory, out List<GroupItem> worldObjects))
                return worldObjects;
            // A category with nothing registered yields a new empty list on each call, so callers
            // need no null check.
            return new List<GroupItem>();
        }

        public static List<GroupItem> GetAllRegisteredGroupsForSubCategory(ItemSubCategory itemSubCategory)
        {
            if (_worldObjectRegisterBySubCategories.TryGetValue(itemSubCategory, out List<GroupItem> worldObjects))
                return worldObjects;
            return new List<GroupItem>();
        }

    }
}
