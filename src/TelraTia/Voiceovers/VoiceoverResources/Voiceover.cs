using UnityEngine;

namespace TelraTia.Voiceovers.VoiceoverResources
{
    /// <summary>
    /// A single voiceover; its own clip, when set, is played instead of the clip found by name.
    /// </summary>
    public class Voiceover : VoiceoverResource
    {
        [SerializeField] protected AudioClip m_AudioClip;

        public override AudioClip AudioClip
        {
            get { return m_AudioClip != null ? m_AudioClip : base.AudioClip; }
        }
    }
}
