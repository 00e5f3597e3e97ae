// Stand-in for UnityEngine.EventSystems.PointerEventData (Unity uGUI): the data a pointer (mouse) sends with its events.
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public InputButton button { get; set; }

        public Vector2 scrollDelta { get; set; }
    }
}
