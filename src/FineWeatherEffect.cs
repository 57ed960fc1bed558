/*
 * Shows a sun and a moon that move between per-time-of-day start and end transforms, and keeps a
 * lens flare tied to the sun. DayCycleUpdate places the sky items and then calls
 * UpdateLensFlarePosition, so the flare follows the sun position set in that same call. The
 * fade-in and fade-out steps of the base fade flow move the flare brightness toward the
 * per-time-of-day value and set the alpha of every renderer under the sun and moon. DayFadeUpdate
 * blends the flare brightness from the previous time of day's value to the current one.
 */
using UnityEngine;
using System.Collections.Generic;
using JalriZa.Extensions;

public class FineWeatherEffect : WeatherEffect
{
    /// <summary>
    /// Key passed to CameraManager in Initialize to find the camera that the flare is placed
    /// relative to.
    /// </summary>
    private const string LENS_FLARE_CAMERA_NAME = "PerspectiveCamera";

    [System.Serializable]
    public struct sSkyItemPositions
    {
        public Transform Start;
        public Transform End;
    }
    #region Serialized Variables
    [Header("Lens Flare")]
    [SerializeField]
    protected LensFlare             m_LensFlare;
    [SerializeField]
    protected float                 m_LensFlareDepth            = 200.0f;
    [SerializeField]
    protected FloatDataDictionary   m_LensFlareBrightness;

    [Header("Sky Items")]
    [SerializeField]
    protected GameObject            m_Sun;
    [SerializeField]
    protected SkyPositionsDictionary m_SunPositions;
    [SerializeField]
    protected GameObject            m_Moon;
    [SerializeField]
    protected SkyPositionsDictionary m_MoonPositions;
    #endregion

    #region Private Variables
    private Camera                  m_LensFlareCamera;
    private List<Renderer>          m_SunRenderers          = new List<Renderer>();
    private List<Renderer>          m_MoonRenderers         = new List<Renderer>();
    #endregion

	#region Unity Methods
    public override void Initialize()
    {
        base.Initialize();
        if (m_Sun != null)
        {
            // Inactive children are included, so the lists stay complete after DayCycleUpdate has
            // deactivated the sun or moon.
            m_SunRenderers = new List<Renderer>(m_Sun.GetComponentsInChildren<Renderer>(true));
        }
        if (m_Moon != null)
        {
            m_MoonRenderers = new List<Renderer>(m_Moon.GetComponentsInChildren<Renderer>(true));
        }
        // The camera is looked up only once; a camera that is already set is kept on later calls.
        if (m_LensFlareCamera == null)
        {
            m_LensFlareCamera = CameraManager.Instance[LENS_FLARE_CAMERA_NAME];
        }
    }
    public override void DayFadeUpdate(float ratio)
    {
        base.DayFadeUpdate(ratio);
        // The previous period's brightness is the start of the blend, or 0 when that period has no
        // entry.
        float previousBrightness = m_LensFlareBrightness.ContainsKey(m_PreviousTimeOfDay) ? m_LensFlareBrightness[m_PreviousTimeOfDay] : 0.0f;
        if (m_LensFlare != null)
        {
            if (m_LensFlareBrightness.ContainsKey(m_CurrentTimeOfDay))
            { 
                // Brightness is only written while it is at or below the current target, so a
                // flare already brighter than the target keeps its value. Example: previous 0.5,
                // target 1.0 and ratio 0.5 give 0.75.
                if (m_LensFlare.brightness <= m_LensFlareBrightness[m_CurrentTimeOfDay])
                {
                    m_LensFlare.brightness = Mathf.Lerp(previousBrightness, m_LensFlareBrightness[m_CurrentTimeOfDay], ratio);
                }
            }
            else
            {
                // With no entry for the current period, the flare fades from the previous value
                // down to 0.
                m_LensFlare.brightness = Mathf.Lerp(previousBrightness, 0.0f, ratio);   
            }
        }
    }
    public override void DayCycleUpdate(DayCycleController.eTimeOfDay timeOfDay, float timeOfDayRatio)
    {
        base.DayCycleUpdate(timeOfDay, timeOfDayRatio);
        // The linear ratio through the current period is eased with the Quad in-out curve before
        // it drives position and scale.
        float positionRatio = InterpolationAnimation.GetInterpolationRatio(0.0f, 1.0f, timeOfDayRatio, InterpolationAnimation.EaseInOutType.Quad);
        if (m_Sun != null)
        {
            // The sun is shown only when this period has an entry with both transforms set;
            // otherwise it is hidden for the period.
            if (m_SunPositions.Keys.Contains(timeOfDay) && m_SunPositions[timeOfDay].Start != null && m_SunPositions[timeOfDay].End != null)
            {
                m_Sun.SetActive(true);
                m_Sun.transform.position = Vector3.Lerp(m_SunPositions[timeOfDay].Start.position, m_SunPositions[timeOfDay].End.position, positionRatio);
                m_Sun.transform.localScale = Vector3.Lerp(m_SunPositions[timeOfDay].Start.localScale, m_SunPositions[timeOfDay].End.localScale, positionRatio);
            }
            else
            {
                m_Sun.SetActive(false);
            }
        }

        if (m_Moon != null)
        {
            if (m_MoonPositions.Keys.Contains(timeOfDay) && m_MoonPositions[timeOfDay].Start != null && m_MoonPositions[timeOfDay].End != null)
            {
                m_Moon.SetActive(true);
                m_Moon.transform.position = Vector3.Lerp(m_MoonPositions[timeOfDay].Start.position, m_MoonPositions[timeOfDay].End.position, positionRatio);
                m_Moon.transform.localScale = Vector3.Lerp(m_MoonPositions[timeOfDay].Start.localScale, m_MoonPositions[timeOfDay].End.localScale, positionRatio);
            }
            else
            {
                m_Moon.SetActive(false);
            }
        }
        // Runs last so the flare uses the sun position set above.
        UpdateLensFlarePosition();
    }
    #endregion

    #region Protected Methods - Fade Effect
    protected override void FadeInUpdate(float ratio)
    {
        base.FadeInUpdate(ratio);
        // Fade-in only raises the flare while it is below the target, lerping up from 0; the sun
        // and moon alpha follows the ratio directly.
        if (m_LensFlare != null && m_LensFlareBrightness.ContainsKey(m_CurrentTimeOfDay) && m_LensFlare.brightness < m_LensFlareBrightness[m_CurrentTimeOfDay])
        { 
            m_LensFlare.brightness = Mathf.Lerp(0.0f, m_LensFlareBrightness[m_CurrentTimeOfDay], ratio);
        }
        m_SunRenderers.SetRendererAlpha(ratio, false);
        m_MoonRenderers.SetRendererAlpha(ratio, false);
    }
    protected override void FadeOutUpdate(float ratio)
    {
        base.FadeOutUpdate(ratio);
        if (m_LensFlare != null && m_LensFlareBrightness.ContainsKey(m_CurrentTimeOfDay) && m_LensFlare.brightness <= m_LensFlareBrightness[m_CurrentTimeOfDay])
        { 
            m_LensFlare.brightness = Mathf.Lerp(m_LensFlareBrightness[m_CurrentTimeOfDay], 0.0f, ratio);
        }
        // Alpha runs the opposite way: ratio 0.25 leaves alpha at 0.75.
        m_SunRenderers.SetRendererAlpha(1.0f - ratio, false);
        m_MoonRenderers.SetRendererAlpha(1.0f - ratio, false);
    }
    protected override void OnFadeInDone()
    {
        base.OnFadeInDone();
        // Sets the end values directly, so the final state does not depend on the last ratio
        // passed to FadeInUpdate.
        if (m_LensFlare != null && m_LensFlareBrightness.ContainsKey(m_CurrentTimeOfDay) && m_LensFlare.brightness <= m_LensFlareBrightness[m_CurrentTimeOfDay])
        { 
            m_LensFlare.brightness = m_LensFlareBrightness[m_CurrentTimeOfDay];
        }
        m_SunRenderers.SetRendererAlpha(1.0f, false);
        m_MoonRenderers.SetRendererAlpha(1.0f, false);
    }
    protected override void OnFadeOutDone()
    {
        base.OnFadeOutDone();
        if (m_LensFlare != null)
        {
            m_LensFlare.brightness = 0.0f;
        }
        m_SunRenderers.SetRendererAlpha(0.0f, false);
        m_MoonRenderers.SetRendererAlpha(0.0f, false);
    }
    #endregion

    #region Protected Methods - Sky Items
    protected virtual void UpdateLensFlarePosition()
    {
        if (m_LensFlare != null && m_LensFlareCamera != null)
        {
            // The flare follows the sun's active state, so hiding the sun in DayCycleUpdate also
            // disables the flare.
            if (m_Sun.activeSelf)
            {
                m_LensFlare.enabled = true;
                // The camera-to-sun vector is scaled so that its z part equals m_LensFlareDepth.
                // Example: camera at z 0, sun at z 1000 and depth 200 give ratio 0.2, which puts
                // the flare at z 200 on the line to the sun.
                Vector3 distance = m_Sun.transform.position - m_LensFlareCamera.transform.position;
                float ratio = 0.0f;
                // A sun at or behind the camera in z leaves ratio at 0, which puts the flare at
                // the camera position.
                if (distance.z > 0.0f)
                {
                    ratio = m_LensFlareDepth / distance.z;
                }

                m_LensFlare.transform.position = m_LensFlareCamera.transform.position + (distance * ratio);
            }
            else
            {
                m_LensFlare.enabled = false;
            }
        }
    }
    #endregion
}
