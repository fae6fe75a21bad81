// Stand-in for UnityEngine (Unity can't run here): Time, Random, and the frame driver that plays
// the part of Unity's player loop.
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }

        internal static void Advance(float seconds)
        {
            deltaTime = seconds;
            time += seconds;
        }
    }

    public static class Random
    {
        static System.Random s_random = new System.Random();

        public static void InitState(int seed) => s_random = new System.Random(seed);

        public static float value => (float)s_random.NextDouble();
    }

    /// <summary>
    /// Stand-in only: advances Time, runs Update on every live, enabled behaviour that is active in
    /// the hierarchy, then the invokes that fall due.
    /// </summary>
    public static class FrameDriver
    {
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            var behaviours = Object.Live.OfType<MonoBehaviour>().Where(b => b.m_awoken && b.gameObject.activeInHierarchy).ToList();
            foreach (MonoBehaviour b in behaviours)
            {
                if (b && b.enabled) b.SendMessage("Update");
            }
            foreach (MonoBehaviour b in behaviours)
            {
                if (b) b.RunInvokes();
            }
        }

        public static void Run(float seconds, float deltaTime = 0.1f)
        {
            for (int i = (int)System.Math.Round(seconds / deltaTime); i > 0; i--) Step(deltaTime);
        }
    }
}
