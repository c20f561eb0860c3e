// Stand-in for the Unity engine: Random, one seeded generator of its own (same seed, same course).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random(0);
        static int seedValue;

        /// Setting the seed restarts the generator.
        public static int seed
        {
            internal get => seedValue;
            set { seedValue = value; rng = new System.Random(value); }
        }

        public static float value => (float)rng.NextDouble();

        public static float Range(float min, float max) => min + (max - min) * value;

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = new Vector3(value * 2f - 1f, value * 2f - 1f, value * 2f - 1f);
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }
    }
}
