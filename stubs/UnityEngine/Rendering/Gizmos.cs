// Stand-in for UnityEngine.Gizmos (Unity engine): editor drawing; there is no editor view, so nothing is drawn.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

        /// <summary>
        /// Draws nothing here, while Unity draws a wireframe box in the Scene view.
        /// </summary>
        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }
}
