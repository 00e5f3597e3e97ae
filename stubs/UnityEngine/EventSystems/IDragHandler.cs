// Stand-in for UnityEngine.EventSystems.IDragHandler (Unity uGUI): what a pointer calls on the object it acts on.
namespace UnityEngine.EventSystems
{
    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
