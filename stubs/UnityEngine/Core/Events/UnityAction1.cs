// Stand-in for UnityEngine.Events.UnityAction<T0> (Unity engine): a callback with one argument.
namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);
}
