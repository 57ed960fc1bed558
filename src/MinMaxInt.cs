using System;

/// <summary>
/// An inclusive range of ints, edited in the inspector.
/// </summary>
[Serializable]
public class MinMaxInt
{
    public int Min;
    public int Max;

    public MinMaxInt()
    {
    }

    public MinMaxInt(int min, int max)
    {
        Min = min;
        Max = max;
    }

    /// <summary>
    /// A random int from Min to Max, both included.
    /// </summary>
    public int GetRandomValue()
    {
        return UnityEngine.Random.Range(Min, Max + 1);
    }
}
