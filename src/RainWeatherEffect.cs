/*
 * In each LateUpdate, keeps every particle system at a fixed height above the path point nearest
 * this object and tilts it by speed.
 */
using UnityEngine;

public class RainWeatherEffect : WeatherEffect
{
    [SerializeField]
    private MinMaxFloat             m_SystemRotationRange = new MinMaxFloat(90.0f, 180.0f);

    protected override void UpdateParticles()
    {
        base.UpdateParticles();
        // One ground height, taken from the path point nearest this object, serves all the
        // systems.
        float groundHeight  = FrameUpdateVariables.PathPoints[FrameUpdateVariables.FindClosestPathPointIndex(transform.position)].y;
        Vector3 position    = Vector3.zero;
        Vector3 rotation    = Vector3.zero;
        // The tilt is taken from m_SystemRotationRange by the speed fraction Speed / MaxSpeed; the
        // y and z rotation stay 0.
        rotation.x          = m_SystemRotationRange.Lerp(FrameUpdateVariables.Speed / FrameUpdateVariables.MaxSpeed);
        int count           = m_ParticleSystemControllers.Count;
        for (int i=0; i<count;++i)
        {
            position        = m_ParticleSystemControllers[i].ParticleSystem.transform.position;
            position.y      = groundHeight + m_ParticleSystemGroundOffset;
            m_ParticleSystemControllers[i].ParticleSystem.transform.position = position;
            m_ParticleSystemControllers[i].ParticleSystem.transform.localEulerAngles = rotation;
        }
    }
}
