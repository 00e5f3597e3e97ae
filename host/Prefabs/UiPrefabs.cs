/*
 * Builds two HUD prefabs whose displayer components get their texts and images from the Ui
 * helpers. The information line also gets its sprites from GroupAssets.Icon and a GroupList built
 * under its root. GroupList is public and returns the component, with its grid, mask and "more"
 * node already wired.
 */
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace SpaceCraft.Host
{
    // UI prefabs that the HUD instantiates: an information line (tutorial steps, pinned recipes) with its group list; a
    // genetic trait's line in the item infos (its name, type icon, colour and value).
    public static class UiPrefabs
    {
        public static GameObject InformationDisplayer()
        {
            return Objects.CreatePrefab("InformationDisplayer", root =>
            {
                // Adding a RectTransform replaces the plain Transform, which makes the root a UI
                // element.
                root.AddComponent<RectTransform>();
                InformationDisplayer displayer = root.AddComponent<InformationDisplayer>();
                displayer.textPlaceHolder = Ui.Text("Text", root);
                displayer.imageContainer = Ui.Image("Image", root);
                displayer.iconContainer = Ui.Image("Icon", root);
                displayer.spriteDrop = GroupAssets.Icon("Drop");
                displayer.spriteInInventory = GroupAssets.Icon("InInventory");
                displayer.spriteOutInventory = GroupAssets.Icon("OutInventory");
                displayer.spriteTutorial = GroupAssets.Icon("Tutorial");
                displayer.spritePin = GroupAssets.Icon("Pin");
                // The list is made as a child of this displayer's root.
                displayer.groupList = GroupList(root);
            });
        }

        public static GameObject GeneticTraitInfoDisplayer()
        {
            return Objects.CreatePrefab("GeneticTraitInfoDisplayer", root =>
            {
                root.AddComponent<RectTransform>();
                GeneticTraitInfoDisplayer displayer = root.AddComponent<GeneticTraitInfoDisplayer>();
                displayer.geneticsTraitNameText = Ui.Text("TraitName", root);
                displayer.geneticsTraitTypeImage = Ui.Image("TraitType", root);
                displayer.geneticsColorImage = Ui.Image("TraitColor", root);
                displayer.geneticsTraitValue = Ui.Text("TraitValue", root);
            });
        }

        public static GroupList GroupList(GameObject parent)
        {
            GameObject node = Ui.Node("GroupList", parent);
            GroupList list = node.AddComponent<GroupList>();
            GameObject mask = Ui.Node("Mask", node);
            // RectMask2D clips its children to its rect, so only the part of the grid that lies
            // inside Mask is shown.
            mask.AddComponent<RectMask2D>();
            list.grid = Ui.Node("Grid", mask);
            list.grid.AddComponent<GridLayoutGroup>();
            // GroupDisplayer is called again for each list, so every GroupList gets its own
            // displayer object.
            list.groupDisplayerGameObject = InventoryPrefabs.GroupDisplayer();
            // More is a sibling of Mask, not a child of it, so the mask never clips it.
            list.imageMore = Ui.Node("More", node);
            list.showMoreAt = 8;
            return list;
        }
    }
}
