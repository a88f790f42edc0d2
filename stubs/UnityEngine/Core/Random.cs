// Stand-in for Unity 4's UnityEngine.Random (engine not available here): xorshift128 generator, seeded the same on every run.
using System;

namespace UnityEngine
{
    public static class Random
    {
        const int DefaultSeed = 12345;
        static uint s_X, s_Y, s_Z, s_W;
        static int s_Seed;

        internal static void ResetStatics() { seed = DefaultSeed; }
        /// <summary>
        /// This stub starts the generator from a fixed seed, so each run, and each ResetStatics,
        /// gives the same sequence; Unity seeds it from a varying value at startup instead.
        /// </summary>
        static Random() { seed = DefaultSeed; }

        public static int seed
        {
            get { return s_Seed; }
            set
            {
                s_Seed = value;
                s_X = (uint)value; s_Y = s_X * 1812433253u + 1u; s_Z = s_Y * 1812433253u + 1u; s_W = s_Z * 1812433253u + 1u;
            }
        }

        static uint Next()
        {
            uint t = s_X ^ (s_X << 11);
            s_X = s_Y; s_Y = s_Z; s_Z = s_W;
            return s_W = s_W ^ (s_W >> 19) ^ t ^ (t >> 8);
        }

        // In [0, 1], both ends included.
        public static float value { get { return (Next() & 0x7FFFFF) / (float)0x7FFFFF; } }

        public static float Range(float min, float max) { return min + (max - min) * value; }
        // In [min, max): max excluded; min when equal.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            long span = (long)max - min;
            if (span > 0) return (int)(min + (long)(Next() % (ulong)span));
            return (int)(min - (long)(Next() % (ulong)(-span)));
        }

        public static Vector3 insideUnitSphere
        {
            get { while (true) { Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); if (v.sqrMagnitude <= 1f) return v; } }
        }
        public static Vector3 onUnitSphere
        {
            get { while (true) { Vector3 v = insideUnitSphere; float m = v.magnitude; if (m > 1e-4f) return v / m; } }
        }
        public static Quaternion rotation { get { return rotationUniform; } }
        public static Quaternion rotationUniform
        {
            get
            {
                float u1 = value, u2 = value * 2f * (float)Math.PI, u3 = value * 2f * (float)Math.PI;
                float a = (float)Math.Sqrt(1f - u1), b = (float)Math.Sqrt(u1);
                return new Quaternion(a * (float)Math.Sin(u2), a * (float)Math.Cos(u2), b * (float)Math.Sin(u3), b * (float)Math.Cos(u3));
            }
        }
    }
}
