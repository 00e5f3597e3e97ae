// Stand-in for the list that Unity's Dropdown and TMP_Dropdown show when clicked (made from their template): a
// "Dropdown List" child holding an "ItemN" object showing each choice; clicking an item chooses it and closes the list.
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
            GameObject list = new GameObject(ListName);
            list.AddComponent<RectTransform>();
            list.transform.SetParent(dropdown.transform, false);
            for (int i = 0; i < labels.Count; i++)
            {
                GameObject item = new GameObject("Item" + i);
                item.AddComponent<RectTransform>();
                item.transform.SetParent(list.transform, false);
                item.AddComponent<TextMeshProUGUI>().text = labels[i];
                DropdownListItem choice = item.AddComponent<DropdownListItem>();
                choice.Index = i;
                choice.Choose = index =>
                {
                    choose(index);
                    Object.Destroy(list);
                };
            }
        }
    }
}
