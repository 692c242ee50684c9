// Stand-in for Unity's UnityEngine.Random: one shared, seedable generator.
namespace UnityEngine
{
    public static class Random
    {
        static readonly object gate = new object();
        static System.Random generator = new System.Random();

        public static void InitState(int seed)
        {
            lock (gate) generator = new System.Random(seed);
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
    }
}
