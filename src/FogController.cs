/*
 * Controls the global render fog: the tier methods set the fog mode, density and color defaults,
 * and fades lerp the RenderSettings fog from its values at BeginFade to a target. BeginFade must
 * run before OnFadeUpdate, because the start and target values are only set there.
 */
using UnityEngine;

public class FogController : MonoBehaviour, ITieredOptimization
{
    private static readonly Color DEFAULT_FOG_COLOR = Color.white;
    private const float DEFAULT_FOG_DENSITY = 0.004f;
    private const FogMode DEFAULT_FOG_MODE = FogMode.ExponentialSquared;

    [SerializeField]
    protected AerialPerspective m_AerialPerspective;

    private float m_StartDensity;
    private Color m_StartColor;

    private float m_TargetDensity;
    private Color m_TargetColor;

    private void Awake()
    {
        TieredOptimizationHelper.Optimize(this);
    }

    private void OnDestroy()
    {
        // Fog is a global render setting, so it is switched off when this controller goes away.
        RenderSettings.fog = false;
    }

    public void BeginFade(float targetDensity, Color targetColor)
    {
        // Starting values are read from the live settings, so a fade begun during another fade
        // continues from the current blend.
        m_StartDensity = RenderSettings.fogDensity;
        m_StartColor = RenderSettings.fogColor;
        m_TargetDensity = targetDensity;
        m_TargetColor = targetColor;
    }

    public void OnFadeUpdate(float ratio)
    {
        // Mathf.Lerp and Color.Lerp clamp the ratio to 0..1.
        RenderSettings.fogDensity = Mathf.Lerp(m_StartDensity, m_TargetDensity, ratio);
        RenderSettings.fogColor = Color.Lerp(m_StartColor, m_TargetColor, ratio);
        if (m_AerialPerspective != null)
        {
            // Called after both fog values are written for this step.
            m_AerialPerspective.OnFogUpdate();
        }
    }

    public void HighEndOptimization()
    {
        RenderSettings.fog = true;
        RenderSettings.fogMode = DEFAULT_FOG_MODE;
        RenderSettings.fogDensity = DEFAULT_FOG_DENSITY;
        RenderSettings.fogColor = DEFAULT_FOG_COLOR;
    }

    public void MidEndOptimization()
    {
        HighEndOptimization();
    }

    public void LowEndOptimization()
    {
        RenderSettings.fog = true;
        // The low tier uses plain exponential fog instead of exponential squared; the other
        // defaults match the high tier.
        RenderSettings.fogMode = FogMode.Exponential;
        RenderSettings.fogDensity = DEFAULT_FOG_DENSITY;
        RenderSettings.fogColor = DEFAULT_FOG_COLOR;
    }

    public virtual void LowEndAndroidOptimization()
    {
        LowEndOptimization();
    }
}
