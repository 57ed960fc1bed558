/*
 * Shakes the object's local rotation after each StartShake call. StartShake adds trauma, and every
 * frame Update turns it into a random rotation that shrinks as the trauma decays. When the trauma
 * reaches zero, Update resets the rotation once.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    private const float INITIAL_TRAUMA_LEVEL = 1f;

    [Header("Smoothing")]
    [SerializeField] private float m_SmoothStep;

    [Header("Axis Lock")]
    [SerializeField] private bool m_LockXAxis;
    [SerializeField] private bool m_LockYAxis;
    [SerializeField] private bool m_LockZAxis;

    [Header("Shake Values")]
    [SerializeField] private float m_Amplitutde = 2; // The max point the shake can reach
    [SerializeField] private float m_Recovery = 1;

    private float m_TraumaLevel = 0;
    private bool m_IsRunning;

    /// <summary>
    /// Per-axis multiplier for the random offset: 0 for a locked axis and 1 for a free one, so
    /// Scale zeroes the locked rotation components.
    /// </summary>
    private Vector3 LockedAxes
    {
        get { return new Vector3(m_LockXAxis ? 0 : 1, m_LockYAxis ? 0 : 1, m_LockZAxis ? 0 : 1); }
    }

    void Update()
    {
        if (m_TraumaLevel > 0)
        {
            Vector3 randomizedVec = Random.insideUnitSphere * (m_TraumaLevel * m_Amplitutde);
            randomizedVec.Scale(LockedAxes);

            if (m_SmoothStep > 0)
            {
                transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(randomizedVec), Time.deltaTime * m_SmoothStep);
            }
            else
            {
                transform.localRotation = Quaternion.Euler(randomizedVec);
            }

            // With recovery 1, a trauma of 1 lasts about one second. A stacked trauma of 2 is
            // clamped back to at most 1 on the first frame.
            m_TraumaLevel = Mathf.Clamp01(m_TraumaLevel - m_Recovery * Time.deltaTime);
        }
        else if(m_IsRunning)
        {
            m_IsRunning = false;
            transform.localRotation = Quaternion.identity;
        }
    }

    [ContextMenu("Shake Camera")]
    public void StartShake()
    {
        m_TraumaLevel += INITIAL_TRAUMA_LEVEL;
        m_IsRunning = true;
    }
}
