/*
 * Connects gameplay events to the powerup HUD. Initialize stores the player context and moves the
 * pickup effect under the given anchor. Item hits play the pickup effect and sound and show the
 * meter. RefreshDisplay forwards only changed fill ratios and hides the meter once the ratio
 * reaches zero or below.
 */
using UnityEngine;

public class PowerupUIController : MonoBehaviour
{
    [Header("HUD")]

    [SerializeField]
    private PowerupUI m_PowerupUI = null;

	[Header("Generators")]

	[SerializeField]
	private PowerupItemGenerator m_PowerupGenerator = null;

    [Header("Collision Effects")]

    [SerializeField]
    private ParticleSystem m_PowerupPickupEffect = null;

    private PlayerContext m_PlayerContext;
    private PlayerSFXController m_PlayerSFXController;

    private float m_PreviousRatio = 0;

    #region Properties
    protected RideDefinition RideDefinition { get { return m_PlayerContext.RideDefinition; } }
    #endregion

    #region Public Methods
    public void Initialize(PlayerContext playerContext, Transform effectAnchor, int numArmors)
    {
        m_PlayerContext = playerContext;
        m_PlayerSFXController = playerContext.PlayerSFXController;

        m_PowerupUI.Initialize(numArmors, playerContext.PowerupContext.EnhancementMultiplier);
        m_PowerupPickupEffect.transform.parent = effectAnchor;
    }

    public void OnPowerupItemHit(PowerupItem item)
    {
        if (m_PowerupPickupEffect != null)
        {
            m_PowerupPickupEffect.Play(true);
        }

        if (m_PlayerSFXController != null)
        {
            m_PlayerSFXController.PlayPowerupCollectSFX();
        }

        if (m_PowerupUI != null)
        {
            m_PowerupUI.Show();
        }
    }

    public void RefreshDisplay(float fillRatio)
    {
        // Because m_PreviousRatio starts at 0, an initial ratio of 0 is not forwarded. An
        // unchanged ratio skips both the update and the hide check, so Hide runs once each time
        // the ratio drops to zero.
        if(m_PreviousRatio != fillRatio)
        {
            m_PreviousRatio = fillRatio;
            m_PowerupUI.RefreshDisplay(fillRatio);

            if(fillRatio <= 0f)
            {
                m_PowerupUI.Hide();
            }
        }
    }

    #endregion
}
