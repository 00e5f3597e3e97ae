// Stand-in for UnityEngine.EventSystems.BaseEventData (Unity uGUI): the data sent with a UI event.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }
}
