using System.Diagnostics;
using UnityEngine;

namespace SpaceCraft
{
    // Lowers costly values (distances, counts, update rates) when the graphics quality level is low,
    // and times blocks of code for the log.
    public static class Performances
    {
        // Percentages of reduction at the lowest quality level.
        public enum ReduceRatio
        {
            High = 50
        }

        // Quality level at which nothing is reduced; each level below it reduces a share of the full percentage.
        private const int _highestQualityLevel = 4;

        private static readonly Stopwatch _stopwatch = new Stopwatch();

        // start: begins timing; otherwise logs the time since the start under the label.
        public static void ExecutionTime(bool start, string label)
        {
            if (start)
            {
                _stopwatch.Restart();
                return;
            }
            _stopwatch.Stop();
            UnityEngine.Debug.Log(label + " : " + _stopwatch.ElapsedMilliseconds + " ms");
        }

        // The value lowered by up to percentage % (raised when negative), depending on the quality level.
        public static float ReduceFloatAccordingToLevel(float value, int percentage = (int)ReduceRatio.High)
        {
            return value * (1f - GetReductionFactor(percentage));
        }

        public static float ReduceFloatAccordingToLevel(float value, ReduceRatio ratio)
        {
            return ReduceFloatAccordingToLevel(value, (int)ratio);
        }

        // As ReduceFloatAccordingToLevel, rounded, and never brought below minimum (nor raised up to it).
        public static int ReduceIntAccordingToLevel(int value, int percentage, int minimum = 0)
        {
            int reduced = Mathf.RoundToInt(value * (1f - GetReductionFactor(percentage)));
            return Mathf.Max(reduced, Mathf.Min(value, minimum));
        }

        private static float GetReductionFactor(int percentage)
        {
            int level = Mathf.Clamp(QualitySettings.GetQualityLevel(), 0, _highestQualityLevel);
            float lowness = (_highestQualityLevel - level) / (float)_highestQualityLevel;
            return percentage / 100f * lowness;
        }
    }
}
