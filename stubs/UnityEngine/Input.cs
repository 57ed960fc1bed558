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

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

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
        private static KeyCode? s_Pressed;
        private static int s_Frame = -1;

        public static void Press(KeyCode key)
        {
            s_Pressed = key;
            s_Frame = Time.frameCount + 1;
        }

        internal static bool IsDown(KeyCode key)
        {
            return s_Pressed == key && Time.frameCount == s_Frame;
        }

        internal static void Reset()
        {
            s_Pressed = null;
            s_Frame = -1;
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

        private static readonly Queue<Change> s_Changes = new Queue<Change>();
        private static Touch[] s_Touches = new Touch[0];
        private static int s_Frame = -1;
        private static int s_LastScheduled = -1;
        private static Vector2 s_Position;
        private static bool s_Down;
        private static int s_FingerId = -1;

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
            int frame = Mathf.Max(Time.frameCount + 1, s_LastScheduled + 1);
            s_LastScheduled = frame;
            s_Changes.Enqueue(new Change { Phase = phase, Position = position, Frame = frame });
        }

        // The touches of the current frame.
        internal static Touch[] Current()
        {
            Sync();
            return s_Touches;
        }

        private static void Sync()
        {
            int frame = Time.frameCount;

            // Player.Reset puts the frame count back: the finger is lifted and forgotten.
            if (frame < s_Frame)
            {
                s_Changes.Clear();
                s_Touches = new Touch[0];
                s_Down = false;
                s_LastScheduled = -1;
            }

            while (s_Frame < frame)
            {
                s_Frame++;
                Step(s_Frame);
            }

            s_Frame = frame;
        }

        private static void Step(int frame)
        {
            if (s_Changes.Count > 0 && s_Changes.Peek().Frame <= frame)
            {
                Change change = s_Changes.Dequeue();

                switch (change.Phase)
                {
                    case TouchPhase.Began:
                        s_FingerId++;
                        s_Down = true;
                        s_Position = change.Position;
                        s_Touches = new[] { new Touch { fingerId = s_FingerId, position = s_Position, deltaPosition = Vector2.zero, phase = TouchPhase.Began } };
                        return;
                    case TouchPhase.Moved:
                        if (s_Down)
                        {
                            Vector2 delta = change.Position - s_Position;
                            s_Position = change.Position;
                            s_Touches = new[] { new Touch { fingerId = s_FingerId, position = s_Position, deltaPosition = delta, phase = TouchPhase.Moved } };
                            return;
                        }
                        break;
                    case TouchPhase.Ended:
                        if (s_Down)
                        {
                            s_Down = false;
                            s_Touches = new[] { new Touch { fingerId = s_FingerId, position = s_Position, deltaPosition = Vector2.zero, phase = TouchPhase.Ended } };
                            return;
                        }
                        break;
                }
            }

            s_Touches = s_Down
                ? new[] { new Touch { fingerId = s_FingerId, position = s_Position, deltaPosition = Vector2.zero, phase = TouchPhase.Stationary } }
                : new Touch[0];
        }
    }
}
