/*
 * Runs all the game's sound through audio sources on child objects of the manager. Music has one
 * source, and Update lowers its volume while the separate jingle source is playing. UI sounds
 * share a third source. One-shot SFX draw on pools that reuse idle sources and grow when every
 * source is busy. Each tagged looping SFX gets its own source, stored by tag. StartLoop and
 * StopLoop set its phase, and UpdateLoops moves it on every frame, runs its fade and destroys it
 * when it is done. Every start is added to a capped play log.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the music, jingles, one-shot SFX and tagged looping SFX (start, loop and end clips) on its
/// own audio sources, and keeps a log of every clip it starts (music and jingles also go to the
/// debug log).
/// </summary>
public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Length of a fade in seconds; the fade speed is the volume divided by this, so a volume of
    /// 0.8 fades at 1.6 per second.
    /// </summary>
    private const float FADE_TIME = 0.5f;
    /// <summary>
    /// Share of the music volume kept under a jingle; a music volume of 1 drops to 0.3.
    /// </summary>
    private const float JINGLE_MUSIC_VOLUME = 0.3f;
    /// <summary>
    /// Once the log holds this many entries, the oldest one is dropped before each new one is
    /// added.
    /// </summary>
    private const int MAX_LOG_ENTRIES = 200;
    private const string NAMED_SFX_PATH = "Audio/SFX/";
    private const string PREFAB_PATH = "Prefabs/Managers/AudioManager";

    /// <summary>
    /// START plays the start clip once, LOOP repeats the loop clip, and END plays the end clip or a
    /// fade-out; a loop in END counts as no longer playing.
    /// </summary>
    private enum eLoopPhase
    {
        START,
        LOOP,
        END
    }

    /// <summary>
    /// One tagged looping SFX: an optional start clip, the loop, and an optional end clip played
    /// when it is stopped.
    /// </summary>
    private class LoopingSFX
    {
        public AudioSource Source;
        public AudioClip StartClip;
        public AudioClip LoopClip;
        public AudioClip EndClip;
        /// <summary>
        /// Full volume of the loop; a fade-in is clamped so it stops here.
        /// </summary>
        public float Volume;
        public eLoopPhase Phase;
        /// <summary>
        /// Volume change per unscaled second: positive fades in, negative fades out, zero means no
        /// fade.
        /// </summary>
        public float FadeSpeed;
    }

    [Header("Music")]
    [SerializeField] private AudioClip m_MainMenuMusic;
    [SerializeField] private AudioClip m_InGameMusic;
    [SerializeField] private AudioClip m_StableMenuMusic;
    [SerializeField] private AudioClip m_TrophyMenuMusic;
    [SerializeField] private float m_MusicVolume = 1f;

    [Header("Jingles")]
    [SerializeField] private AudioClip m_CharacterSelectedJingle;

    private static AudioManager m_Instance;

    private AudioSource m_MusicSource;
    private AudioSource m_JingleSource;
    private AudioSource m_UISource;
    private readonly List<AudioSource> m_SFXSources = new List<AudioSource>();
    private readonly List<AudioSource> m_UISFXSources = new List<AudioSource>();
    private readonly Dictionary<string, LoopingSFX> m_LoopingSFX = new Dictionary<string, LoopingSFX>();
    private readonly Dictionary<string, LoopingSFX> m_LoopingUISFX = new Dictionary<string, LoopingSFX>();
    private readonly List<string> m_PlayLog = new List<string>();
    /// <summary>
    /// Applied to the music source on every PlayMusic, so a false setting lasts across tracks until
    /// one of the PlayXMusic methods sets it back to true.
    /// </summary>
    private bool m_IsMusicLooping = true;
    /// <summary>
    /// Used for game SFX and game loops; UI sounds always play at pitch 1.
    /// </summary>
    private float m_SFXPitch = 1f;
    private float m_LowPassCutoff;

    public static AudioManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                // A manager already in the scene is used first; only one built here is kept across
                // scene loads by DontDestroyOnLoad.
                m_Instance = FindObjectOfType<AudioManager>();

                // Built from its prefab, which holds the music and jingle clips.
                if (m_Instance == null)
                {
                    AudioManager prefab = Resources.Load<AudioManager>(PREFAB_PATH);
                    m_Instance = prefab != null ? Instantiate(prefab) : new GameObject("AudioManager").AddComponent<AudioManager>();
                    DontDestroyOnLoad(m_Instance.gameObject);
                }
            }

            return m_Instance;
        }
    }

    public static bool IsInstanceNull
    {
        get { return m_Instance == null; }
    }

    /// <summary>
    /// What was started, oldest first: "MUSIC name", "JINGLE name", "SFX name", "UI name",
    /// "LOOP tag name", "UILOOP tag name", "STOP tag".
    /// </summary>
    public IList<string> PlayLog
    {
        get { return m_PlayLog.AsReadOnly(); }
    }

    private void Awake()
    {
        // A second manager keeps its own sources, but Instance keeps pointing at the first one.
        if (m_Instance == null)
        {
            m_Instance = this;
        }

        // Music is the one fixed source that obeys a listener pause; jingles and UI sounds keep
        // playing through it.
        m_MusicSource = CreateSource("Music", false);
        m_JingleSource = CreateSource("Jingle", true);
        m_UISource = CreateSource("UI", true);
    }

    private void OnDestroy()
    {
        if (m_Instance == this)
        {
            m_Instance = null;
        }
    }

    /// <summary>
    /// Runs every frame, and so does the music volume set below, so it overrides the volume that
    /// PlayMusic sets.
    /// </summary>
    private void Update()
    {
        UpdateLoops(m_LoopingSFX);
        UpdateLoops(m_LoopingUISFX);

        // The music is ducked while a jingle plays.
        m_MusicSource.volume = m_JingleSource.isPlaying ? m_MusicVolume * JINGLE_MUSIC_VOLUME : m_MusicVolume;
    }

    #region Music

    public void PlayMusic(AudioClip clip)
    {
        if (clip == null)
        {
            return;
        }

        m_MusicSource.loop = m_IsMusicLooping;

        // The same music carries on rather than restarting.
        if (m_MusicSource.clip == clip && m_MusicSource.isPlaying)
        {
            return;
        }

        m_MusicSource.Stop();
        m_MusicSource.clip = clip;
        m_MusicSource.volume = m_MusicVolume;
        m_MusicSource.Play();
        Log("MUSIC", clip.name);
    }

    public void SetMusicAsLooping(bool isLooping)
    {
        m_IsMusicLooping = isLooping;
        m_MusicSource.loop = isLooping;
    }

    public void PlayMainMenuMusic()
    {
        PlayLoopingMusic(m_MainMenuMusic);
    }

    public void PlayInGameMusic()
    {
        PlayLoopingMusic(m_InGameMusic);
    }

    public void PlayStableMenuMusic()
    {
        PlayLoopingMusic(m_StableMenuMusic);
    }

    public void PlayTrophyMenuMusic()
    {
        PlayLoopingMusic(m_TrophyMenuMusic);
    }

    public void StopInGameMusic()
    {
        // Only the in-game track is stopped, so a menu track that is playing carries on.
        if (m_MusicSource.clip == m_InGameMusic)
        {
            m_MusicSource.Stop();
        }
    }

    public void PlayJingle(AudioClip clip)
    {
        if (clip == null)
        {
            return;
        }

        // A new jingle cuts off the one that is playing.
        m_JingleSource.Stop();
        m_JingleSource.clip = clip;
        m_JingleSource.Play();
        Log("JINGLE", clip.name);
    }

    public void PlayCharacterSelectedJingle()
    {
        PlayJingle(m_CharacterSelectedJingle);
    }

    /// <summary>
    /// Muffles the sound, for example while the character is high in the air.
    /// </summary>
    public void EnableInGameLowPassFilter(float cutoffFrequency)
    {
        m_LowPassCutoff = cutoffFrequency;
    }

    public void DisableLowPassFilter()
    {
        m_LowPassCutoff = 0f;
    }

    private void PlayLoopingMusic(AudioClip clip)
    {
        SetMusicAsLooping(true);
        PlayMusic(clip);
    }

    #endregion

    #region SFX

    public void PlaySFX(AudioClip clip, float delay = 0f)
    {
        if (clip == null)
        {
            return;
        }

        // Reuses the first idle pooled source, or adds one when they are all busy.
        AudioSource source = GetFreeSource(m_SFXSources, "SFX", false);
        source.pitch = m_SFXPitch;
        source.volume = 1f;
        source.clip = clip;
        source.PlayDelayed(delay);
        Log("SFX", clip.name);
    }

    /// <summary>
    /// Plays the clip of that name from Resources/Audio/SFX.
    /// </summary>
    public void PlaySFX(string clipName, bool isUISFX, float delay, float volume)
    {
        // A name with no clip in Resources loads null and plays nothing.
        AudioClip clip = Resources.Load<AudioClip>(NAMED_SFX_PATH + clipName);

        if (clip == null)
        {
            return;
        }

        AudioSource source = isUISFX ? GetFreeSource(m_UISFXSources, "UISFX", true) : GetFreeSource(m_SFXSources, "SFX", false);
        // UI sounds ignore the SFX pitch, so a slow motion does not bend them.
        source.pitch = isUISFX ? 1f : m_SFXPitch;
        source.volume = volume;
        source.clip = clip;
        source.PlayDelayed(delay);
        Log(isUISFX ? "UI" : "SFX", clip.name);
    }

    public void PlayRandomSFX(AudioClip[] clips)
    {
        if (clips != null && clips.Length > 0)
        {
            PlaySFX(clips[UnityEngine.Random.Range(0, clips.Length)]);
        }
    }

    /// <summary>
    /// Plays a UI sound; with stopPrevious the UI sound that is still playing is cut off first.
    /// </summary>
    public void PlayUISFX(AudioClip clip, bool stopPrevious = false)
    {
        if (clip == null)
        {
            return;
        }

        if (stopPrevious)
        {
            m_UISource.Stop();
            m_UISource.clip = clip;
            m_UISource.Play();
        }
        else
        {
            // PlayOneShot layers the clip over whatever the UI source is already playing.
            m_UISource.PlayOneShot(clip);
        }

        Log("UI", clip.name);
    }

    public bool IsSFXPlaying(AudioClip clip)
    {
        if (clip == null)
        {
            return false;
        }

        // Only the pooled game SFX sources are checked; UI sounds and loops are not.
        foreach (AudioSource source in m_SFXSources)
        {
            if (source.clip == clip && source.isPlaying)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Pitch of the in-game SFX, for example the time scale during a slow motion.
    /// </summary>
    public void SetSFXPitch(float pitch)
    {
        m_SFXPitch = pitch;

        // Sources that are already playing change pitch at once; UI loops keep pitch 1.
        foreach (AudioSource source in m_SFXSources)
        {
            source.pitch = pitch;
        }

        foreach (LoopingSFX loop in m_LoopingSFX.Values)
        {
            loop.Source.pitch = pitch;
        }
    }

    #endregion

    #region Looping SFX

    /// <summary>
    /// Plays the start clip, then the loop until the tag is stopped; fadeIn fades the sound in.
    /// </summary>
    public void PlayLoopingSFX(string tag, AudioClip startClip, AudioClip loopClip, AudioClip endClip, float volume = 1f, bool fadeIn = false)
    {
        StartLoop(m_LoopingSFX, "LOOP", tag, startClip, loopClip, endClip, volume, fadeIn, false);
    }

    public void PlayLoopingSFX(string tag, AudioClip loopClip, float volume = 1f, bool fadeIn = false)
    {
        StartLoop(m_LoopingSFX, "LOOP", tag, null, loopClip, null, volume, fadeIn, false);
    }

    /// <summary>
    /// Ends the loop: fadeOut fades it away, otherwise the end clip plays.
    /// </summary>
    public void StopLoopingSFX(string tag, bool fadeOut = false)
    {
        StopLoop(m_LoopingSFX, tag, fadeOut);
    }

    /// <summary>
    /// Cuts the loop off at once, without its end clip.
    /// </summary>
    public void RemoveLoopingSFX(string tag)
    {
        RemoveLoop(m_LoopingSFX, tag);
    }

    /// <summary>
    /// True while the tag plays its start clip or its loop; a loop that is ending is not counted.
    /// </summary>
    public bool IsLoopingSFXPlaying(string tag)
    {
        return IsLoopPlaying(m_LoopingSFX, tag);
    }

    public void PlayLoopingUISFX(string tag, AudioClip startClip, AudioClip loopClip, AudioClip endClip)
    {
        StartLoop(m_LoopingUISFX, "UILOOP", tag, startClip, loopClip, endClip, 1f, false, true);
    }

    public void StopLoopingUISFX(string tag)
    {
        StopLoop(m_LoopingUISFX, tag, false);
    }

    public bool IsLoopingUISFXPlaying(string tag)
    {
        return IsLoopPlaying(m_LoopingUISFX, tag);
    }

    private void StartLoop(Dictionary<string, LoopingSFX> loops, string logKind, string tag, AudioClip startClip, AudioClip loopClip, AudioClip endClip, float volume, bool fadeIn, bool isUI)
    {
        // A loop needs a tag and at least one of its start clip or loop clip.
        if (string.IsNullOrEmpty(tag) || (startClip == null && loopClip == null))
        {
            return;
        }

        // Starting a tag that is in use cuts the old loop at once, without its end clip, and
        // destroys its source.
        RemoveLoop(loops, tag);

        LoopingSFX loop = new LoopingSFX();
        loop.Source = CreateSource(tag, isUI);
        loop.Source.pitch = isUI ? 1f : m_SFXPitch;
        loop.StartClip = startClip;
        loop.LoopClip = loopClip;
        loop.EndClip = endClip;
        loop.Volume = volume;
        // With a volume of 0.8 and fadeIn, the source starts at 0 and rises 1.6 per second,
        // reaching 0.8 after 0.5 seconds.
        loop.FadeSpeed = fadeIn ? volume / FADE_TIME : 0f;
        loop.Source.volume = fadeIn ? 0f : volume;
        loops[tag] = loop;

        // Without a start clip, the loop clip plays and repeats straight away.
        if (startClip != null)
        {
            PlayOnLoopSource(loop, startClip, false, eLoopPhase.START);
        }
        else
        {
            PlayOnLoopSource(loop, loopClip, true, eLoopPhase.LOOP);
        }

        Log(logKind, tag + " " + (startClip != null ? startClip.name : loopClip.name));
    }

    private void StopLoop(Dictionary<string, LoopingSFX> loops, string tag, bool fadeOut)
    {
        LoopingSFX loop;

        // A loop that is already ending is left alone, so its end clip does not restart and a
        // second STOP is not logged.
        if (tag == null || !loops.TryGetValue(tag, out loop) || loop.Phase == eLoopPhase.END)
        {
            return;
        }

        Log("STOP", tag);

        if (fadeOut)
        {
            loop.Phase = eLoopPhase.END;
            // The speed comes from the current volume, so the fade lasts FADE_TIME however loud
            // the loop is; a volume of 0.5 gives −1 per second. The 0.01 floor keeps the speed
            // negative for a silent loop, so UpdateLoops still sees it as faded out.
            loop.FadeSpeed = -Mathf.Max(loop.Source.volume, 0.01f) / FADE_TIME;
        }
        else if (loop.EndClip != null)
        {
            // Full volume is restored and any fade-in is stopped, so the end clip is heard at full
            // volume.
            loop.Source.volume = loop.Volume;
            loop.FadeSpeed = 0f;
            PlayOnLoopSource(loop, loop.EndClip, false, eLoopPhase.END);
        }
        else
        {
            // With no fade and no end clip, the loop ends on the spot.
            RemoveLoop(loops, tag);
        }
    }

    private void RemoveLoop(Dictionary<string, LoopingSFX> loops, string tag)
    {
        LoopingSFX loop;

        if (tag != null && loops.TryGetValue(tag, out loop))
        {
            loops.Remove(tag);
            loop.Source.Stop();
            // Each loop owns its own child object, so that object is destroyed along with the
            // loop.
            Destroy(loop.Source.gameObject);
        }
    }

    private static bool IsLoopPlaying(Dictionary<string, LoopingSFX> loops, string tag)
    {
        LoopingSFX loop;
        return tag != null && loops.TryGetValue(tag, out loop) && loop.Phase != eLoopPhase.END;
    }

    private void PlayOnLoopSource(LoopingSFX loop, AudioClip clip, bool isLooping, eLoopPhase phase)
    {
        loop.Phase = phase;
        // The source is stopped before its clip is swapped, so the new clip starts from its
        // beginning.
        loop.Source.Stop();
        loop.Source.clip = clip;
        loop.Source.loop = isLooping;
        loop.Source.Play();
    }

    /// <summary>
    /// Moves each loop on from its start clip to the loop, runs the fades, and removes the loops
    /// whose end clip or fade-out is over.
    /// </summary>
    private void UpdateLoops(Dictionary<string, LoopingSFX> loops)
    {
        // Finished tags are gathered here and removed after the loop below, because removing from
        // a dictionary while iterating over it throws.
        List<string> finished = null;

        foreach (KeyValuePair<string, LoopingSFX> entry in loops)
        {
            LoopingSFX loop = entry.Value;

            if (loop.FadeSpeed != 0f)
            {
                // Uses unscaled time, so fades still run when the time scale is slowed or zero.
                // The volume stays between 0 and the loop's full volume.
                loop.Source.volume = Mathf.Clamp(loop.Source.volume + loop.FadeSpeed * Time.unscaledDeltaTime, 0f, loop.Volume);

                // Only a fade-in ends here; a fade-out keeps its negative speed until the
                // faded-out test below.
                if (loop.FadeSpeed > 0f && loop.Source.volume >= loop.Volume)
                {
                    loop.FadeSpeed = 0f;
                }
            }

            // A fade-out counts as done when it reaches zero, even if the clip is still playing.
            bool fadedOut = loop.Phase == eLoopPhase.END && loop.FadeSpeed < 0f && loop.Source.volume <= 0f;

            // When the source has stopped, a finished start clip hands over to the loop clip.
            // Otherwise, an ended end clip, a start clip with no loop clip after it, or a
            // completed fade-out marks the tag as finished.
            if (!loop.Source.isPlaying || fadedOut)
            {
                if (loop.Phase == eLoopPhase.START && loop.LoopClip != null)
                {
                    PlayOnLoopSource(loop, loop.LoopClip, true, eLoopPhase.LOOP);
                }
                else
                {
                    if (finished == null)
                    {
                        finished = new List<string>();
                    }

                    finished.Add(entry.Key);
                }
            }
        }

        if (finished != null)
        {
            foreach (string tag in finished)
            {
                RemoveLoop(loops, tag);
            }
        }
    }

    #endregion

    private AudioSource CreateSource(string sourceName, bool ignoresPause)
    {
        GameObject owner = new GameObject(sourceName);
        // As a child of the manager, the source is destroyed along with the manager.
        owner.transform.SetParent(transform, false);
        AudioSource source = owner.AddComponent<AudioSource>();
        // Sources only play when asked to.
        source.playOnAwake = false;
        source.ignoreListenerPause = ignoresPause;
        return source;
    }

    private AudioSource GetFreeSource(List<AudioSource> sources, string sourceName, bool ignoresPause)
    {
        foreach (AudioSource source in sources)
        {
            if (!source.isPlaying)
            {
                return source;
            }
        }

        // The pool grows by one source each time every source in it is busy.
        AudioSource created = CreateSource(sourceName, ignoresPause);
        sources.Add(created);
        return created;
    }

    private void Log(string kind, string clipName)
    {
        if (m_PlayLog.Count >= MAX_LOG_ENTRIES)
        {
            m_PlayLog.RemoveAt(0);
        }

        m_PlayLog.Add(kind + " " + clipName);

        // Music and jingles are told to the log as well; SFX would drown it.
        if (kind == "MUSIC" || kind == "JINGLE")
        {
            Debug.Log("Audio: " + kind + " " + clipName);
        }
    }
}
