// Stand-in for UnityEngine.Events.UnityAction (Unity engine): a callback with no argument.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
