// Stand-in for UnityEngine.TextAnchor (Unity engine): where text or a layout's children are aligned.
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1
    }
}
