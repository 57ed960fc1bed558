using System;
using UnityEngine;

/// <summary>
/// A range of floats, edited in the inspector.
/// </summary>
[Serializable]
public class MinMaxFloat
{
    public float Min;
    public float Max;

    public MinMaxFloat()
    {
    }

    public MinMaxFloat(float min, float max)
    {
        Min = min;
        Max = max;
    }

    public float GetRandomValue()
    {
        return UnityEngine.Random.Range(Min, Max);
    }

    /// <summary>
    /// The value at t along the range, t clamped to 0..1.
    /// </summary>
    public float Lerp(float t)
    {
        return Mathf.Lerp(Min, Max, t);
    }
}
