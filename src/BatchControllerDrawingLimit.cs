using System;
using UnityEngine;

/// <summary>
/// How batches of scenery appear: the distance from the rider at which they are fully drawn (they
/// fade in on the way there, with the transparency shader), or, at 0, drawn at once.
/// </summary>
[Serializable]
public struct BatchControllerDrawingLimit
{
    [SerializeField] private float m_Distance;
    [SerializeField] private string m_TransparencyShader;

    public bool IsEnabled
    {
        get { return m_Distance > 0f; }
    }

    public float Distance
    {
        get { return m_Distance; }
    }

    public string TransparencyShader
    {
        get { return m_TransparencyShader; }
    }
}
