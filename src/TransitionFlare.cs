using UnityEngine;

/// <summary>
/// The lens flare that floods the screen while the ride passes from one biome to the next.
/// </summary>
public class TransitionFlare : MonoBehaviour
{
    [SerializeField] private LensFlare m_Flare;

    private float m_FullBrightness = 1f;

    public bool IsEnabled
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    /// <summary>
    /// Sets the brightness reached at full flare; when reset, the flare starts dark.
    /// </summary>
    public void Initialize(float fullBrightness, bool resetBrightness)
    {
        m_FullBrightness = fullBrightness;

        if (resetBrightness)
        {
            LerpBrightness(0f);
        }
    }

    /// <summary>
    /// Brightness at a share (0..1) of the full flare.
    /// </summary>
    public void LerpBrightness(float ratio)
    {
        if (m_Flare != null)
        {
            m_Flare.brightness = Mathf.Lerp(0f, m_FullBrightness, ratio);
        }
    }
}
