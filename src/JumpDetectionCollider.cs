using UnityEngine;

/// <summary>
/// Trigger that follows the rider on the ground while it jumps: the obstacles it meets are the
/// ones jumped over.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class JumpDetectionCollider : MonoBehaviour
{
    [SerializeField] private Collider m_Collider;

    private eCharacterId m_CharacterId;

    public void Initialize(eCharacterId characterId)
    {
        m_CharacterId = characterId;

        if (m_Collider == null)
        {
            m_Collider = GetComponent<Collider>();
        }

        if (m_Collider != null)
        {
            m_Collider.isTrigger = true;
        }

        SetEnabled(false);
    }

    public void SetEnabled(bool isEnabled)
    {
        if (m_Collider != null)
        {
            m_Collider.enabled = isEnabled;
        }
    }

    public void UpdatePosition(Vector3 position)
    {
        transform.position = position;
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag(PathItem.GAMEOBJECT_TAG))
        {
            PathItemCollision collision = collider.GetComponent<PathItemCollision>();
            Obstacle obstacle = collision != null ? collision.PathItem as Obstacle : null;

            // Event triggers (a side stretch's start and end) are not jumped over.
            if (obstacle != null && !obstacle.Data.IsEventTrigger)
            {
                obstacle.OnJumped(m_CharacterId);
            }
        }
    }
}
