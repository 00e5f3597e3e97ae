// Stand-in for UnityEngine.CanvasGroup (Unity UI module): holds the alpha of a group of UI elements.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}
