/*
 * Builds the inventory UI prefabs and a set of named materials in code, and SetVisuals stores them
 * on a VisualsResourcesHandler together with item category and sub-category lists and their icons.
 * The public GroupDisplayer overloads both go through one private builder, so a standalone
 * GroupDisplayer prefab and the Selected entry inside the inventory displayer's group selector get
 * the same layout. AuthorizedGroups writes its two lists into a new InventoryAuthorizedGroups
 * component by field name. Every material is a Standard-shader material with default properties,
 * and only its name tells it apart.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace SpaceCraft.Host
{
    // The inventory UI prefabs that VisualsResourcesHandler hands out: the inventory displayer (its grid, the sort and
    // move-all buttons) and the block it fills the grid with, one per slot; and a group displayer (an icon with its name).
    public static class InventoryPrefabs
    {
        // The prefabs and materials the game asks VisualsResourcesHandler for: inventories, ghosts, hover and (de)construction.
        public static void SetVisuals(VisualsResourcesHandler visuals)
        {
            visuals.inventoryDisplayer = InventoryDisplayer();
            visuals.inventoryBlock = InventoryBlock();
            visuals.hoverMinableMaterial = Material("HoverMinable");
            visuals.ghostMaterial = Material("Ghost");
            visuals.ghostMaterialError = Material("GhostError");
            visuals.ghostMaterialOverridden = Material("GhostOverridden");
            visuals.constructionMaterial = Material("Construction");
            visuals.deconstructionMaterial = Material("Deconstruction");
            // Only these three categories get icons. ConvertAll keeps the order, so
            // itemCategoriesSprites[i] is the icon of itemCategories[i], and the icon name is
            // "Category" plus the enum name, for example Equipment gives "CategoryEquipment".
            visuals.itemCategories = new List<DataConfig.ItemCategory> { DataConfig.ItemCategory.Equipment, DataConfig.ItemCategory.SeedTree, DataConfig.ItemCategory.SeedVegetable };
            visuals.itemCategoriesSprites = visuals.itemCategories.ConvertAll(category => GroupAssets.Icon("Category" + category));
            // The list starts with every value the sub-category enum declares, in the order
            // Enum.GetValues returns them.
            visuals.itemSubCategories = new List<DataConfig.ItemSubCategory>((DataConfig.ItemSubCategory[])System.Enum.GetValues(typeof(DataConfig.ItemSubCategory)));
            // Null is taken out before the sprites are built, so it gets no icon and the sprite
            // list stays index-aligned with the sub-category list.
            visuals.itemSubCategories.Remove(DataConfig.ItemSubCategory.Null);
            visuals.itemSubCategoriesSprites = visuals.itemSubCategories.ConvertAll(subCategory => GroupAssets.Icon("SubCategory" + subCategory));
        }

        // The inventory of that object takes only the items of these categories and sub-categories (its slots show their icon).
        public static void AuthorizedGroups(GameObject target, List<DataConfig.ItemCategory> categories, List<DataConfig.ItemSubCategory> subCategories)
        {
            InventoryAuthorizedGroups authorized = target.AddComponent<InventoryAuthorizedGroups>();
            // The field names are plain strings here, so the compiler cannot tie them to
            // InventoryAuthorizedGroups' members.
            Serialized.Set(authorized, "authorizedItemCategories", categories);
            Serialized.Set(authorized, "authorizedItemSubCategories", subCategories);
        }

        /// <summary>
        /// The displayer has three parts: the Icons node holds the Sort and MoveAll buttons,
        /// GroupSelector is the group picker, and Grid carries a GridLayoutGroup.
        /// </summary>
        public static GameObject InventoryDisplayer()
        {
            return Objects.CreatePrefab("InventoryDisplayer", root =>
            {
                root.AddComponent<RectTransform>();
                InventoryDisplayer displayer = root.AddComponent<InventoryDisplayer>();
                displayer.iconsContainer = Ui.Node("Icons", root);
                Ui.Button("Sort", displayer.iconsContainer, displayer.OnSortInventory, "Sort");
                // Only MoveAll's GameObject is kept, as iconMoveAll. The Sort button's reference
                // is dropped once its click is wired to OnSortInventory.
                displayer.iconMoveAll = Ui.Button("MoveAll", displayer.iconsContainer, displayer.OnMoveAll, "Move all").gameObject;
                GameObject selector = Ui.Node("GroupSelector", root, false);
                displayer.groupSelector = selector.AddComponent<GroupSelector>();
                displayer.groupSelector.groupList = UiPrefabs.GroupList(selector);
                // listContainer points at the same GameObject as groupList.
                displayer.groupSelector.listContainer = displayer.groupSelector.groupList.gameObject;
                // The selected group is shown by a GroupDisplayer built on a new Selected child of
                // the selector.
                displayer.groupSelector.groupDisplayer = GroupDisplayer("Selected", selector);
                Ui.Node("Grid", root).AddComponent<GridLayoutGroup>();
            });
        }

        /// <summary>
        /// One inventory slot. The root carries its own Image besides the child Icon, LockFill and
        /// Authorized images, and Locked, Drop and Logistic are plain nodes.
        /// </summary>
        public static GameObject InventoryBlock()
        {
            return Objects.CreatePrefab("InventoryBlock", root =>
            {
                root.AddComponent<RectTransform>();
                root.AddComponent<Image>();
                InventoryBlock block = root.AddComponent<InventoryBlock>();
                block.groupImage = Ui.Image("Icon", root);
                block.lockBigIcon = Ui.Image("LockFill", root);
                block.authorizedIcon = Ui.Image("Authorized", root);
                block.lockedImage = Ui.Node("Locked", root, false);
                block.dropIcon = Ui.Node("Drop", root, false);
                // The Drop node's inner image is the only sprite this builder sets, and it is the
                // "Drop" icon.
                Ui.Image("Image", block.dropIcon).sprite = GroupAssets.Icon("Drop");
                block.logisticIcon = Ui.Node("Logistic", root, false);
            });
        }

        // An icon with its background, fill and name (a group list's entry, as prefab; ingredients in the item infos).
        public static GameObject GroupDisplayer()
        {
            // The prefab root gets a RectTransform first, then the private builder adds the
            // displayer and its parts on the root itself.
            return Objects.CreatePrefab("GroupDisplayer", root =>
            {
                root.AddComponent<RectTransform>();
                GroupDisplayer(root);
            });
        }

        /// <summary>
        /// Same layout, but built on a new child node named name under parent, and it returns the
        /// component rather than a prefab.
        /// </summary>
        public static GroupDisplayer GroupDisplayer(string name, GameObject parent)
        {
            return GroupDisplayer(Ui.Node(name, parent));
        }

        /// <summary>
        /// The background Image sits on the node itself, while Icon, Lines, Fill, Name and Locked
        /// are created under it in that order.
        /// </summary>
        private static GroupDisplayer GroupDisplayer(GameObject node)
        {
            GroupDisplayer displayer = node.AddComponent<GroupDisplayer>();
            displayer.background = node.AddComponent<Image>();
            displayer.image = Ui.Image("Icon", node);
            displayer.backgroundLines = Ui.Image("Lines", node);
            displayer.fill = Ui.Image("Fill", node);
            displayer.nameText = Ui.Text("Name", node);
            displayer.ifLocked = Ui.Node("Locked", node, false);
            return displayer;
        }

        private static Material Material(string name)
        {
            // The shader is looked up by name at run time.
            Material material = new Material(Shader.Find("Standard"));
            material.name = name;
            return material;
        }
    }
}
