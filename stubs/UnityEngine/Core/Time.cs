// Stand-in for Unity's Time (the engine is not rebuilt): simulated clock advanced by the player loop.
namespace UnityEngine
{
    public static class Time
    {
        // Kept in double so that long runs do not drift; Unity exposes floats.
        internal static double m_Time;
        internal static double m_UnscaledTime;
        internal static float m_DeltaTime;
        internal static float m_UnscaledDeltaTime;
        internal static int m_FrameCount;
        private static float m_TimeScale = 1f;

        public static float time
        {
            get { return (float)m_Time; }
        }

        public static float deltaTime
        {
            get { return m_DeltaTime; }
        }

        public static float unscaledTime
        {
            get { return (float)m_UnscaledTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return m_UnscaledDeltaTime; }
        }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static int frameCount
        {
            get { return m_FrameCount; }
        }

        public static float timeScale
        {
            get { return m_TimeScale; }
            set
            {
                if (value < 0f)
                {
                    Debug.LogError("Time.timeScale is out of range. The value cannot be negative.");
                    return;
                }

                m_TimeScale = value;
            }
        }

        internal static void Advance(float dt)
        {
            m_UnscaledDeltaTime = dt;
            // Unity caps deltaTime at Time.maximumDeltaTime, but here dt is used exactly as
            // passed, however large.
            m_DeltaTime = dt * m_TimeScale;
            m_UnscaledTime += dt;
            m_Time += m_DeltaTime;
            m_FrameCount++;
        }

        internal static void Reset()
        {
            m_Time = 0;
            m_UnscaledTime = 0;
            m_DeltaTime = 0f;
            m_UnscaledDeltaTime = 0f;
            m_FrameCount = 0;
            m_TimeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
