// Host API of the stand-in engine (no Unity counterpart): wires an event's persistent calls, as the Unity editor does in a scene or prefab.
using System;
using UnityEngine.Events;

namespace UnityEngine.StandIn
{
    /// <summary>
    /// Persistent calls count in <c>GetPersistentEventCount</c>, survive <c>RemoveAllListeners</c>, run before runtime
    /// listeners, and are copied by Instantiate (a call on an object of the copied hierarchy goes to its clone).
    /// </summary>
    public static class PersistentCalls
    {
        public static void Add(UnityEvent unityEvent, UnityAction call)
        {
            unityEvent.AddPersistentCall(call ?? throw new ArgumentNullException(nameof(call)));
        }

        public static void Add<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call)
        {
            unityEvent.AddPersistentCall(call ?? throw new ArgumentNullException(nameof(call)));
        }

        // A call that takes no argument, as the editor can set on an event with one (the event's value is not passed on).
        public static void Add<T0>(UnityEvent<T0> unityEvent, UnityAction call)
        {
            unityEvent.AddPersistentCall(call ?? throw new ArgumentNullException(nameof(call)));
        }
    }
}
