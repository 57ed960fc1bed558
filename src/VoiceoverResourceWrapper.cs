/*
 * Builds a Voiceover copy of a VoiceoverResource in which each of six playback settings can be
 * overridden. Clone copies the name, then for each setting uses the supplied value when one is
 * given and falls back to the original's value otherwise.
 */
using UnityEngine;
using TelraTia.Voiceovers.VoiceoverResources;

public class VoiceoverResourceWrapper : Voiceover
{
    /// <summary>
    /// Passing only some arguments, for example delayDuration: 2, gives a 2-second delay while
    /// every other setting matches original; original must not be null, because its name is read
    /// first.
    /// </summary>
    public void Clone (VoiceoverResource original, float? delayDuration = null, float? postDelay = null, float? disableDuration = null, bool? isForced = null, bool? isQueueable = null, VoiceoverResource.ePriority? priority = null)
    {
        name = original.name;
        if (delayDuration.HasValue && delayDuration != null)
        {
            m_DelayDuration = delayDuration.Value;
        }
        else
        {
            m_DelayDuration = original.DelayDuration;
        }

        if (postDelay.HasValue && postDelay != null)
        {
            m_PostPlaybackDelayDuration = postDelay.Value;
        }
        else
        {
            m_PostPlaybackDelayDuration = original.PostPlaybackDelayDuration;
        }

        if (disableDuration.HasValue && disableDuration.HasValue)
        {
            m_DisableDuration = disableDuration.Value;
        }
        else
        {
            m_DisableDuration = original.DisableDuration;
        }

        if (isForced.HasValue && isForced.HasValue)
        {
            m_IsForced = isForced.Value;
        }
        else
        {
            m_IsForced = original.IsForced;
        }

        if (isQueueable.HasValue && isQueueable.HasValue)
        {
            m_IsQueueable = isQueueable.Value;
        }
        else
        {
            m_IsQueueable = original.IsQueueable;
        }

        if (priority.HasValue && priority.HasValue)
        {
            m_Priority = priority.Value;
        }
        else
        {
            m_Priority = original.Priority;
        }
    }
}
