// Stand-in for UnityEngine's Random: a static xorshift128 generator whose full state can be saved
// and restored; InitState(seed) fills the state deterministically from the seed.
using System;

namespace UnityEngine
{
    public static class Random
    {
        [Serializable]
        public struct State
        {
            // Field names as Unity's serialized state.
            public int s0;
            public int s1;
            public int s2;
            public int s3;
        }

        // Unity seeds randomly at start; so does the stand-in, until InitState is called.
        private static State _state = Seeded(Environment.TickCount);

        public static State state
        {
            get => _state;
            set => _state = value;
        }

        public static void InitState(int seed)
        {
            _state = Seeded(seed);
        }

        // Fills the four words with an LCG over the seed (never all zero).
        private static State Seeded(int seed)
        {
            uint a = (uint)seed;
            uint b = a * 1812433253u + 1u;
            uint c = b * 1812433253u + 1u;
            uint d = c * 1812433253u + 1u;
            return new State { s0 = (int)a, s1 = (int)b, s2 = (int)c, s3 = (int)d };
        }

        private static uint NextUInt()
        {
            uint x = (uint)_state.s0;
            uint w = (uint)_state.s3;
            uint t = x ^ (x << 11);
            _state.s0 = _state.s1;
            _state.s1 = _state.s2;
            _state.s2 = _state.s3;
            w = w ^ (w >> 19) ^ t ^ (t >> 8);
            _state.s3 = (int)w;
            return w;
        }

        // In [0, 1], both ends included.
        public static float value => (NextUInt() & 0x7FFFFFu) / 8388607f;

        // Both ends included.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        // max excluded; min when max <= min.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive)
            {
                return minInclusive;
            }
            long span = (long)maxExclusive - minInclusive;
            return (int)(minInclusive + (long)(NextUInt() % (ulong)span));
        }
    }
}
