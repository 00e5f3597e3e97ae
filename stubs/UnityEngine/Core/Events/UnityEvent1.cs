// Stand-in for UnityEngine.Events.UnityEvent<T0> (Unity engine): an event with one argument (a slider's value, a toggle's state...).
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddRuntimeCall(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveRuntimeCall(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in CallsSnapshot())
            {
                if (call is UnityAction withoutArgument)
                {
                    withoutArgument();
                }
                else
                {
                    ((UnityAction<T0>)call)(arg0);
                }
            }
        }
    }
}
