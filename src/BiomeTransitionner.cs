/*
 * Runs the visual handover between two biomes: when the end of a biome is announced it clears the
 * weather and readies a flare, and when the portal is hit it brightens the flare and fades a set
 * of UI objects, swaps biomes in a coroutine, then fades back out. One Timer, ticked from Update
 * and skipped while paused, drives both fades. m_IsFadingIn picks the direction and which step
 * OnFadeTimerDone takes next. Initialize must run before either event arrives, since it builds the
 * Timer and collects the fadeable UI objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using TelraTia.Extensions;

public class BiomeTransitionner : MonoBehaviour
{
    /// <summary>
    /// Seconds handed to WeatherController.ClearWeather before it calls back into OnWeatherCleared.
    /// </summary>
    private const float CLEAR_WEATHER_TIME = 1.5f;
    private const float FLARE_OFFSET = 80f;
    private const float FULL_FLARE_BRIGHTNESS = 60f;
    /// <summary>
    /// Aspect the flare brightness is tuned for; Awake rescales brightness by the GUI camera aspect
    /// over this value.
    /// </summary>
    private const float DEFAULT_CAMERA_ASPECT_FOR_FLARE = 1.333f;

    /// <summary>
    /// Starting colors of a TextMeshPro element, captured once so each fade step can lerp from them
    /// toward white.
    /// </summary>
    private struct sTMPColors
    {
        public Color TextColor;
        public Color UnderlayColor;
    }

    private const float FLARE_FADE_TIME = 1.2f;

    /// <summary>
    /// Shader put on the cloned UI materials; its color and ratio properties are what the fade
    /// drives.
    /// </summary>
    private const string UI_SHADER_NAME = "TelraTia/Unify Color Slider";

    private const string SHADER_PROPERTY_COLOR = "_Color";
    private const string SHADER_PROPERTY_RATIO = "_ColoredRatio";
    private const string SHADER_PROPERTY_UNDERLAY_COLOR = "_UnderlayColor";

    #region Inspector Variables

    [Header("FX")]
    [SerializeField]
    private TransitionFlare m_FallbackFlare;

    [SerializeField]
    private AudioClip m_TransitionSFX;
    #endregion Inspector Variables

    #region Member Variables

    private WeatherController m_Weather;

    /// <summary>
    /// Callbacks TransitionBetweenBiomes invokes around its memory cleanup; either may be null, in
    /// which case that step is skipped.
    /// </summary>
    private Action m_EndCurrentBiome;
    private Action m_StartNextBiome;

    [Header("Fadeable Elements")]
    [SerializeField]
    private List<GameObject> m_UIElements = new List<GameObject>();

    /// <summary>
    /// Renderer names and layer names excluded from all fading.
    /// </summary>
    [SerializeField]
    private List<string> m_IgnoredUIElements = new List<string>();

    /// <summary>
    /// Renderer names that keep their own material and get a per-renderer color lerp instead of the
    /// shader swap.
    /// </summary>
    [SerializeField]
    private List<string> m_KeepMaterialUIElements = new List<string>();

    [SerializeField]
    private List<string> m_IgnoredLayers = new List<string>();

    [Header("Transition Values")]
    [SerializeField]
    private float m_FullFlareBrightness = FULL_FLARE_BRIGHTNESS;

    [SerializeField]
    private float m_FlareFadeInTime = FLARE_FADE_TIME;

    [SerializeField]
    private float m_FlareFadeOutTime = FLARE_FADE_TIME;

    /// <summary>
    /// Filled by GetUIMeshRenderers; each collection is a separate fade path in OnFadeTimerUpdate,
    /// and the dictionaries keep each element's starting colors.
    /// </summary>
    private List<Renderer> m_UIMeshRenderers = new List<Renderer>();
    private List<LandanoSprite> m_UILandanoSprites = new List<LandanoSprite>();
    private Dictionary<Renderer, Color> m_KeepMaterialRenderers = new Dictionary<Renderer, Color>();
    private Dictionary<TextMesh, Color> m_UITextMeshes = new Dictionary<TextMesh, Color>();
    private Dictionary<TextMeshPro, sTMPColors> m_UITextMeshPro = new Dictionary<TextMeshPro, sTMPColors>();
    private Timer m_FadeTimer;

    /// <summary>
    /// Fade direction: true uses the Timer ratio as is, false inverts it. Only
    /// TransitionBetweenBiomes sets it to false.
    /// </summary>
    private bool m_IsFadingIn = true;

    #endregion Member Variables

    #region Properties

    public Action EndCurrentBiome
    {
        set { m_EndCurrentBiome = value; }
        get { return m_EndCurrentBiome; }
    }

    public Action StartNextBiome
    {
        set { m_StartNextBiome = value; }
        get { return m_StartNextBiome; }
    }
    #endregion Properties

    #region MonoBehavior Functions

    /// <summary>
    /// Example with the default 60 and a 16:9 GUI camera (aspect about 1.778): 60 / 1.333 * 1.778
    /// gives about 80, so wider screens get a brighter full flare. CameraManager and its GUI camera
    /// must exist by Awake.
    /// </summary>
    protected void Awake()
    {
        // Normalize the flareness so the full effect is achieved within the budged gui viewing area.
        m_FullFlareBrightness = m_FullFlareBrightness / DEFAULT_CAMERA_ASPECT_FOR_FLARE * CameraManager.Instance.GUICamera.aspect;
    }

    protected void Update()
    {
        // While paused the Timer is not ticked, so the fade and every callback it triggers stand
        // still.
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }

        // Stays null until Initialize runs.
        if (m_FadeTimer != null)
        {
            m_FadeTimer.Update();
        }
    }

    protected void OnDestroy()
    {
        // Matches the two registrations in Initialize; the Timer handlers are detached as well.
        GameEvents.Unregister(GameEvent.OnEndOfBiomeInitiated, this);
        GameEvents.Unregister(GameEvent.OnPortalCollision, this);

        if (m_FadeTimer != null)
        {
            m_FadeTimer.m_OnUpdate -= OnFadeTimerUpdate;
            m_FadeTimer.m_OnDone -= OnFadeTimerDone;
        }
    }
    #endregion MonoBehavior Functions

    #region Public Functions

    public void Initialize(WeatherController weather)
    {
        GameEvents.Register(GameEvent.OnEndOfBiomeInitiated, this);
        GameEvents.Register(GameEvent.OnPortalCollision, this);
        m_Weather = weather;

        // Collects and prepares the fadeable UI once, before the Timer is built.
        GetUIMeshRenderers();

        // Both fades restart this Timer through Start with their own duration.
        m_FadeTimer = new Timer(FLARE_FADE_TIME);
        m_FadeTimer.m_OnUpdate += OnFadeTimerUpdate;
        m_FadeTimer.m_OnDone += OnFadeTimerDone;

        if (m_FallbackFlare != null)
        {
            // The fallback flare is set up with the normalized brightness but stays disabled until
            // StartBiomeTransition finds no usable weather flare.
            m_FallbackFlare.Initialize(m_FullFlareBrightness, true);
            m_FallbackFlare.IsEnabled = false;
        }
    }

    /// <summary>
    /// First stage, run on the end-of-biome event; without a weather controller OnWeatherCleared is
    /// called directly instead of waiting for a callback.
    /// </summary>
    protected void StartPreBiomeTransitionEvents()
    {
        if (m_Weather != null)
        {
            m_Weather.ClearWeather(CLEAR_WEATHER_TIME, OnWeatherCleared);
        }
        else
        {
            OnWeatherCleared();
        }
    }

    /// <summary>
    /// Pauses weather for the whole transition; OnBiomeTransitionDone unpauses it. The current
    /// weather's own flare is prepared here so StartBiomeTransition can prefer it over the
    /// fallback.
    /// </summary>
    protected void OnWeatherCleared()
    {
        if (m_Weather != null)
        {
            // Flare.
            m_Weather.IsPaused = true;
            
            if(m_Weather.CurrentWeather != null && m_Weather.CurrentWeather.TransitionFlare != null)
            {
                m_Weather.CurrentWeather.TransitionFlare.Initialize(m_FullFlareBrightness, true);
            }
        }
    }

    protected void StartBiomeTransition()
    {
        // The fallback flare is used only when the current weather has no flare or its flare is
        // not enabled.
        if(m_Weather.CurrentWeather == null || m_Weather.CurrentWeather.TransitionFlare == null || !m_Weather.CurrentWeather.TransitionFlare.IsEnabled )
        {
            if (m_FallbackFlare != null)
            {
                m_FallbackFlare.IsEnabled = true;
                m_FallbackFlare.Initialize(m_FullFlareBrightness, true);
            }
        }

        AudioManager.Instance.PlaySFX(m_TransitionSFX);

        // A portal hit during a running fade does not restart it, so repeated collisions cannot
        // reset the fade.
        if (!m_FadeTimer.IsStarted)
        {
            m_IsFadingIn = true;
            m_FadeTimer.Start(m_FlareFadeInTime);
        }
    }

    /// <summary>
    /// The biome swap runs as a coroutine so it can wait a frame and wait for the asset unload.
    /// </summary>
    protected void OnFadeInComplete()
    {
        this.StartStoppableCoroutine(TransitionBetweenBiomes(), true);
    }

    /// <summary>
    /// Final stage, reached when the fade-out Timer completes.
    /// </summary>
    protected void OnBiomeTransitionDone()
    {
        if (m_Weather != null)
        {
            m_Weather.IsPaused = false;
        }

        if (m_FallbackFlare != null)
        {
            m_FallbackFlare.IsEnabled = false;
        }
    }

    #endregion Public Functions

    #region Private Functions

    private void OnFadeTimerUpdate()
    {
        // Fading in uses the ratio as is and fading out uses 1 minus it, so the same easing and
        // lerps play in reverse; the eased value then drives every element below.
        float value = m_IsFadingIn ? m_FadeTimer.Ratio : 1 - m_FadeTimer.Ratio;
        value = InterpolateValue.CubeIn(value, 1.0f, 0.0f);

        // Only one flare is driven: the weather's own flare when enabled, otherwise the fallback.
        if (m_Weather.CurrentWeather != null && m_Weather.CurrentWeather.TransitionFlare != null && m_Weather.CurrentWeather.TransitionFlare.IsEnabled)
        {
            m_Weather.CurrentWeather.TransitionFlare.LerpBrightness(value);
        }
        else if (m_FallbackFlare != null && m_FallbackFlare.IsEnabled)
        {
            m_FallbackFlare.LerpBrightness(value);
        }

        for (int i = 0; i < m_UIMeshRenderers.Count; i++)
        {
            if (m_UIMeshRenderers[i] != null)
            {
                // Setting the ratio on a shared clone reaches every renderer that
                // GetUIMeshRenderers pointed at that clone, not only the one in this list.
                m_UIMeshRenderers[i].sharedMaterial.SetFloat(SHADER_PROPERTY_RATIO, value);
            }
        }

        for (int i = 0; i < m_UILandanoSprites.Count; i++)
        {
            if (m_UILandanoSprites[i] != null)
            {
                // Higher values move sprites toward Color.clear, while text and kept-material
                // renderers below move toward white; at 0 sprites are white and the others are
                // back at their stored colors.
                m_UILandanoSprites[i].color = Color.Lerp(Color.white, Color.clear, value);
            }
        }

        foreach (Renderer r in m_KeepMaterialRenderers.Keys)
        {
            if (r != null)
            {
                // r.material gives this renderer its own material instance, so the color change
                // does not spread to other renderers sharing the asset.
                r.material.color = Color.Lerp(m_KeepMaterialRenderers[r], Color.white, value);
            }
        }

        foreach (TextMesh element in m_UITextMeshes.Keys)
        {
            if (element != null)
            {
                element.color = Color.Lerp(m_UITextMeshes[element], Color.white, value);
            }
        }

        foreach(TextMeshPro element in m_UITextMeshPro.Keys)
        {
            if(element != null)
            {
                element.color = Color.Lerp(m_UITextMeshPro[element].TextColor, Color.white, value);
                // The underlay color is lerped on the font material alongside the text color, both
                // from the values captured in GetUIMeshRenderers.
                element.fontMaterial.SetColor(SHADER_PROPERTY_UNDERLAY_COLOR, Color.Lerp(m_UITextMeshPro[element].UnderlayColor, Color.white, value));
            }
        }
    }

    private void OnFadeTimerDone()
    {
        // Runs one more fade step from the finished Timer before moving to the next stage.
        OnFadeTimerUpdate();

        if (m_IsFadingIn)
        {
            OnFadeInComplete();
        }
        else
        {
            OnBiomeTransitionDone();
        }
    }

    /// <summary>
    /// Order matters: the current biome ends first, then one frame passes so Unity's deferred
    /// destruction completes before GC.Collect and Resources.UnloadUnusedAssets; the next biome
    /// starts only after the unload finishes, and only then does the fade-out begin.
    /// </summary>
    private IEnumerator TransitionBetweenBiomes()
    {
        if (m_EndCurrentBiome != null)
        {
            m_EndCurrentBiome();
        }

        yield return null;

        GC.Collect();
        yield return Resources.UnloadUnusedAssets();
        GC.WaitForPendingFinalizers();

        if (m_StartNextBiome != null)
        {
            m_StartNextBiome();
        }

        m_IsFadingIn = false;
        // With m_IsFadingIn false, the next OnFadeTimerDone goes to OnBiomeTransitionDone.
        m_FadeTimer.Start(m_FlareFadeOutTime);
    }

    /// <summary>
    /// Sorts every renderer under m_UIElements, inactive ones included, into one fade path by first
    /// match: TextMesh, TextMeshPro, LandanoSprite, kept-material name, then shader swap. Starting
    /// colors are read here, so they must be the resting colors when Initialize runs. Entries must
    /// not share children, since Dictionary.Add rejects a repeated key.
    /// </summary>
    private void GetUIMeshRenderers()
    {
        // Maps each original shared material to its single clone, so renderers that shared a
        // material still share one after the swap.
        Dictionary<Material, Material> materials = new Dictionary<Material, Material>();
        Shader shader = Shader.Find(UI_SHADER_NAME);

        foreach (GameObject e in m_UIElements)
        {
            Renderer[] renderers = e.GetComponentsInChildren<Renderer>(true);
            foreach(Renderer r in renderers)
            {
                if (m_IgnoredUIElements.Contains(r.name) ||
                    m_IgnoredLayers.Contains(LayerMask.LayerToName(r.gameObject.layer)))
                {
                    continue;
                }

                TextMesh renderText = r.GetComponent<TextMesh>();
                TextMeshPro renderTextPro = r.GetComponent<TextMeshPro>();
                LandanoSprite renderSprite = r.GetComponent<LandanoSprite>();

                if (renderText != null)
                {
                    m_UITextMeshes.Add(renderText, renderText.color);
                }
                else if(renderTextPro != null)
                {
                    sTMPColors colors = new sTMPColors();
                    colors.TextColor = renderTextPro.color;
                    colors.UnderlayColor = renderTextPro.fontMaterial.GetColor(SHADER_PROPERTY_UNDERLAY_COLOR);
                    m_UITextMeshPro.Add(renderTextPro, colors);
                }
                else if (renderSprite != null)
                {
                    m_UILandanoSprites.Add(renderSprite);
                }
                else if (m_KeepMaterialUIElements.Contains(r.name))
                {
                    m_KeepMaterialRenderers.Add(r, r.material.color);
                }
                else if (materials.ContainsKey(r.sharedMaterial))
                {
                    // Later renderers with an already cloned material get the clone but are not
                    // listed; the fade reaches them through that shared clone.
                    r.sharedMaterial = materials[r.sharedMaterial];
                }
                else if (shader != null)
                {
                    // The clone is keyed by the original and then assigned, leaving the original
                    // asset unchanged; white color and ratio 0 are the unfaded state.
                    materials.Add(r.sharedMaterial, UnityEngine.Object.Instantiate(r.sharedMaterial));
                    r.sharedMaterial = materials[r.sharedMaterial];
                    r.sharedMaterial.shader = shader;
                    r.sharedMaterial.SetColor(SHADER_PROPERTY_COLOR, Color.white);
                    r.sharedMaterial.SetFloat(SHADER_PROPERTY_RATIO, 0.0f);
                    m_UIMeshRenderers.Add(r);
                }
            }
        }
    }

    /// <summary>
    /// End-of-biome starts the weather-clearing stage; portal collision starts the flare and fade.
    /// </summary>
    private void OnEndOfBiomeInitiated(object sender, params object[] args)
    {
        StartPreBiomeTransitionEvents();
    }

    private void OnPortalCollision(object sender, params object[] args)
    {
        StartBiomeTransition();
    }

    #endregion Private Functions
}
