/*
 * Shows the powerup meter: a circle renderer whose cutoff encodes the remaining fill, plus child
 * sprites that fade together with it. Initialize picks one layout by armor count and caches the
 * active sprites. RideIntro and Show fade the visuals in, while RefreshDisplay maps a fill ratio
 * onto the layout's cutoff range and switches to the warning colour once the ratio drops low. Only
 * one fade runs at a time: FadeIn and FadeOut stop the previous one, and a fade to zero
 * deactivates m_AssetRoot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TelraTia.Extensions;

public class PowerupUI : MonoBehaviour
{
    /// <summary>
    /// MaxRatio is the cutoff for a full meter. WarningRatio is the fill ratio at or below which
    /// the warning starts.
    /// </summary>
    [System.Serializable]
    private struct sPowerUpLayout
    {
        public GameObject ParentObject;

        [Range(0f, 1f)]
        public float MaxRatio;

        [Range(0f, 1f)]
        public float WarningRatio;
    }

    private const string CUTOFF_PROPERTY = "_Cutoff";
    private const string COLOUR_PROPERTY = "_Color";

    private const float FADE_TIME = 0.5f;

    private const float INTRO_FADE_TIME = 0.25f;
    private const float INTRO_TIME = 0.75f;

	[Header("Intro")]

	[SerializeField]
	private RideIntroUI m_RideIntro = null;

    [Header("Circle")]

    [SerializeField]
    private Renderer m_CircleFill = null;

    [Header("Power Up")]

    [SerializeField]
    private sPowerUpLayout[] m_PowerupLayouts = null;

    [SerializeField]
    private Transform m_AssetRoot = null;

    [Header("On Starting")]

    [SerializeField]
    private ParticleSystem m_AppearFX = null;

    [SerializeField]
    private Pulse m_WarningPulse = null;

    private float m_WarningRatio = 0f;

    private bool m_HasWarningStarted = false;

    [Header("On Finishing")]

    [SerializeField]
    private Color m_WarningColour = Color.red;
    private Color m_OriginalColour = Color.white;

    [Header("SFX")]

    [SerializeField]
    private AudioClip m_DepletingPowerUp = null;

    private List<LandanoSprite> m_LandanoSprites = new List<LandanoSprite>();

    private TelraTia.Extensions.StoppableCoroutine m_CurrentFadeCoroutine = null;
    private bool m_IsFadingOut = false;

    private float m_StartRatio = 0.0f;

    private int m_CurrentLayoutIndex = 0;

    #region Public Methods

    /*
	 * Set external components.
	 */
	public void Initialize(int numArmors, float enhancementMultiplier)
	{
        // numArmors is used directly as an index into m_PowerupLayouts, so it must be less than
        // the array's length. The matching layout stays active and the others are turned off.
        m_CurrentLayoutIndex = numArmors;

        for(int plIndex = 0; plIndex < m_PowerupLayouts.Length; ++plIndex)
        {
            if (plIndex != numArmors)
            {
                m_PowerupLayouts[plIndex].ParentObject.SetActive(false);
            }
        }

        m_OriginalColour = m_CircleFill.material.GetColor(COLOUR_PROPERTY);
        m_WarningRatio = m_PowerupLayouts[m_CurrentLayoutIndex].WarningRatio;

		m_LandanoSprites.Clear();
		// Only active children are collected, so sprites under the layouts disabled above are left
		// out of the fades.
		m_LandanoSprites.AddRange(GetComponentsInChildren<LandanoSprite>(false));

		// isDepleting is false here, so the warning cannot trigger during setup.
		RefreshDisplay(0f, false);

		m_RideIntro.Initialize(enhancementMultiplier);
	}

	public void RideIntro()
	{
        m_StartRatio = 0f;

        FadeIn(FADE_TIME);

		m_RideIntro.RideIntro(OnIntroUpdate);
	}

	public void EndRideIntro()
	{
		FadeOut(FADE_TIME);

		m_RideIntro.EndRideIntro();
	}

	public void ShowPanel()
	{
		// A zero time makes FadeVisuals skip its loop and write alpha 0 directly.
		FadeOut(0f);

		m_RideIntro.Show();
	}

	public void HidePanel()
	{
		m_RideIntro.Hide();
	}
	
	public void Show()
	{
		if(m_AppearFX != null) m_AppearFX.Play();

		// The warning is reset before refreshing to 1, so a warning left over from the previous
		// powerup is cleared.
		ResetWarning();

		RefreshDisplay(1f);
		FadeIn(FADE_TIME);
	}

	public void RefreshDisplay(float fillRatio, bool isDepleting = true)
	{
        // With m_StartRatio 0 and a MaxRatio of 0.8, a fill of 0.5 gives a cutoff of 0.4. Ratios
        // outside 0 to 1 extrapolate.
        m_CircleFill.material.SetFloat(CUTOFF_PROPERTY, Mathf.LerpUnclamped(m_StartRatio, m_PowerupLayouts[m_CurrentLayoutIndex].MaxRatio, fillRatio));

        // The warning latches: once started, it stays on until ResetWarning, even if the ratio
        // rises again.
        if(isDepleting && !m_HasWarningStarted && fillRatio <= m_WarningRatio)
        {
            m_HasWarningStarted = true;
            m_CircleFill.material.SetColor(COLOUR_PROPERTY, m_WarningColour);

            if (m_WarningPulse != null)
            {
                m_WarningPulse.IsEnabled = true;
            }
        }
	}
	
	public void Hide()
	{
        // The depleting sound is skipped if it is already playing, so repeated Hide calls do not
        // stack it.
        if(!AudioManager.Instance.IsSFXPlaying(m_DepletingPowerUp))
        {
            AudioManager.Instance.PlaySFX(m_DepletingPowerUp);
        }

        FadeOut(FADE_TIME);
	}

	#endregion

	#region Private Methods

	/*
	 * Fades the sprites and the circle fill to the given alpha.
	 */
	private IEnumerator FadeVisuals(float alpha, float time, System.Action onComplete = null)
	{
		if (m_LandanoSprites.Count > 0 && m_CircleFill != null)
		{
			Color spriteColor = m_LandanoSprites[0].color;
			Color fillColor = m_CircleFill.material.color;

			// Sprites and fill both fade from the first sprite's current alpha; the fill's own
			// starting alpha is not read.
			float startAlpha = spriteColor.a;

			if (time > 0)
			{
				float t = 0f;

				while (t < 1f)
				{
					spriteColor.a = Mathf.Lerp(startAlpha, alpha, t);
					for (int i = 0; i < m_LandanoSprites.Count; i++)
					{
						m_LandanoSprites[i].color = spriteColor;
					}

					fillColor.a = Mathf.Lerp(startAlpha, alpha, t);
					m_CircleFill.material.color = fillColor;

					yield return null;
					// t advances by this frame's share of time. With a time of 0.5 at 60 fps, each
					// step adds about 0.033, so the loop runs about 30 frames before the exact
					// final values are written.
					t += Time.deltaTime / time;
				}
			}

			spriteColor.a = alpha;
			fillColor.a = alpha;

			for (int i = 0; i < m_LandanoSprites.Count; i++)
			{
				m_LandanoSprites[i].color = spriteColor;
			}

			m_CircleFill.material.color = fillColor;

			if(alpha == 0f)
			{
				m_AssetRoot.gameObject.SetActive(false);
			}
		}

		if (onComplete != null)
		{
			onComplete.Invoke();
		}

		// Clearing the handle marks that no fade is running.
		m_CurrentFadeCoroutine = null;
	}
  
	private void OnIntroUpdate(float ratio)
	{
		RefreshDisplay(ratio, false);
	}

	private void FadeIn(float time = 0.5f, System.Action onComplete = null)
	{
		// Clearing this first lets a later FadeOut run again.
		m_IsFadingOut = false;

		if(m_CurrentFadeCoroutine != null)
		{
			m_CurrentFadeCoroutine.Stop();
		}

        m_AssetRoot.gameObject.SetActive(true);
		m_CurrentFadeCoroutine = this.StartStoppableCoroutine(FadeVisuals(1f, time, onComplete));
	}

	private void FadeOut(float time = 0.5f, System.Action onComplete = null)
	{
		// FadeOut does nothing while one is already in progress or while this object is inactive.
		if(gameObject.activeSelf && !m_IsFadingOut)
		{
			m_IsFadingOut = true;

			if (m_CurrentFadeCoroutine != null)
			{
				m_CurrentFadeCoroutine.Stop();
			}

			m_CurrentFadeCoroutine = this.StartStoppableCoroutine(FadeVisuals(0f, time, onComplete));
		}
	}

    private void ResetWarning()
    {
        m_HasWarningStarted = false;
        m_CircleFill.material.SetColor(COLOUR_PROPERTY, m_OriginalColour);

        if (m_WarningPulse != null)
        {
            m_WarningPulse.IsEnabled = false;
        }
    }
    #endregion
}
