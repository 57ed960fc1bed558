using UnityEngine;

/// <summary>
/// Powerup item.
/// </summary>
public class PowerupItem : PathItem
{
    [Header("Idle rotation")]
    [SerializeField]
    private Transform m_RotationAnchor;

    /// <summary>
    /// The rotation speed.
    /// </summary>
    [SerializeField]
    private float m_RotationSpeed = 100f;

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
        // Rotation stops while the game is paused because this Update does not rely on time scale.
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }

        if (m_RotationAnchor != null)
        {
            // Rotating PU.
            m_RotationAnchor.eulerAngles += new Vector3(0f, m_RotationSpeed * Time.deltaTime, 0f);
        }
    }

	/// <summary>
	/// Initialize this instance.
	/// </summary>
    override public void Initialize()
    {
        base.Initialize();

        // With no anchor assigned, the item transform itself rotates and receives the texture.
        if (m_RotationAnchor == null)
        {
            m_RotationAnchor = m_Item;
        }
    }

	/// <summary>
	/// Sets the texture.
	/// </summary>
	/// <param name="mainTexture">Main texture.</param>
	public void SetTexture(Texture mainTexture)
    {
        Renderer renderer = m_RotationAnchor.GetComponent<Renderer>();
        if (renderer != null && renderer.sharedMaterial != null)
        {
            // This writes to the shared material, so every item using that material changes
            // texture.
            renderer.sharedMaterial.mainTexture = mainTexture;
        }
        else
        {
            DebugUtils.Assert(false, "No renderer attached to path item rotation anchor!");
        }
    }
}
