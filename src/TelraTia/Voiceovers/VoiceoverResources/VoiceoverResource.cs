using UnityEngine;

namespace TelraTia.Voiceovers.VoiceoverResources
{
    /// <summary>
    /// A voiceover asset: how it is played (delay before, pause after, priority, whether it may cut
    /// in or wait its turn, how long it stays silent after playing); its audio is the clip of the
    /// same name in the player's language.
    /// </summary>
    public class VoiceoverResource : ScriptableObject
    {
        public enum ePriority
        {
            LOW,
            MEDIUM,
            HIGH
        }

        private const string AUDIO_PATH_FORMAT = "Audio/Voiceovers/{0}/{1}";

        [SerializeField] protected float m_DelayDuration;
        [SerializeField] protected float m_PostPlaybackDelayDuration;
        [SerializeField] protected float m_DisableDuration;
        [SerializeField] protected bool m_IsForced;
        [SerializeField] protected bool m_IsQueueable = true;
        [SerializeField] protected ePriority m_Priority = ePriority.MEDIUM;

        /// <summary>
        /// Seconds between the request and the start of the audio.
        /// </summary>
        public float DelayDuration
        {
            get { return m_DelayDuration; }
        }

        /// <summary>
        /// Seconds of silence after the audio before the voiceover counts as done.
        /// </summary>
        public float PostPlaybackDelayDuration
        {
            get { return m_PostPlaybackDelayDuration; }
        }

        /// <summary>
        /// Seconds after it is done during which this voiceover does not play again.
        /// </summary>
        public float DisableDuration
        {
            get { return m_DisableDuration; }
        }

        /// <summary>
        /// A forced voiceover cuts in on whatever is playing.
        /// </summary>
        public bool IsForced
        {
            get { return m_IsForced; }
        }

        /// <summary>
        /// A queueable voiceover waits for the one playing; otherwise it is dropped.
        /// </summary>
        public bool IsQueueable
        {
            get { return m_IsQueueable; }
        }

        /// <summary>
        /// A higher priority cuts in on a lower one and goes first in the queue.
        /// </summary>
        public ePriority Priority
        {
            get { return m_Priority; }
        }

        public virtual AudioClip AudioClip
        {
            get { return Resources.Load<AudioClip>(string.Format(AUDIO_PATH_FORMAT, Application.systemLanguage, name)); }
        }
    }
}
