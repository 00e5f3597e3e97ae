// Stand-in for an item of the list a clicked drop-down shows (see DropdownList): a click chooses its option.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    internal class DropdownListItem : MonoBehaviour, IPointerClickHandler
    {
        internal int Index { get; set; }
        internal Action<int> Choose { get; set; }

        public void OnPointerClick(PointerEventData eventData)
        {
            Choose?.Invoke(Index);
        }
    }
}
