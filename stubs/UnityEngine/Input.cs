// Stand-in for Unity's touch and key input (the engine is not rebuilt): one finger, played by
// UnityEngine.StandIn.Touchscreen, and the device's back button (Escape), pressed by UnityEngine.StandIn.Keys.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    /// <summary>
    /// Only four of Unity's Touch members are present; tapCount, pressure, radius, type and the
    /// rest are absent.
    /// </summary>
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// Only Escape is defined, with the same value 27 as in Unity; Unity's KeyCode lists every key
    /// and button.
    /// </summary>
    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return StandIn.Keys.IsDown(key);
        }

        public static Touch[] touches
        {
            get { return (Touch[])StandIn.Touchscreen.Current().Clone(); }
        }
    }
}

namespace UnityEngine.StandIn
{
    // The device keys the host presses: a press is down during the next frame only.
    public static class Keys
    {
        private static KeyCode? m_Pressed;
        private static int m_Frame = -1;

        public static void Press(KeyCode key)
        {
            m_Pressed = key;
            m_Frame = Time.frameCount + 1;
        }

        internal static bool IsDown(KeyCode key)
        {
            return m_Pressed == key && Time.frameCount == m_Frame;
        }

        internal static void Reset()
        {
            m_Pressed = null;
            m_Frame = -1;
        }
    }

    // The finger the host plays: each Begin/Move/End is what the touch reports on the next frame
    // of its own (one change a frame); between changes a held finger reports Stationary.
    public static class Touchscreen
    {
        private struct Change
        {
            public TouchPhase Phase;
            public Vector2 Position;
            public int Frame;
        }

        private static readonly Queue<Change> m_Changes = new Queue<Change>();
        private static Touch[] m_Touches = new Touch[0];
        private static int m_Frame = -1;
        private static int m_LastScheduled = -1;
        private static Vector2 m_Position;
        private static bool m_Down;
        private static int m_FingerId = -1;

        public static void Begin(Vector2 screenPosition)
        {
            Schedule(TouchPhase.Began, screenPosition);
        }

        public static void Move(Vector2 screenPosition)
        {
            Schedule(TouchPhase.Moved, screenPosition);
        }

        public static void End()
        {
            Schedule(TouchPhase.Ended, Vector2.zero);
        }

        private static void Schedule(TouchPhase phase, Vector2 position)
        {
            Sync();
            int frame = Mathf.Max(Time.frameCount + 1, m_LastScheduled + 1);
            m_LastScheduled = frame;
            m_Changes.Enqueue(new Change { Phase = phase, Position = position, Frame = frame });
        }

        // The touches of the current frame.
        internal static Touch[] Current()
        {
            Sync();
            return m_Touches;
        }

        private static void Sync()
        {
            int frame = Time.frameCount;

            // Player.Reset puts the frame count back: the finger is lifted and forgotten.
            if (frame < m_Frame)
            {
                m_Changes.Clear();
                m_Touches = new Touch[0];
                m_Down = false;
                m_LastScheduled = -1;
            }

            while (m_Frame < frame)
            {
                m_Frame++;
                Step(m_Frame);
            }

            m_Frame = frame;
        }

        private static void Step(int frame)
        {
            if (m_Changes.Count > 0 && m_Changes.Peek().Frame <= frame)
            {
                Change change = m_Changes.Dequeue();

                switch (change.Phase)
                {
                    case TouchPhase.Began:
                        m_FingerId++;
                        m_Down = true;
                        m_Position = change.Position;
                        m_Touches = new[] { new Touch { fingerId = m_FingerId, position = m_Position, deltaPosition = Vector2.zero, phase = TouchPhase.Began } };
                        return;
                    case TouchPhase.Moved:
                        if (m_Down)
                        {
                            Vector2 delta = change.Position - m_Position;
                            m_Position = change.Position;
                            m_Touches = new[] { new Touch { fingerId = m_FingerId, position = m_Position, deltaPosition = delta, phase = TouchPhase.Moved } };
                            return;
                        }
                        break;
                    case TouchPhase.Ended:
                        if (m_Down)
                        {
                            m_Down = false;
                            m_Touches = new[] { new Touch { fingerId = m_FingerId, position = m_Position, deltaPosition = Vector2.zero, phase = TouchPhase.Ended } };
                            return;
                        }
                        break;
                }
            }

            m_Touches = m_Down
                ? new[] { new Touch { fingerId = m_FingerId, position = m_Position, deltaPosition = Vector2.zero, phase = TouchPhase.Stationary } }
                : new Touch[0];
        }
    }
}
