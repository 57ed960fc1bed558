/*
 * Lifts particle positions to at least m_ParticleGroundOffset above the nearest path point and
 * leaves higher positions alone.
 */
using UnityEngine;

public class SandStormWeatherEffect : MistWeatherEffect
{
	protected override Vector3 ClampParticlePosition(Vector3 position)
    {
        float groundHeight  = FrameUpdateVariables.PathPoints[FrameUpdateVariables.FindClosestPathPointIndex(position)].y;
        // Example: ground 5 and offset 1 turn y 3 into 6, while y 20 stays 20.
        position.y          = Mathf.Max(position.y, groundHeight + m_ParticleGroundOffset);
        return position;
    }
}
