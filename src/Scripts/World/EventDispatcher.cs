using UnityEngine;
using UnityEngine.Events;

namespace SpaceCraft
{
    // Raises one of its events according to a state reported to it (e.g. an inventory becoming full or not).
    public class EventDispatcher : MonoBehaviour
    {
        public UnityEvent onEventTrue = new UnityEvent();
        public UnityEvent onEventFalse = new UnityEvent();

        public void TriggerEvent(bool state)
        {
            if (state)
            {
                onEventTrue?.Invoke();
            }
            else
            {
                onEventFalse?.Invoke();
            }
        }
    }
}
