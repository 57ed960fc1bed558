/*
 * Base for weather effects driven by an outside controller. Initialize gives each set of particle
 * renderers that share a material its own clone, and later color and alpha changes write to these
 * clones. StartEffect and StopEffect choose a per-step fade handler and queue completion
 * callbacks; the controller then calls OnFadeUpdate with a ratio and finally OnFadeDone, which
 * runs the queue once. DayCycleUpdate records the previous and current time of day, and
 * BeginDayFade followed by DayFadeUpdate blends the particle color toward the current period's
 * color. Subclasses hook in through the virtual fade and particle methods, and LateUpdate calls
 * UpdateParticles on each unpaused frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WeatherEffect : MonoBehaviour
{
    [System.Serializable]
    public class EnvrionmentColoration
    {
        public Color Color              = Color.white;
        public float DesaturationRatio  = 0.0f;
        public float AdditiveRatio      = 0.0f;
    }
    #region Serialized Variables
    [Header("Flare")]
    [SerializeField]
    protected TransitionFlare               m_TransitionFlare;

    [Header("Environment")]
    [SerializeField]
    protected EnvironmentColorDataDictionary m_EnvironmentColors;

    [Header("Fog")]
    [SerializeField]
    protected float                         m_FogDensity;
    [SerializeField]
    protected ColorDataDictionary           m_FogColors;
    /// <summary>
    /// Particle color per time of day; periods without an entry use white.
    /// </summary>
    [SerializeField]
    protected ColorDataDictionary           m_ParticleColors;

    #region SFX
    [Header("SFX")]
    [SerializeField]
    private AmbienceMusic                   m_AmbienceMusic;
    #endregion

    #region Id Properties
    [TypeSafeEnum(typeof(eWeatherId))]
    [SerializeField]
    protected string                        m_WeatherId = eWeatherId.FINE;
    #endregion

    #region Particles
    [Header("Particles")]
    [SerializeField]
    protected List<ParticleSystemController>    m_ParticleSystemControllers     = new List<ParticleSystemController>();
    [SerializeField]
    protected float                             m_ParticleSystemGroundOffset    = 10.0f;
    [SerializeField]
    protected float                             m_ParticleGroundOffset          = 1.0f;
    #endregion
    #endregion

    #region Private Variables
    /// <summary>
    /// Particle color captured by BeginDayFade as the start of DayFadeUpdate's blend.
    /// </summary>
    protected Color                         m_FadeStartColor    = Color.white;
    /// <summary>
    /// Alpha captured together with the color; FadeOutUpdate scales it down to 0.
    /// </summary>
    protected float                         m_FadeStartAlpha    = 1.0f;
    /// <summary>
    /// Changes only when DayCycleUpdate sees a new time of day, so it names the period being
    /// blended from.
    /// </summary>
    protected DayCycleController.eTimeOfDay m_PreviousTimeOfDay;
    protected DayCycleController.eTimeOfDay m_CurrentTimeOfDay;
    /// <summary>
    /// Per-step fade handler, set by a non-immediate StartEffect or StopEffect and cleared by
    /// OnFadeDone.
    /// </summary>
    protected Action<float>                 m_OnFadeUpdate;
    /// <summary>
    /// Callbacks run by the next OnFadeDone; entries can be null and are skipped.
    /// </summary>
    protected List<Action>                  m_OnFadeDone        = new List<Action>();
    /// <summary>
    /// Cloned materials made in InitializeParticleSystems; this effect owns them and destroys them.
    /// </summary>
    protected List<Material>                m_ParticleMaterials = new List<Material>();
    #endregion

    #region Properties
    public virtual eWeatherId WeatherId
    {
        get { return m_WeatherId; }
    }
    public EnvironmentColorDataDictionary EnvironmentColors
    {
        get { return m_EnvironmentColors; }
    }
    public float FogDensity
    {
        get { return m_FogDensity; }
    }
    public ColorDataDictionary FogColors
    {
        get { return m_FogColors; }
    }
    public TransitionFlare TransitionFlare
    {
        get { return m_TransitionFlare; }
    }
    #endregion

    #region Unity Methods
    protected virtual void Awake()
    {

    }
    protected virtual void Update()
    {
    }
    protected virtual void LateUpdate()
    {
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }
        UpdateParticles();
    }
    protected virtual void OnDestroy()
    {
        m_AmbienceMusic.StopSFX(true);
        // The clones belong to no asset, so they are destroyed here together with the effect.
        for (int i = 0; i < m_ParticleMaterials.Count; ++i)
        {
            Destroy(m_ParticleMaterials[i]);
            m_ParticleMaterials[i] = null;
        }
    }
    #endregion

    #region Public Methods - Initialize
    public virtual void Initialize()
    {
        InitializeParticleSystems();
    }
    #endregion

    #region Public Methods - Fade Effect
    public virtual void StartEffect(bool immediate = false, Action onDone = null)
    {
        // An immediate start sets no handler, so OnFadeUpdate then only lerps the emission rates;
        // a handler left over from earlier is kept as it is.
        if (!immediate)
        {
            m_OnFadeUpdate = FadeInUpdate;
        }
        // Callbacks are appended, not replaced: if StopEffect is called before this fade's
        // OnFadeDone, both OnFadeInDone and OnFadeOutDone run at that point, in call order.
        m_OnFadeDone.Add(OnFadeInDone);
        m_OnFadeDone.Add(onDone);
        //Initialize the particle systems.
        for (int i = 0; i < m_ParticleSystemControllers.Count;++i)
        {
            m_ParticleSystemControllers[i].SetFadeEmissionRate(true);
            m_ParticleSystemControllers[i].ParticleSystem.Play();
        }
        //Set the particle color.
        for (int i=0; i<m_ParticleMaterials.Count;++i)
        {
            // Colors start at the current period's value, or white if none is set.
            m_ParticleMaterials[i].color = m_ParticleColors.ContainsKey(m_CurrentTimeOfDay) ? m_ParticleColors[m_CurrentTimeOfDay] : Color.white;
        }
        m_AmbienceMusic.Initialize(m_WeatherId);
    }
    public virtual void StopEffect(bool immediate = false, Action onDone = null)
    {
        if (!immediate)
        {
            m_OnFadeUpdate = FadeOutUpdate;
        }
        m_OnFadeDone.Add(OnFadeOutDone);
        m_OnFadeDone.Add(onDone);
        for (int i = 0; i < m_ParticleSystemControllers.Count; ++i)
        {
            m_ParticleSystemControllers[i].SetFadeEmissionRate(false);
        }
        m_AmbienceMusic.StopSFX(false);
    }
    /// <summary>
    /// The subclass handler runs before the emission rates move by the same ratio.
    /// </summary>
    public virtual void OnFadeUpdate(float ratio)
    {
        if (m_OnFadeUpdate != null)
        {
            m_OnFadeUpdate(ratio);
        }
        for (int i=0; i<m_ParticleSystemControllers.Count;++i)
        {
            m_ParticleSystemControllers[i].LerpEmissionRate(ratio);
        }
    }
    public virtual void OnFadeDone()
    {
        // Working on a copy lets a callback call StartEffect or StopEffect and queue the next
        // fade's callbacks without running them in this pass. m_OnFadeUpdate is also cleared
        // first, so a handler set by a callback is kept.
        List<Action> callbacks = new List<Action>(m_OnFadeDone);
        // Cleared before the callbacks run, so each callback fires once per fade.
        m_OnFadeDone.Clear();
        m_OnFadeUpdate = null;
        foreach(Action method in callbacks)
        {
            if (method != null)
            {
                method();
            }
        }
    }
    #endregion

    #region Public Methods - Day Cycle
    //Called after the current day cycle is determined.
    public virtual void DayCycleUpdate(DayCycleController.eTimeOfDay timeOfDay, float timeOfDayRatio)
    {
        // Repeated calls with the same period keep the previous value, so a day fade blends from
        // the period before the change. Both fields start at the enum's default value.
        if (timeOfDay != m_CurrentTimeOfDay)
        {
            m_PreviousTimeOfDay = m_CurrentTimeOfDay;
        }
        m_CurrentTimeOfDay = timeOfDay;

        m_AmbienceMusic.UpdateAmbienceSFX(timeOfDay);
    }
    public virtual void BeginDayFade()
    {
        if (m_ParticleMaterials.Count > 0)
        {
            // Only the first clone is sampled, since StartEffect and DayFadeUpdate give every
            // clone the same color. With no materials, the values captured last are kept.
            Material gameMaterial   = m_ParticleMaterials[0];
            m_FadeStartColor        = gameMaterial != null ? gameMaterial.color : Color.white;
            m_FadeStartAlpha        = m_FadeStartColor.a;
        }   
    }
    public virtual void DayFadeUpdate(float ratio)
    {
        // Every material gets the same blended color; for example, ratio 0.5 from white toward
        // black gives mid grey. Color.Lerp clamps the ratio to 0..1.
        Color targetColor           = Color.Lerp(m_FadeStartColor, m_ParticleColors.ContainsKey(m_CurrentTimeOfDay) ? m_ParticleColors[m_CurrentTimeOfDay] : Color.white, ratio);
        for (int i=0; i<m_ParticleMaterials.Count;++i)
        {
            m_ParticleMaterials[i].color = targetColor;
        }
    }
    #endregion

    #region Protected Methods - Fade Effect
    protected virtual void FadeInUpdate(float ratio)
    { 
    }
    protected virtual void FadeOutUpdate(float ratio)
    {
        Color color         = Color.white;
        // Alpha follows the value captured in BeginDayFade: a start alpha of 0.8 and ratio 0.25
        // give 0.6, and RGB is left as it is.
        float targetAlpha   = m_FadeStartAlpha * (1.0f - ratio);
        for (int i=0; i<m_ParticleMaterials.Count;++i)
        {
            color           = m_ParticleMaterials[i].color;
            color.a         = targetAlpha;
            m_ParticleMaterials[i].color = color;
        }
    }
    protected virtual void OnFadeInDone()
    {
    }
    protected virtual void OnFadeOutDone()
    {
    }
    #endregion

    #region Protected Methods - Particles
    protected virtual void UpdateParticles()
    {

    }
    /// <summary>
    /// The default leaves positions unchanged; MistWeatherEffect and SandStormWeatherEffect
    /// override it.
    /// </summary>
    protected virtual Vector3 ClampParticlePosition(Vector3 position)
    {
        return position;
    }
    #endregion

    #region Private Methods - Particles

    private void InitializeParticleSystems()
    {
        if (m_ParticleSystemControllers != null)
        {
            Dictionary<Material, Material> materialCache = new Dictionary<Material, Material>();
            for (int i=0; i<m_ParticleSystemControllers.Count;++i)
            {
                ParticleSystemRenderer renderer = m_ParticleSystemControllers[i].ParticleSystem.GetComponent<ParticleSystemRenderer>();
                if (renderer != null)
                {
                    if (renderer.sharedMaterial != null)
                    {
                        // A renderer that already holds a clone is skipped, so it is not cloned
                        // again.
                        if (!materialCache.ContainsValue(renderer.sharedMaterial))
                        {
                            // Renderers that share one original material get the same clone, so
                            // one color change reaches all of them.
                            if (!materialCache.ContainsKey(renderer.sharedMaterial))
                            {
                                materialCache.Add(renderer.sharedMaterial, Instantiate(renderer.sharedMaterial));
                            }
                            renderer.sharedMaterial = materialCache[renderer.sharedMaterial];

                        }
                    }
                    else
                    {
                        // Only a warning is logged: the trail material and the controller setup
                        // below still run.
                        Debug.LogWarning(renderer.name + " particle system renderer has no main material assigned.");
                    }
                    // Trail materials go through the same cache, so they are also in
                    // m_ParticleMaterials and get the same color changes.
                    if (renderer.trailMaterial != null && !materialCache.ContainsValue(renderer.trailMaterial))
                    {
                        if (!materialCache.ContainsKey(renderer.trailMaterial))
                        {
                            materialCache.Add(renderer.trailMaterial, Instantiate(renderer.trailMaterial));
                        }
                        renderer.trailMaterial = materialCache[renderer.trailMaterial];
                    }
                }
                m_ParticleSystemControllers[i].Initialize();
            }
            // Runs once so subclasses position their particle systems right away, not only from
            // the next LateUpdate.
            UpdateParticles();
            // Only the clones are kept, each of them once, however many renderers use it.
            m_ParticleMaterials.AddRange(materialCache.Values);
        }
    }
    #endregion
}
