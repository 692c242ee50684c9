// Stand-in for Unity's UnityEngine.Random: one shared, seedable generator.
using System;

namespace UnityEngine
{
    public static class Random
    {
        /// <summary>
        /// Every call takes this lock, so any thread may use the generator, whereas Unity's Random
        /// accepts calls only from the main thread.
        /// </summary>
        static readonly object gate = new object();
        static System.Random generator = new System.Random();
        static int currentSeed = Environment.TickCount;

        /// <summary>
        /// The seed goes to System.Random, so a given seed yields a different sequence than Unity's
        /// generator gives.
        /// </summary>
        public static void InitState(int seed)
        {
            lock (gate) { currentSeed = seed; generator = new System.Random(seed); }
        }

        public static int seed
        {
            get { lock (gate) return currentSeed; }
            set => InitState(value);
        }

        public static int Range(int min, int max)
        {
            lock (gate)
            {
                if (min == max) return min;
                return min < max ? generator.Next(min, max) : generator.Next(max + 1, min + 1);
            }
        }

        public static float Range(float min, float max) => min + (max - min) * value;

        public static float value
        {
            get { lock (gate) return generator.Next(0, 0x1000001) / (float)0x1000000; }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    var p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f) return p;
                }
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f) return p;
                }
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = insideUnitSphere;
                    if (p.sqrMagnitude > 1e-6f) return p.normalized;
                }
            }
        }
    }
}
