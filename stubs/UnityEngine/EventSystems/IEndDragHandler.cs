// Stand-in for UnityEngine.EventSystems.IEndDragHandler (Unity uGUI): what a pointer calls on the object it acts on.
namespace UnityEngine.EventSystems
{
    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
