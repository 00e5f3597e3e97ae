// Stand-in for the list that Unity's Dropdown and TMP_Dropdown show when clicked (made from their template): a
// "Dropdown List" child holding an "ItemN" object showing each choice (a copy of the template's "Item" when it has one,
// with its pointer events); clicking an item chooses it and closes the list.
using System;
using System.Collections.Generic;
using TMPro;

namespace UnityEngine.UI
{
    internal static class DropdownList
    {
        private const string ListName = "Dropdown List";

        // Opens the list under the drop-down (or closes it when open).
        internal static void Toggle(Selectable dropdown, List<string> labels, Action<int> choose)
        {
            Transform open = dropdown.transform.Find(ListName);
            if (open != null)
            {
                Object.Destroy(open.gameObject);
                return;
            }
            if (!dropdown.IsActive() || !dropdown.IsInteractable())
            {
                return;
            }
            // Made from the template when it holds an "Item" (copied for each choice after the template's own, which
            // stays hidden first, as Unity does), else plain.
            Transform template = dropdown.transform.Find("Template");
            // Without a template holding an Item, this stub makes a plain list; Unity's drop-downs
            // log an error and show none.
            GameObject list = template != null && Find(template, "Item") != null ? Object.Instantiate(template.gameObject, dropdown.transform) : Node(ListName);
            list.name = ListName;
            list.transform.SetParent(dropdown.transform, false);
            list.SetActive(true);
            Transform itemTemplate = Find(list.transform, "Item");
            itemTemplate?.gameObject.SetActive(false);
            for (int i = 0; i < labels.Count; i++)
            {
                GameObject item = itemTemplate != null ? Object.Instantiate(itemTemplate.gameObject, itemTemplate.parent) : Node("Item");
                // Unity names items "Item N: label".
                item.name = "Item" + i;
                item.transform.SetParent(itemTemplate != null ? itemTemplate.parent : list.transform, false);
                item.SetActive(true);
                (item.GetComponent<TMP_Text>() ?? item.AddComponent<TextMeshProUGUI>()).text = labels[i];
                DropdownListItem choice = item.AddComponent<DropdownListItem>();
                choice.Index = i;
                choice.Choose = index =>
                {
                    choose(index);
                    Object.Destroy(list);
                };
            }
        }

        private static GameObject Node(string name)
        {
            GameObject node = new GameObject(name);
            node.AddComponent<RectTransform>();
            return node;
        }

        private static Transform Find(Transform parent, string name)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform found = parent.GetChild(i).name == name ? parent.GetChild(i) : Find(parent.GetChild(i), name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
