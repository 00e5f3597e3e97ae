// Stand-in for UnityEngine.GUIUtility (Unity engine): the clipboard, held in memory (no system clipboard here).
namespace UnityEngine
{
    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = string.Empty;
    }
}
