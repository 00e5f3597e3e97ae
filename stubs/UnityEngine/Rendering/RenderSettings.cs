// Stand-in for UnityEngine.RenderSettings (Unity engine): the scene's fog and ambient values, held.
namespace UnityEngine
{
    public static class RenderSettings
    {
        /// <summary>
        /// The stub keeps one static set of values for every scene, while in Unity each scene
        /// carries its own settings.
        /// </summary>
        public static bool fog { get; set; }

        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);

        public static float fogStartDistance { get; set; }

        public static float fogEndDistance { get; set; } = 300f;

        public static Color ambientSkyColor { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1f);

        public static Color ambientEquatorColor { get; set; } = new Color(0.114f, 0.125f, 0.133f, 1f);

        public static Color ambientGroundColor { get; set; } = new Color(0.047f, 0.043f, 0.035f, 1f);

        public static float reflectionIntensity { get; set; } = 1f;
    }
}
