/*
 * Drives a fog renderer's material. Each unpaused frame it scrolls a noise offset by the per-frame
 * DeltaMovement. Fades and day-cycle blends set the material's alpha and vertical fade from
 * per-time-of-day entries in m_FogData.
 */
using UnityEngine;

public class FogWeatherEffect : WeatherEffect
{
    [System.Serializable]
    public struct sFogData
    {
        /// <summary>
        /// Target material alpha for one time of day.
        /// </summary>
        public float Alpha;
        /// <summary>
        /// Value written to the material's _VerticalFadeAmount during day blends.
        /// </summary>
        public float VerticalFadeAmount;
    }

    #region Serialized Variables
    [SerializeField]
    protected Renderer              m_FogRenderer;

    [SerializeField]
    protected Vector2               m_FogOffsetMultiplier;

    [SerializeField]
    protected FogDataDictionary     m_FogData;
    #endregion

    #region Private Variables
    protected Vector4               m_NoiseOffset = Vector4.zero;
    #endregion
    
    protected override void Update()
    {
        base.Update();
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }
        // The offset advances by this frame's movement, scaled per axis; x follows DeltaMovement.x
        // and y follows DeltaMovement.z.
        m_NoiseOffset.x += Time.deltaTime * FrameUpdateVariables.DeltaMovement.x * m_FogOffsetMultiplier.x;
        // Wraps the offset. C# % keeps the sign, so the value stays within -1..1: 1.2 becomes 0.2
        // and -1.3 becomes -0.3.
        m_NoiseOffset.x %= 1.0f;

        m_NoiseOffset.y += Time.deltaTime * FrameUpdateVariables.DeltaMovement.z * m_FogOffsetMultiplier.y;
        m_NoiseOffset.y %= 1.0f;

        m_FogRenderer.material.SetVector("_NoiseOffset", m_NoiseOffset);
    }
    public override void DayFadeUpdate(float ratio)
    {
        base.DayFadeUpdate(ratio);
        Color fogColor = m_FogRenderer.material.color;

        // Reads the entries for both the previous and the current period without checking for
        // them, so m_FogData needs an entry for each time of day that is reached.
        fogColor.a = Mathf.Lerp(m_FogData[m_PreviousTimeOfDay].Alpha, m_FogData[m_CurrentTimeOfDay].Alpha, ratio);
        m_FogRenderer.material.color = fogColor;

        float verticalFade = Mathf.Lerp(m_FogData[m_PreviousTimeOfDay].VerticalFadeAmount, m_FogData[m_CurrentTimeOfDay].VerticalFadeAmount, ratio);
        m_FogRenderer.material.SetFloat("_VerticalFadeAmount", verticalFade);
    }
    protected override void FadeInUpdate(float ratio)
    {
        base.FadeInUpdate(ratio);
        Color fogColor      = m_FogRenderer.material.color;
        // Fade-in starts from alpha 0 whatever the material's current alpha is; fade-out mirrors
        // this, going from the target down to 0.
        fogColor.a          = Mathf.Lerp(0.0f, m_FogData[m_CurrentTimeOfDay].Alpha, ratio);
        m_FogRenderer.material.color = fogColor;
    }
    protected override void FadeOutUpdate(float ratio)
    {
        base.FadeOutUpdate(ratio);
        Color fogColor      = m_FogRenderer.material.color;
        fogColor.a          = Mathf.Lerp(m_FogData[m_CurrentTimeOfDay].Alpha, 0.0f, ratio);
        m_FogRenderer.material.color = fogColor;
    }
}
