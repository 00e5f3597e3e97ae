// Stand-in for UnityEngine.EventSystems.IPointerDownHandler (Unity uGUI): what a pointer calls on the object it acts on.
namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}
