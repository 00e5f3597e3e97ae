// Stand-in for UnityEngine.Canvas (Unity UI module): the root of a UI; nothing is drawn.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
    }
}
