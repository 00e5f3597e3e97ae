/*
 * Shows the shared group info panel beside this element while the pointer is over it, and hides it
 * on exit or on destruction. One GroupInfosDisplayer, fetched on the first setup, is shared by all
 * instances through a static field. A null group leaves the element with no hover behaviour and no
 * hover sound.
 */
namespace SpaceCraft
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class EventHoverShowGroup : MonoBehaviour
    {
        static GroupInfosDisplayer _groupInfosDisplayer;
        Canvas _parentCanvas;
        GroupInfosDisplayerBlocksSwitches _blocksSwitches;
        Group _associatedGroup;
        Vector2 _positionOffset;
        WorldObject _associatedWo;
        
        public void SetHoverGroupEvent(Group group, GroupInfosDisplayerBlocksSwitches blocksSwitches, Vector2 positionOffset = default, WorldObject worldObject = null)
        {
            if (group == null)
                return;
            _associatedGroup = group;
            _positionOffset = positionOffset;
            if (_groupInfosDisplayer == null)
                _groupInfosDisplayer = Managers.GetManager<DisplayersHandler>().GetGroupInfosDisplayer();
            _blocksSwitches = blocksSwitches;
            EventsHelpers.AddTriggerEvent (gameObject, EventTriggerType.PointerEnter, OnImageHovered, group, worldObject);
            EventsHelpers.AddTriggerEvent (gameObject, EventTriggerType.PointerExit, OnImageHoveredOut);
            _associatedWo = worldObject;
            gameObject.AddComponent<EventAudio>().SetUiHoverAudio();
        }

        public void OnImageHovered(EventTriggerCallbackData eventTriggerCallbackData = null)
        {
            if (_parentCanvas == null)
                _parentCanvas = GetComponentInParent<Canvas>();
            Rect rect = _groupInfosDisplayer.GetComponent<RectTransform>().rect;
            // The element's world position is converted as a vector into the panel's local space,
            // then shifted by half the panel size, a fixed (250,-125) and the caller's offset. For
            // example, position (400,300) with a 500x200 panel gives (150,200), which becomes
            // (400,75) with no extra offset.
            Vector3 pos = _groupInfosDisplayer.transform.InverseTransformVector(gameObject.transform.position);
            Vector2 positionOffset = new Vector2(pos.x, pos.y) - (new Vector2(rect.width, rect.height) * .5f);
            positionOffset += new Vector2(250, -125) + _positionOffset;
            if (_associatedGroup != null)
                _groupInfosDisplayer.Show(positionOffset, _associatedGroup, _blocksSwitches, eventTriggerCallbackData == null ? _associatedWo : eventTriggerCallbackData.worldObject);
        }

        public void OnImageHoveredOut(EventTriggerCallbackData eventTriggerCallbackData = null)
        {
            _groupInfosDisplayer.Hide();
        }

        void OnDestroy()
        {
            _groupInfosDisplayer.Hide();
        }
    }
}
