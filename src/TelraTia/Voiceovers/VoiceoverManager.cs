/*
 * Play sorts each request into one of its outcomes, and Update moves the single current request
 * through its phases on unscaled time, so a changed time scale does not stretch the delays. Begin,
 * StartAudio and Update share the current request, its phase and the seconds spent in that phase,
 * and each phase change resets that count. When a request ends, Update records its cooldown by
 * asset name, runs its end callback and then pulls the next request from the queue through
 * PlayNext.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TelraTia.Voiceovers.VoiceoverResources;

namespace TelraTia.Voiceovers
{
    /// <summary>
    /// Plays one voiceover at a time: a forced or higher-priority one cuts in, a queueable one waits
    /// its turn (by priority), any other is dropped. Each one waits its delay, plays its clip,
    /// waits its post-playback delay and then stays disabled for its disable duration. Playback
    /// holds while the game is paused and voiceovers are pausable.
    /// </summary>
    public class VoiceoverManager : SingletonComponent<VoiceoverManager>
    {
        /// <summary>
        /// The stages a current request passes through in order. Begin enters DELAY, StartAudio
        /// enters PLAYING, and Update enters POST_DELAY.
        /// </summary>
        private enum ePhase
        {
            DELAY,
            PLAYING,
            POST_DELAY
        }

        /// <summary>
        /// Holds one call to Play until it ends, so that its callbacks can still run after it has
        /// been interrupted or queued.
        /// </summary>
        private class Request
        {
            public VoiceoverResource Voiceover;
            public Action<VoiceoverResource> OnStart;
            public Action<VoiceoverResource> OnEnd;
        }

        #region Member Variables
        private AudioSource m_Source;
        /// <summary>
        /// Null when nothing is playing, and Update then does nothing.
        /// </summary>
        private Request m_Current;
        private ePhase m_Phase;
        /// <summary>
        /// Seconds spent in the current phase. It counts only unpaused frames, so a pause also
        /// holds the delays.
        /// </summary>
        private float m_PhaseTime;
        /// <summary>
        /// Kept in descending priority. A new entry goes before the first strictly lower one, so
        /// equal priorities keep their arrival order.
        /// </summary>
        private readonly List<Request> m_Queue = new List<Request>();
        /// <summary>
        /// Maps an asset's name to the unscaled time from which it may play again. Entries are
        /// overwritten but never removed, and assets that share a name share a cooldown.
        /// </summary>
        private readonly Dictionary<string, float> m_DisabledUntil = new Dictionary<string, float>();
        #endregion

        #region Properties
        private bool IsPaused
        {
            // The check is skipped when no PauseManager exists, and voiceovers hold only when the
            // game is paused and VOPausable is set.
            get { return !PauseManager.IsInstanceNull && PauseManager.Instance.IsPaused && PauseManager.Instance.VOPausable; }
        }
        #endregion

        #region Unity Methods
        protected override void Awake()
        {
            base.Awake();
            m_Source = gameObject.AddComponent<AudioSource>();
            m_Source.playOnAwake = false;
        }

        private void Update()
        {
            if (m_Current == null)
            {
                return;
            }

            if (IsPaused)
            {
                // The phase time is not advanced here either, so a voiceover that is still waiting
                // also holds its place.
                m_Source.Pause();
                return;
            }

            m_Source.UnPause();
            m_PhaseTime += Time.unscaledDeltaTime;

            if (m_Phase == ePhase.DELAY)
            {
                // For example, with a DelayDuration of 1.5 the audio starts on the first frame at
                // which the phase time reaches 1.5 seconds.
                if (m_PhaseTime >= m_Current.Voiceover.DelayDuration)
                {
                    StartAudio();
                }

                return;
            }

            if (m_Phase == ePhase.PLAYING)
            {
                if (m_Source.isPlaying)
                {
                    return;
                }

                // This falls through to the post-delay check in the same frame, so a post delay of
                // zero ends the voiceover on the frame its clip stops.
                m_Phase = ePhase.POST_DELAY;
                m_PhaseTime = 0f;
            }

            if (m_PhaseTime >= m_Current.Voiceover.PostPlaybackDelayDuration)
            {
                // m_Current is cleared and the cooldown written before the end callback runs. A
                // Play call from that callback can then start at once, but it is refused for the
                // same asset.
                Request done = m_Current;
                m_Current = null;
                // For example, ending at unscaled time 20 with a DisableDuration of 5 blocks that
                // name until 25.
                m_DisabledUntil[done.Voiceover.name] = Time.unscaledTime + done.Voiceover.DisableDuration;
                Finish(done);
                PlayNext();
            }
        }
        #endregion

        #region Public Methods
        public void Play(VoiceoverResource voiceover, Action<VoiceoverResource> onStart = null, Action<VoiceoverResource> onEnd = null)
        {
            Request request = new Request();
            request.Voiceover = voiceover;
            request.OnStart = onStart;
            request.OnEnd = onEnd;

            // Released requests run both callbacks at once and play nothing.
            if (voiceover == null || IsDisabled(voiceover))
            {
                Release(request);
            }
            else if (m_Current == null)
            {
                Begin(request);
            }
            else if (voiceover.IsForced || voiceover.Priority > m_Current.Voiceover.Priority)
            {
                // The interrupted request gets its end callback after the new one has become
                // current, even if it was still in its delay and never started. A Play call from
                // that callback therefore competes with the new request.
                Request interrupted = m_Current;
                m_Current = null;
                m_Source.Stop();
                Begin(request);
                Finish(interrupted);
            }
            else if (voiceover.IsQueueable)
            {
                // Example: the queue holds HIGH, MEDIUM and LOW, and a new MEDIUM finds LOW at
                // index 2 and goes there. An index of -1 (nothing lower) appends the request.
                int index = m_Queue.FindIndex(queued => queued.Voiceover.Priority < voiceover.Priority);
                m_Queue.Insert(index < 0 ? m_Queue.Count : index, request);
            }
            else
            {
                // The request is neither forced, higher in priority nor queueable, so it is
                // dropped but still released.
                Release(request);
            }
        }

        /// <summary>
        /// Silences the current voiceover and empties the queue; no callback runs.
        /// </summary>
        public void Stop()
        {
            m_Queue.Clear();
            m_Current = null;
            m_Source.Stop();
        }

        /// <summary>
        /// Ends the current voiceover now (its end callback runs) and goes on with the queue.
        /// </summary>
        public void StopCurrent()
        {
            Request current = m_Current;

            if (current != null)
            {
                m_Current = null;
                m_Source.Stop();
                Finish(current);
                PlayNext();
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// A delay of zero or less starts the audio inside this call, so the start callback runs
        /// before Play returns.
        /// </summary>
        private void Begin(Request request)
        {
            m_Current = request;
            m_Phase = ePhase.DELAY;
            m_PhaseTime = 0f;

            if (request.Voiceover.DelayDuration <= 0f)
            {
                StartAudio();
            }
        }

        private void StartAudio()
        {
            Request current = m_Current;
            m_Phase = ePhase.PLAYING;
            m_PhaseTime = 0f;
            m_Source.Stop();
            // The clip is read once per start, and VoiceoverResource's getter may load it from
            // Resources at this point.
            m_Source.clip = current.Voiceover.AudioClip;
            m_Source.Play();
            Log(current.Voiceover.name);

            if (current.OnStart != null)
            {
                current.OnStart(current.Voiceover);
            }
        }

        private void PlayNext()
        {
            // The check on m_Current keeps a voiceover that an end callback has already started
            // from being replaced by the queue head.
            if (m_Current == null && m_Queue.Count > 0)
            {
                Request next = m_Queue[0];
                m_Queue.RemoveAt(0);
                Begin(next);
            }
        }

        private bool IsDisabled(VoiceoverResource voiceover)
        {
            float until;
            // An unknown name or a passed time both count as enabled.
            return m_DisabledUntil.TryGetValue(voiceover.name, out until) && Time.unscaledTime < until;
        }

        /// <summary>
        /// A voiceover that will not play still runs both callbacks, so that whoever waits on it
        /// goes on.
        /// </summary>
        private static void Release(Request request)
        {
            if (request.OnStart != null)
            {
                request.OnStart(request.Voiceover);
            }

            Finish(request);
        }

        private static void Finish(Request request)
        {
            if (request.OnEnd != null)
            {
                request.OnEnd(request.Voiceover);
            }
        }

        private void Log(string voiceoverName)
        {
            Debug.Log("Voiceover: " + voiceoverName);
        }
        #endregion
    }
}
