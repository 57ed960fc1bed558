using UnityEngine;

/// <summary>
/// An effect put on a lethal obstacle (a fragile one breaks when the rider runs into it). It sits
/// on the obstacle's collision effect until it is released.
/// </summary>
public class ObstacleEffect : MonoBehaviour
{
    [SerializeField] private bool m_IsFragile = true;
    [SerializeField] private ParticleSystem m_HitParticles;

    public bool IsFragile { get { return m_IsFragile; } }

    public void Initialize(LethalObstacle obstacle, Transform anchor)
    {
        transform.SetParent(anchor, false);
        transform.localPosition = Vector3.zero;
        gameObject.SetActive(true);
    }

    public void OnHit()
    {
        if (m_HitParticles != null)
        {
            m_HitParticles.Play(true);
        }
    }

    /// <summary>
    /// Takes the effect off its obstacle.
    /// </summary>
    public void ReleaseEffect()
    {
        if (m_HitParticles != null)
        {
            m_HitParticles.Stop();
        }

        transform.SetParent(null, false);
        gameObject.SetActive(false);
    }
}
