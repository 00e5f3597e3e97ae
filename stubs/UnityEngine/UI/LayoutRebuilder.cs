// Stand-in for UnityEngine.UI.LayoutRebuilder (Unity uGUI): there is no screen layout, so a rebuild lays nothing out.
namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
