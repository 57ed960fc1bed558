/*
 * Snaps the height of a particle position to the nearest path point plus m_ParticleGroundOffset,
 * keeping x and z.
 */
using UnityEngine;

public class MistWeatherEffect : FineWeatherEffect
{
    protected override Vector3 ClampParticlePosition(Vector3 position)
    {
        position.y = FrameUpdateVariables.PathPoints[FrameUpdateVariables.FindClosestPathPointIndex(position)].y + m_ParticleGroundOffset;
        return position;
    }
}
