// Stand-in for UnityEngine.EventSystems.IBeginDragHandler (Unity uGUI): what a pointer calls on the object it acts on.
namespace UnityEngine.EventSystems
{
    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }
}
