// Stand-in for UnityEngine.ColorUtility (Unity engine): the members the game calls.
namespace UnityEngine
{
    public static class ColorUtility
    {
        // "RRGGBB" in upper-case hexadecimal, as used in rich-text <color=#...> tags.
        public static string ToHtmlStringRGB(Color color)
        {
            Color32 c = color;
            return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
        }
    }
}
