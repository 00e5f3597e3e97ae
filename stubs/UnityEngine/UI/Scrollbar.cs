// Stand-in for UnityEngine.UI.Scrollbar (Unity uGUI): the game only checks that an object has one.
namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
    }
}
