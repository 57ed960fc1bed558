// Stand-in for Unity's audio (the engine is not rebuilt): nothing is heard; play state follows the clip length in real (unscaled) time.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private AudioClip()
        {
        }

        /// <summary>
        /// Nothing in this class sets samples, so length stays 0 here, whereas a Unity clip's
        /// length comes from its audio data.
        /// </summary>
        public int samples { get; private set; }
        public int frequency { get; private set; } = 44100;
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
    }

    public sealed class AudioSource : Behaviour
    {
        private bool m_Playing;
        private bool m_Paused;
        private float m_Start;        // unscaled time at which the clip's position 0 was (or will be) played
        private float m_PausedAt;     // clip position when paused
        private int m_PlayFrame = -1;
        private float m_OneShotEnd = float.NegativeInfinity;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerPause { get; set; }

        private static float Now { get { return Time.unscaledTime; } }
        /// <summary>
        /// Negative pitch counts as positive and near-zero pitch is floored, so the position always
        /// moves forward; Unity plays a clip backwards at negative pitch.
        /// </summary>
        private float Pitch { get { return Mathf.Abs(pitch) > 0.0001f ? Mathf.Abs(pitch) : 0.0001f; } }
        private float Length { get { return clip != null ? clip.length : 0f; } }

        // Playing until the clip's end (never, when looping); true in the frame Play was called, as in Unity.
        public bool isPlaying
        {
            get
            {
                if (Now < m_OneShotEnd) return true;
                if (!m_Playing || m_Paused || clip == null) return false;
                if (loop || Time.frameCount == m_PlayFrame) return true;
                if ((Now - m_Start) * Pitch < Length) return true;
                m_Playing = false;
                return false;
            }
        }

        // Position in the clip, in seconds.
        public float time
        {
            get
            {
                if (m_Paused) return m_PausedAt;
                if (!m_Playing) return 0f;
                float t = Mathf.Max(0f, (Now - m_Start) * Pitch);
                if (loop && Length > 0f) return t % Length;
                return Mathf.Min(t, Length);
            }
            set
            {
                m_Start = Now - value / Pitch;
                m_PausedAt = value;
            }
        }

        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delay)
        {
            m_Playing = true;
            m_Paused = false;
            m_Start = Now + delay;
            m_PlayFrame = Time.frameCount;
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            // volumeScale is ignored in this stub; Unity scales the one-shot's volume by it.
            if (clip == null) return;
            m_OneShotEnd = Mathf.Max(m_OneShotEnd, Now + clip.length / Pitch);
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_OneShotEnd = float.NegativeInfinity;
        }

        public void Pause()
        {
            if (!isPlaying || m_Paused) return;
            m_PausedAt = time;
            m_Paused = true;
        }

        public void UnPause()
        {
            if (!m_Paused) return;
            m_Paused = false;
            m_Start = Now - m_PausedAt / Pitch;
        }
    }
}
