using System.Collections.Generic;
using UnityEngine;

namespace TelraTia.LandanoAnimations
{
    /// <summary>
    /// Plays named clips over the Landano sprites below it, the first clip by itself on Start
    /// when PlayAutomatically is set; a clip it does not hold plays as nothing.
    /// </summary>
    public class LandanoAnimator : MonoBehaviour
    {
        [SerializeField] private List<AnimationClip> m_Clips = new List<AnimationClip>();
        [SerializeField] private bool m_PlayAutomatically = true;

        private AnimationClip m_CurrentClip;

        public bool PlayAutomatically
        {
            get { return m_PlayAutomatically; }
            set { m_PlayAutomatically = value; }
        }

        private void Start()
        {
            if (m_PlayAutomatically && m_CurrentClip == null && m_Clips.Count > 0 && m_Clips[0] != null)
            {
                Play(m_Clips[0].name);
            }
        }

        public void Play(string clipName)
        {
            m_CurrentClip = FindClip(clipName);
        }

        /// <summary>
        /// Length of the named clip in seconds; 0 when there is no such clip.
        /// </summary>
        public float GetAnimationClipLength(string clipName)
        {
            AnimationClip clip = FindClip(clipName);
            return clip != null ? clip.length : 0f;
        }

        private AnimationClip FindClip(string clipName)
        {
            return m_Clips.Find(clip => clip != null && clip.name == clipName);
        }
    }
}
