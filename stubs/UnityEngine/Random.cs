// Stand-in for UnityEngine.Random (Unity engine).
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random s_pobjRandom = new System.Random();

        public static int Range(int min, int max)
        {
            return max > min ? s_pobjRandom.Next(min, max) : min;
        }

        public static float Range(float min, float max)
        {
            // Never returns max, though Unity's float Range can.
            return min + (float)s_pobjRandom.NextDouble() * (max - min);
        }
    }
}
