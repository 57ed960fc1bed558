using UnityEngine;

/// <summary>
/// Eases a value from a start to a target over a duration of game time, and the easing curves
/// themselves: each static curve maps t (0 to 1) to a value going from "from" to "to".
/// </summary>
public class InterpolateValue
{
    public enum EaseType
    {
        Linear,
        QuadOut,
        CubeIn,
        CircIn,
        CircOut,
        ExpoIn
    }

    private EaseType m_EaseType;
    private float m_StartTime;
    private float m_Duration;

    public bool IsInterpolating { get; private set; }

    public float StartValue { get; private set; }

    public float TargetValue { get; private set; }

    /// <summary>
    /// Share of the duration gone, from 0 to 1.
    /// </summary>
    public float CurrentRatio
    {
        get { return m_Duration > 0f ? Mathf.Clamp01((Time.time - m_StartTime) / m_Duration) : 1f; }
    }

    public void StartDurationInterpolation(float startValue, float targetValue, float duration, EaseType easeType)
    {
        StartValue = startValue;
        TargetValue = targetValue;
        m_Duration = duration;
        m_EaseType = easeType;
        m_StartTime = Time.time;
        IsInterpolating = true;
    }

    public void StopInterpolation()
    {
        IsInterpolating = false;
    }

    /// <summary>
    /// The eased value now; the interpolation ends once the duration is gone.
    /// </summary>
    public float GetValue()
    {
        float ratio = CurrentRatio;

        if (ratio >= 1f)
        {
            IsInterpolating = false;
        }

        return Ease(m_EaseType, ratio, TargetValue, StartValue);
    }

    private static float Ease(EaseType easeType, float t, float to, float from)
    {
        switch (easeType)
        {
            case EaseType.QuadOut:
                return QuadOut(t, to, from);
            case EaseType.CubeIn:
                return CubeIn(t, to, from);
            case EaseType.CircIn:
                return CircIn(t, to, from);
            case EaseType.CircOut:
                return CircOut(t, to, from);
            case EaseType.ExpoIn:
                return ExpoIn(t, to, from);
            default:
                return Mathf.LerpUnclamped(from, to, t);
        }
    }

    public static float QuadOut(float t, float to, float from)
    {
        return Mathf.LerpUnclamped(from, to, 1f - (1f - t) * (1f - t));
    }

    public static float CubeIn(float t, float to, float from)
    {
        return Mathf.LerpUnclamped(from, to, t * t * t);
    }

    public static float CircIn(float t, float to, float from)
    {
        return Mathf.LerpUnclamped(from, to, 1f - Mathf.Sqrt(Mathf.Max(0f, 1f - t * t)));
    }

    public static float CircOut(float t, float to, float from)
    {
        return Mathf.LerpUnclamped(from, to, Mathf.Sqrt(Mathf.Max(0f, 1f - (t - 1f) * (t - 1f))));
    }

    public static float ExpoIn(float t, float to, float from)
    {
        return Mathf.LerpUnclamped(from, to, t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f)));
    }
}
