// Stand-in for UnityEngine.Random (Unity engine): the members the game calls.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _generator = System.Random.Shared;

        // Seeds the draws: the same seed gives the same sequence.
        public static void InitState(int seed)
        {
            // A seed gives a repeatable sequence here, but not the one Unity gives for the same
            // seed, since Unity does not draw from System.Random.
            _generator = new System.Random(seed);
        }

        // A float in [0, 1], both ends included.
        public static float value => (float)(_generator.Next(0, 0x1000000 + 1) / (double)0x1000000);

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = _generator.NextDouble() * Math.PI * 2.0;
                double radius = Math.Sqrt(_generator.NextDouble());
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }

        // A rotation drawn evenly over all rotations.
        public static Quaternion rotation
        {
            get
            {
                double u1 = _generator.NextDouble();
                double u2 = _generator.NextDouble() * Math.PI * 2.0;
                double u3 = _generator.NextDouble() * Math.PI * 2.0;
                double a = Math.Sqrt(1.0 - u1);
                double b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }

        // A float in [minInclusive, maxInclusive].
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        // An int in [minInclusive, maxExclusive); min when both are equal, and in (max, min] when they are swapped.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive == minInclusive)
            {
                return minInclusive;
            }
            if (maxExclusive < minInclusive)
            {
                return (int)(maxExclusive + 1L + (long)(_generator.NextDouble() * ((long)minInclusive - maxExclusive)));
            }
            return _generator.Next(minInclusive, maxExclusive);
        }

        // A colour of random hue, saturation and value, opaque.
        public static Color ColorHSV()
        {
            float h = value;
            float s = value;
            float v = value;
            float sector = h * 6f;
            int i = (int)Math.Floor(sector) % 6;
            float f = sector - (float)Math.Floor(sector);
            float p = v * (1f - s);
            float q = v * (1f - s * f);
            float t = v * (1f - s * (1f - f));
            switch (i)
            {
                case 0: return new Color(v, t, p, 1f);
                case 1: return new Color(q, v, p, 1f);
                case 2: return new Color(p, v, t, 1f);
                case 3: return new Color(p, q, v, 1f);
                case 4: return new Color(t, p, v, 1f);
                default: return new Color(v, p, q, 1f);
            }
        }
    }
}
