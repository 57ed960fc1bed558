// Stand-in for Unity's legacy Animation (the engine is not rebuilt): Play/PlayQueued tracked; a clip plays for its length in game time.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    public class Motion : Object
    {
        protected Motion()
        {
        }
    }

    public sealed class AnimationClip : Motion
    {
        public AnimationClip()
        {
        }

        // The clip's length is the time of its last key (set through SetCurve).
        public float length { get; private set; }
        public WrapMode wrapMode { get; set; }
    }

    // A view of one named clip of an Animation.
    public sealed class AnimationState
    {
        internal AnimationState(string name)
        {
            this.name = name;
        }

        public string name { get; set; }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        private struct Entry
        {
            public string Name;
            public AnimationClip Clip;
            public float Speed;
        }

        // Arrays are replaced, never changed in place, so a MemberwiseClone made by Instantiate never shares writes.
        private Entry[] m_Entries = new Entry[0];
        private string[] m_Queue = new string[0];
        private string m_Current;
        private float m_Start;
        private bool m_Playing;
        private AnimationClip m_Clip;

        public WrapMode wrapMode { get; set; }
        public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; if (value != null && Find(value.name) < 0) AddClip(value, value.name); } }

        public bool Play() { return m_Clip != null && Play(m_Clip.name); }

        public bool Play(string animation)
        {
            if (Find(animation) < 0) return false;
            m_Queue = new string[0];
            Begin(animation, Time.time);
            return true;
        }

        // Starts after what is playing (and already queued) has finished; starts at once when nothing plays.
        public AnimationState PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer)
        {
            if (Find(animation) < 0) return null;
            Advance();
            if (queue == QueueMode.PlayNow || !m_Playing)
            {
                m_Queue = new string[0];
                Begin(animation, Time.time);
            }
            else
            {
                string[] longer = new string[m_Queue.Length + 1];
                m_Queue.CopyTo(longer, 0);
                longer[m_Queue.Length] = animation;
                m_Queue = longer;
            }
            return new AnimationState(animation);
        }

        public AnimationClip GetClip(string name)
        {
            int index = Find(name);
            return index >= 0 ? m_Entries[index].Clip : null;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            List<Entry> entries = new List<Entry>(m_Entries);
            int index = Find(newName);
            Entry entry = new Entry { Name = newName, Clip = clip, Speed = 1f };
            if (index >= 0) entries[index] = entry; else entries.Add(entry);
            m_Entries = entries.ToArray();
        }

        public IEnumerator GetEnumerator()
        {
            List<AnimationState> states = new List<AnimationState>();
            foreach (Entry e in m_Entries) states.Add(new AnimationState(e.Name));
            return states.GetEnumerator();
        }

        private int Find(string name)
        {
            for (int i = 0; i < m_Entries.Length; i++)
            {
                if (m_Entries[i].Name == name) return i;
            }
            return -1;
        }

        private void Begin(string name, float start)
        {
            m_Current = name;
            m_Start = start;
            m_Playing = true;
        }

        // Seconds the current clip plays for; infinity when it loops or does not move.
        private float Duration(string name)
        {
            int index = Find(name);
            if (index < 0) return 0f;
            Entry e = m_Entries[index];
            WrapMode mode = e.Clip != null && e.Clip.wrapMode != WrapMode.Default ? e.Clip.wrapMode : wrapMode;
            if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever || e.Speed == 0f) return float.PositiveInfinity;
            return (e.Clip != null ? e.Clip.length : 0f) / Mathf.Abs(e.Speed);
        }

        // Ends a finished clip and starts the queued ones in turn, each when the previous one ended.
        private void Advance()
        {
            while (m_Playing && Time.time > m_Start + Duration(m_Current))
            {
                if (m_Queue.Length == 0)
                {
                    m_Playing = false;
                    break;
                }
                float end = m_Start + Duration(m_Current);
                string next = m_Queue[0];
                string[] rest = new string[m_Queue.Length - 1];
                System.Array.Copy(m_Queue, 1, rest, 0, rest.Length);
                m_Queue = rest;
                if (Find(next) >= 0) Begin(next, end);
            }
        }
    }
}
