using System;
using UnityEngine;

public class InGameCharacterHair : CharacterHair
{
    /// <summary>
    /// Offset of the wind origin point from the centered position, scaled by the ratio of
    /// current speed to max speed. At zero speed the wind origin is the centered position.
    /// </summary>
    private static readonly Vector3 BASE_WIND_OFFSET = new Vector3(0, 12, 50);

    /// <summary>
    /// Amplitude per axis of the oscillation applied to the wind origin point.
    /// </summary>
    private static readonly Vector3 WIND_MOVEMENT_FREEDOM = new Vector3(6.0f, 1.0f, 2.0f);
    
    private const float WIND_MOVEMENT_SPEED = 2f;

    /// <summary>
    /// Where is the character's hair being blown by the wind coming from?
    /// </summary>
    private Vector3 m_WindOrigin = Vector3.zero;

    private Vector3 externalAcceleration = Vector3.zero;
    private Vector3 randomAcceleration = Vector3.zero;

    public override string CharacterName
    {
        get
        {
            // Removes the scene variant word so the name matches the shared data key.
            return base.CharacterName.Replace("InGame", string.Empty);
        }
    }

    public override void UpdateMovement()
    {
        base.UpdateMovement();

        // The offset grows with speed. Example: at half of max speed the origin sits at (0, 6, 25)
        // from the centered position. The wobble repeats about every 3.14 s (2π / 2); x and z are
        // in phase and y is a quarter cycle apart.
        m_WindOrigin = FrameUpdateVariables.CenteredPosition + (BASE_WIND_OFFSET * (FrameUpdateVariables.Speed / FrameUpdateVariables.MaxSpeed));
        m_WindOrigin.x += WIND_MOVEMENT_FREEDOM.x * Mathf.Cos(Time.time * WIND_MOVEMENT_SPEED);
        m_WindOrigin.y += WIND_MOVEMENT_FREEDOM.y * Mathf.Sin(Time.time * WIND_MOVEMENT_SPEED);
        m_WindOrigin.z += WIND_MOVEMENT_FREEDOM.z * Mathf.Cos(Time.time * WIND_MOVEMENT_SPEED);

        for (int i = 0; i < m_HairComponents.Count; i++)
        {
            // Take the component's position from the offset and finalize the external accelerations direction as it comes AT the hair.
            externalAcceleration = m_HairComponents[i].transform.position - m_WindOrigin;
            // The random part is scaled per axis by the wind vector, so it grows with distance
            // from the wind origin and is zero on any axis where the wind is zero.
            randomAcceleration = UnityEngine.Random.insideUnitSphere;

            randomAcceleration.x *= m_RandomAcceleration.x * externalAcceleration.x;
            randomAcceleration.y *= m_RandomAcceleration.y * externalAcceleration.y;
            randomAcceleration.z *= m_RandomAcceleration.z * externalAcceleration.z;

            // And set those vars to the cloth components on this hair.
            m_HairComponents[i].Cloth.externalAcceleration = externalAcceleration;
            m_HairComponents[i].Cloth.randomAcceleration = randomAcceleration;
        }
    }
}
