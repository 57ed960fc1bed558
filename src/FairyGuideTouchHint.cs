using UnityEngine;

/// <summary>
/// The ripple around the fairy that shows she can be tapped.
/// </summary>
public class FairyGuideTouchHint : MonoBehaviour
{
    [SerializeField] private ParticleSystem m_Ripple;

    public void PlayTouchRipple()
    {
        if (m_Ripple != null)
        {
            m_Ripple.Stop();
            m_Ripple.Play();
        }
    }

    /// <summary>
    /// Scales the ripple with the fairy.
    /// </summary>
    public void Resize(float factor)
    {
        transform.localScale *= factor;
    }
}
