// Stand-in for Unity.Mathematics.Random (Unity Mathematics package): a seeded xorshift generator, the members the game calls.
using System;

namespace Unity.Mathematics
{
    public struct Random
    {
        // Used in place of a zero seed, on which a xorshift generator would only ever give zero.
        private const uint ZeroSeedReplacement = 0x9E3779B9u;

        public uint state;

        public Random(uint seed)
        {
            state = seed == 0 ? ZeroSeedReplacement : seed;
            NextState();
        }

        // A generator for the index-th element of a parallel loop: the index is hashed so that neighbours differ.
        public static Random CreateFromIndex(uint index)
        {
            uint h = index + 0x7F4A7C15u;
            h ^= h >> 16;
            h *= 0x7FEB352Du;
            h ^= h >> 15;
            h *= 0x846CA68Bu;
            h ^= h >> 16;
            return new Random(h);
        }

        public void InitState(uint seed = 0x6E624EB7u)
        {
            state = seed == 0 ? ZeroSeedReplacement : seed;
            NextState();
        }

        // An int in [0, max).
        public int NextInt(int max)
        {
            if (max <= 0)
            {
                return 0;
            }
            return (int)(((ulong)NextState() * (ulong)max) >> 32);
        }

        // An int in [min, max); min when the range is empty.
        public int NextInt(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            ulong range = (ulong)((long)max - min);
            return (int)(min + (long)(((ulong)NextState() * range) >> 32));
        }

        // A float in [0, 1).
        public float NextFloat()
        {
            return (NextState() >> 8) * (1f / 16777216f);
        }

        // A float in [0, max).
        public float NextFloat(float max)
        {
            return NextFloat() * max;
        }

        // A float in [min, max).
        public float NextFloat(float min, float max)
        {
            return min + NextFloat() * (max - min);
        }

        // A point of the box [min, max) on each axis.
        public float3 NextFloat3(float3 min, float3 max)
        {
            float x = NextFloat(min.x, max.x);
            float y = NextFloat(min.y, max.y);
            float z = NextFloat(min.z, max.z);
            return new float3(x, y, z);
        }

        // A unit-length 2D direction, evenly spread over the circle.
        public float2 NextFloat2Direction()
        {
            double angle = NextFloat() * 2.0 * Math.PI;
            return new float2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        // Marsaglia's xorshift32 step; returns the state before the step.
        private uint NextState()
        {
            uint current = state;
            uint s = state;
            s ^= s << 13;
            s ^= s >> 17;
            s ^= s << 5;
            state = s;
            return current;
        }
    }
}
