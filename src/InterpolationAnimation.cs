using UnityEngine;

/// <summary>
/// Eased progress of a value through a range.
/// </summary>
public static class InterpolationAnimation
{
    public enum EaseInOutType
    {
        Linear,
        Quad
    }

    /// <summary>
    /// Where current stands between start and end (0 to 1), eased in and out.
    /// </summary>
    public static float GetInterpolationRatio(float start, float end, float current, EaseInOutType easeType)
    {
        float t = Mathf.Approximately(start, end) ? 1f : Mathf.Clamp01((current - start) / (end - start));

        switch (easeType)
        {
            case EaseInOutType.Quad:
                return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            default:
                return t;
        }
    }
}
