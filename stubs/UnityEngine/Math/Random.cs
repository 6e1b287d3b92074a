// Stand-in for the engine's Random (engine not available here): random numbers from one System.Random.
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random s_Random = new System.Random();

        // A float in [0, 1], both ends included.
        public static float value
        {
            get { return (float)(s_Random.Next(0, 16777217) / 16777216.0); }
        }

        // Both ends included.
        public static float Range(float min, float max) { return min + (max - min) * value; }

        // The upper end excluded (unless min == max).
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min > max) return max + 1 + s_Random.Next(min - max);
            return s_Random.Next(min, max);
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do
                {
                    v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                }
                while (v.sqrMagnitude > 1f);
                return v;
            }
        }
    }
}
