/*
 * Orbits two ember particles, or three when the third particle and trail are both assigned, around
 * this object's position in its XY plane. Each particle has a trail object on a slightly smaller
 * circle, turned to point at the centre. Awake fixes the radius, trail lag and spacing according
 * to whether the ember is large. Update then moves every piece each frame from one shared angle
 * that keeps decreasing.
 */
using UnityEngine;

public class EmberParticle : MonoBehaviour
{
    #region Static Values

    private const float PARTICLE_SPEED = 3;
    private const float FULL_ROTATION = 360;
    private const float HALF_ROTATION = 135;
    private const float THIRD_ROTATION = 90;
    private const float SMALL_EMBER_TRAIL_OFFSET = 0.65f;
    private const float LARGE_EMBER_TRAIL_OFFSET = 0.45f;
    private const float SMALL_EMBER_ELLIPSE_MAJOR = 0.3f;
    private const float LARGE_EMBER_ELLIPSE_MAJOR = 0.525f;
    private const float ELLIPSE_MAJOR_TRAIL_OFFSET = .03f;

    #endregion

    #region Public Variables

    [SerializeField]
    private GameObject m_Particle1 = null;
    [SerializeField]
    private GameObject m_Particle2 = null;
    [SerializeField]
    private GameObject m_Particle3 = null;
    [SerializeField]
    private Transform m_TrailObject1 = null;
    [SerializeField]
    private Transform m_TrailObject2 = null;
    [SerializeField]
    private Transform m_TrailObject3 = null;

    private bool m_IsLargeEmber = false;
    private float m_Alpha = 0;
    private Vector3 m_Point = Vector3.zero;
    private float m_EllipseMajor;
    private float m_TrailOffset;
    private float m_EllipseMajorTrailOffset;
    private float m_Step; // Spacing for particles

    #endregion

    #region Unity Engine Methods

    protected void Awake()
    {
        // checking for lager emeber values
        if (m_Particle3 != null && m_TrailObject3 != null)
        {
            m_IsLargeEmber = true;
        }

        m_EllipseMajor = m_IsLargeEmber ? LARGE_EMBER_ELLIPSE_MAJOR : SMALL_EMBER_ELLIPSE_MAJOR;
        m_TrailOffset = m_IsLargeEmber ? LARGE_EMBER_TRAIL_OFFSET : SMALL_EMBER_TRAIL_OFFSET;
        // Trails orbit 0.03 inside the particles: at radius 0.27 for small embers and 0.495 for
        // large ones.
        m_EllipseMajorTrailOffset = m_EllipseMajor - ELLIPSE_MAJOR_TRAIL_OFFSET;
        // Updating Step based on ember spawn type
        m_Step = m_IsLargeEmber ? THIRD_ROTATION : HALF_ROTATION;

    }

    /// <summary>
    /// With PARTICLE_SPEED 3 the angle falls by 3 per second of frame time: at 60 fps that is about
    /// 0.05 per frame. Each trail sits at its particle's angle plus the trail offset, on the inner
    /// circle.
    /// </summary>
    protected void Update()
    {
        // Decrease the angle gradually
        m_Alpha -= Time.deltaTime * PARTICLE_SPEED % FULL_ROTATION;

        // Movement
        m_Particle1.transform.position = RotateParticle(transform.position, m_Alpha, m_EllipseMajor);
        // The second particle sits one step ahead of the first.
        m_Particle2.transform.position = RotateParticle(transform.position, m_Alpha + m_Step, m_EllipseMajor);
        m_TrailObject1.position = RotateParticle(transform.position, m_Alpha + m_TrailOffset, m_EllipseMajorTrailOffset);
        m_TrailObject2.position = RotateParticle(transform.position, m_Alpha + m_Step + m_TrailOffset, m_EllipseMajorTrailOffset);

        // Force particles to face the center of the rotation. 
        m_TrailObject1.up = (transform.position - m_TrailObject1.position).normalized;
        m_TrailObject2.up = (transform.position - m_TrailObject2.position).normalized;

        if (m_IsLargeEmber)
        {
            // The third particle sits two steps ahead of the first, and its trail follows the same
            // offset and facing rules.
            m_Particle3.transform.position = RotateParticle(transform.position, m_Alpha + m_Step + m_Step, m_EllipseMajor);
            m_TrailObject3.position = RotateParticle(transform.position, m_Alpha + m_Step + m_Step + m_TrailOffset, m_EllipseMajorTrailOffset);
            m_TrailObject3.up = (transform.position - m_TrailObject3.position).normalized;
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Updates the position based on an angle and a point
    /// </summary>
    private Vector3 RotateParticle(Vector3 point, float angle, float ellipseMajor)
    {
        float x = 0;
        float y = 0;
        float z = point.z - 0.01f; // Particles need to be placed slightly in front.
        // Both axes use the same radius, so the path is a circle: angle 0 puts the point
        // ellipseMajor to the right of the centre.
        x = point.x + ellipseMajor * Mathf.Cos(angle);
        y = point.y + ellipseMajor * Mathf.Sin(angle);
        return new Vector3(x, y, z);
    }

    #endregion
}
