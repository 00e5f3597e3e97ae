// Stand-in for UnityEngine.EventSystems.EventTriggerType (Unity uGUI): which event an EventTrigger entry answers.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Only some of Unity's members, with Unity's values.
    /// </summary>
    public enum EventTriggerType
    {
        PointerEnter = 0,
        PointerExit = 1,
        PointerDown = 2,
        PointerClick = 4,
        Drag = 5,
        Scroll = 7,
        BeginDrag = 13,
        EndDrag = 14
    }
}
