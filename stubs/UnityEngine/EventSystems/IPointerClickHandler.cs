// Stand-in for UnityEngine.EventSystems.IPointerClickHandler (Unity uGUI): what a pointer calls on the object it acts on.
namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
