using UnityEngine;

/// <summary>
/// Gives a path item's model a random offset, turn and size, so repeated items do not look alike.
/// </summary>
public class LocalTransformVariation : MonoBehaviour
{
    [Header("Position")]
    [SerializeField] private Vector3 m_MaxPositionOffset = Vector3.zero;

    [Header("Rotation (degrees)")]
    [SerializeField] private Vector3 m_MaxRotationOffset = Vector3.zero;

    [Header("Uniform Scale")]
    [SerializeField] private float m_MinScale = 1f;
    [SerializeField] private float m_MaxScale = 1f;

    private Transform m_ScaledTarget;
    private Vector3 m_OriginalScale = Vector3.one;

    /// <summary>
    /// Applies a new random variation to the target's local pose: on top of its current pose when
    /// additive, else in place of it (from the origin, no turn). The size is always a variation of
    /// the target's size when first seen, so it never builds up.
    /// </summary>
    public void ApplyRandomChanges(Transform target, bool additive)
    {
        if (m_ScaledTarget != target)
        {
            m_ScaledTarget = target;
            m_OriginalScale = target.localScale;
        }

        Vector3 positionOffset = new Vector3(RandomSigned(m_MaxPositionOffset.x), RandomSigned(m_MaxPositionOffset.y), RandomSigned(m_MaxPositionOffset.z));
        Quaternion rotationOffset = Quaternion.Euler(RandomSigned(m_MaxRotationOffset.x), RandomSigned(m_MaxRotationOffset.y), RandomSigned(m_MaxRotationOffset.z));
        float scale = Random.Range(Mathf.Min(m_MinScale, m_MaxScale), Mathf.Max(m_MinScale, m_MaxScale));

        if (additive)
        {
            target.localPosition += positionOffset;
            target.localRotation = target.localRotation * rotationOffset;
        }
        else
        {
            target.localPosition = positionOffset;
            target.localRotation = rotationOffset;
        }

        target.localScale = m_OriginalScale * scale;
    }

    private static float RandomSigned(float maximum)
    {
        return Random.Range(-maximum, maximum);
    }
}
