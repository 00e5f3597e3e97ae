// Stand-in for the namespace UnityEngine.UIElements (Unity UI Toolkit): two game files import it without using a type of it.
namespace UnityEngine.UIElements
{
    public class VisualElement
    {
    }
}
