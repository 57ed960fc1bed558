using UnityEngine;

/// <summary>
/// Tiered game object optimization.
/// Drag on any game object, and when the tiered optimizer is done, the object will disable it if it
/// flags that the Tier is satisfied
/// </summary>
public class TieredGameObjectOptimization : MonoBehaviour, ITieredOptimization
{
    [SerializeField]
    private bool m_IsEnabled_HighEnd = true;

    [SerializeField]
    private bool m_IsEnabled_MidEnd = true;

    [SerializeField]
    private bool m_IsEnabled_LowEnd = true;

    [SerializeField]
    private bool m_IsEnabled_AndroidLowEnd = true;

    /// <summary>
    /// Call the setter for the optimization.
    /// </summary>
    void Awake()
    {
        // The helper is expected to call back one of the tier methods below. A method can only
        // deactivate the object and never turns it back on.
        TieredOptimizationHelper.Optimize(this);
    }

    /// <summary>
    /// Disables the object if it is not enabled for the low end tier.
    /// </summary>
    public void LowEndOptimization()
    {
        if (!m_IsEnabled_LowEnd)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Disables the object if it is not enabled for the mid end tier.
    /// </summary>
    public void MidEndOptimization()
    {
        if (!m_IsEnabled_MidEnd)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Disables the object if it is not enabled for the high end tier.
    /// </summary>
    public void HighEndOptimization()
    {
        if (!m_IsEnabled_HighEnd)
        {
            gameObject.SetActive(false);
        }
    }

    public void LowEndAndroidOptimization()
    {
        if (!m_IsEnabled_AndroidLowEnd)
        {
            gameObject.SetActive(false);
        }
    }
}
