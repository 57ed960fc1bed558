using UnityEngine;

/// <summary>
/// The deletion area of the sticker game: shown while a sticker is dragged, highlighted while the
/// finger is over it; a sticker dropped there is thrown away.
/// </summary>
public class StickerGameManager : MonoBehaviour
{
    private static StickerGameManager m_Instance;

    [SerializeField]
    protected Collider2D m_DeletionArea;

    [SerializeField]
    protected GameObject m_DeletionAreaVisual;

    [SerializeField]
    protected GameObject m_DeletionHighlight;

    [Header("SFX")]
    [SerializeField]
    protected AudioClip m_DeleteSFX;

    /// <summary>
    /// The scene's sticker game; one without a deletion area is made if the scene has none.
    /// </summary>
    public static StickerGameManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<StickerGameManager>();

                if (m_Instance == null)
                {
                    m_Instance = new GameObject(typeof(StickerGameManager).Name).AddComponent<StickerGameManager>();
                }
            }

            return m_Instance;
        }
    }

    protected void Awake()
    {
        if (m_Instance == null)
        {
            m_Instance = this;
        }

        ShowDeletionArea(false);
    }

    protected void OnDestroy()
    {
        if (m_Instance == this)
        {
            m_Instance = null;
        }
    }

    public void BeginStickerDrag()
    {
        ShowDeletionArea(true);
    }

    public void StickerDrag(GameObject sticker, Vector3 touchPosition)
    {
        if (m_DeletionHighlight != null)
        {
            m_DeletionHighlight.SetActive(IsInDeletionArea(touchPosition));
        }
    }

    public void EndStickerDrag(GameObject sticker, Vector3 touchPosition)
    {
        if (IsInDeletionArea(touchPosition) && m_DeleteSFX != null)
        {
            AudioManager.Instance.PlaySFX(m_DeleteSFX);
        }

        ShowDeletionArea(false);
    }

    /// <summary>
    /// A sticker placed by a tap never lands in the deletion area.
    /// </summary>
    public void EndStickerTap(GameObject sticker, Vector3 touchPosition)
    {
        ShowDeletionArea(false);
    }

    public bool IsInDeletionArea(Vector3 touchPosition)
    {
        if (m_DeletionArea == null)
        {
            return false;
        }

        Bounds bounds = m_DeletionArea.bounds;
        return bounds.Contains(new Vector3(touchPosition.x, touchPosition.y, bounds.center.z));
    }

    private void ShowDeletionArea(bool isShown)
    {
        if (m_DeletionAreaVisual != null)
        {
            m_DeletionAreaVisual.SetActive(isShown);
        }

        if (m_DeletionHighlight != null && !isShown)
        {
            m_DeletionHighlight.SetActive(false);
        }
    }
}
