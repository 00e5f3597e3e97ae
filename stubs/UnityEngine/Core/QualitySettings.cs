// Stand-in for UnityEngine.QualitySettings (Unity engine): the current quality level, held (nothing is rendered).
namespace UnityEngine
{
    public static class QualitySettings
    {
        private static int _qualityLevel;

        public static int GetQualityLevel()
        {
            return _qualityLevel;
        }
    }
}
