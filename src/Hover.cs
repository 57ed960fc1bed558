using UnityEngine;

/// <summary>
/// Floats its object around where it is while IsHovering: up and down, and side to side at half
/// the speed.
/// </summary>
public class Hover : MonoBehaviour
{
    [SerializeField] private bool m_IsHovering = true;
    [SerializeField] private float m_HorizontalFloatDistance = 5f;
    [SerializeField] private float m_VerticalFloatDistance = 10f;
    [SerializeField] private float m_VerticalFloatSpeed = 2f;

    private Vector3 m_Offset;
    private float m_Time;

    public bool IsHovering
    {
        get { return m_IsHovering; }
        set { m_IsHovering = value; }
    }

    public float HorizontalFloatDistance
    {
        get { return m_HorizontalFloatDistance; }
        set { m_HorizontalFloatDistance = value; }
    }

    public float VerticalFloatDistance
    {
        get { return m_VerticalFloatDistance; }
        set { m_VerticalFloatDistance = value; }
    }

    public float VerticalFloatSpeed
    {
        get { return m_VerticalFloatSpeed; }
        set { m_VerticalFloatSpeed = value; }
    }

    private void Update()
    {
        if (!m_IsHovering || PauseManager.Instance.IsPaused)
        {
            return;
        }

        m_Time += Time.deltaTime;
        Vector3 offset = new Vector3(Mathf.Sin(m_Time * m_VerticalFloatSpeed * 0.5f) * m_HorizontalFloatDistance, Mathf.Sin(m_Time * m_VerticalFloatSpeed) * m_VerticalFloatDistance, 0f);

        // Only the change of the float offset is applied, so moves made by others are kept.
        transform.localPosition += offset - m_Offset;
        m_Offset = offset;
    }
}
