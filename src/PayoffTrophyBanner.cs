/*
 * Draws a trophy's progress as a bar: the centre piece is scaled and the right cap is moved to
 * match a completion ratio, alongside a fraction, a description, an ember reward and blue or gold
 * colouring. Initialize derives the ratio from the trophy and measures the edge and middle
 * renderer widths before drawing the bar; only then does the base class set the icon and title.
 * Once FillProgressBar (or a subclass) sets m_UpdateCompletionRatio, Update moves the ratio toward
 * m_TargetCompletionRatio while the game is not paused, and calls the OnFillComplete hook when it
 * arrives.
 */
using System.Collections.Generic;
using UnityEngine;

public class PayoffTrophyBanner : TrophyBannerBase
{
	private const string MENU_ICON_NAME = "Medallion{0}";

	private const string FRACTION_FORMAT = "{0}/{1}";

	private static readonly Color32 NORMAL_BLUE = new Color32(84, 239, 242, byte.MaxValue);

	private static readonly Color32 COMPLETED_GOLD = new Color32(byte.MaxValue, 207, 105, byte.MaxValue);

	[SerializeField]
	protected ScrollingText m_Description;

	[Header("Completion Components")]
	[SerializeField]
	protected List<LandanoSprite> m_Borders = new List<LandanoSprite>();

	[Header("Ember Reward")]
	[SerializeField]
	protected GameObject m_RewardAnchor;

	[SerializeField]
	protected BoundedText m_RewardValue;

	[Header("Middle Bar")]
	[Tooltip("This is the original darkened center bar (at it's full scale).")]
	[SerializeField]
	protected Transform m_MiddleUncompletedBar;

	[Header("Progress Bar Components")]
	[SerializeField]
	protected GameObject m_Bar;

	[SerializeField]
	protected Transform m_Centre;

	[SerializeField]
	protected Transform m_Right;

	[Header("Progress Fraction")]
	[SerializeField]
	protected BoundedText m_Fraction;

	[SerializeField]
	protected GameObject m_CompletedText;

	[Header("Bar Sizes")]
	[SerializeField]
	private Renderer m_EdgeAssetRenderer;

	[SerializeField]
	private Renderer m_MiddleBarAssetRenderer;

	/// <summary>
	/// Ratio the fill began from. Each frame's step is proportional to the span from here to the
	/// target, so a whole fill takes m_TimeToComplete seconds.
	/// </summary>
	protected float m_StartCompletionRatio;

	protected bool m_UpdateCompletionRatio;

	protected float m_CompletionRatio;

	private float m_EdgeSize;

	private float m_MiddleBarInitialSize;

	[Header("Payoff")]
	[SerializeField]
	private float m_TimeToComplete = 0.5f;

	protected float m_TargetCompletionRatio = 1f;

	public ScrollingText Description => m_Description;

	protected override string FormattedIconSpriteName => "Medallion{0}";

	public float CompletionRatio
	{
		get
		{
			return m_CompletionRatio;
		}
		protected set
		{
			m_CompletionRatio = Mathf.Clamp01(value);
		}
	}

	public bool IsRevealed => m_Trophy.IsRevealed;

	private void Update()
	{
		if (!PauseManager.Instance.IsPaused && m_UpdateCompletionRatio)
		{
			// Example: with start 0, target 1, a time of 0.5 s and 60 fps, each frame adds about
			// 0.033, so the bar fills in about 30 frames. The clamp stops the ratio exactly at the
			// target, which lets the equality test below succeed.
			CompletionRatio = Mathf.Clamp(CompletionRatio + (m_TargetCompletionRatio - m_StartCompletionRatio) * (Time.deltaTime / m_TimeToComplete), 0f, m_TargetCompletionRatio);
			UpdateProgressBar(CompletionRatio);
			if (CompletionRatio == m_TargetCompletionRatio)
			{
				m_UpdateCompletionRatio = false;
				OnFillComplete();
			}
		}
	}

	public override void Initialize(TrophySystem.Trophy trophy)
	{
		SetProgression(trophy);
		SetBarColor(CompletionRatio);
		// The widths have to be measured before UpdateProgressBar runs, because it multiplies by
		// them.
		InitializeAssetSizes();
		UpdateProgressBar(CompletionRatio);
		m_Description.Initialize();
		base.Initialize(trophy);
		SetReward();
		// Borders are fully gold when the trophy is earned and blue otherwise, whereas the bar
		// colour depends on the ratio reaching 1.
		SetBorderColor(trophy.IsEarned ? 1f : 0f);
	}

	public void SetProgression(float ratio)
	{
		CompletionRatio = ratio;
		UpdateProgressBar(CompletionRatio);
	}

	public void FillProgressBar()
	{
		m_StartCompletionRatio = CompletionRatio;
		m_UpdateCompletionRatio = true;
	}

	protected void SetProgression(TrophySystem.Trophy trophy)
	{
		// A requirement below 2, or a single-run trophy, hides the fraction and uses the trophy's
		// own ratio. Otherwise, for example, 7 of 5 displays "5/5", and the ratio 1.4 is clamped
		// to 1 by the setter.
		if (trophy.TotalRequirement < 2 || trophy.IsSingleRunTrophy)
		{
			m_Fraction.gameObject.SetActive(value: false);
			CompletionRatio = trophy.CompletionRatio;
		}
		else
		{
			m_Fraction.UpdateText(string.Format("{0}/{1}", Mathf.Min(trophy.TotalRequirement, trophy.CurrentTotal), trophy.TotalRequirement));
			CompletionRatio = (float)trophy.CurrentTotal / (float)trophy.TotalRequirement;
		}
		// The target is set to the current ratio, so a fill that is later restarted from 0 climbs
		// back to exactly this value.
		m_TargetCompletionRatio = CompletionRatio;
	}

	protected virtual void SetReward()
	{
		if (m_CompletedText != null)
		{
			m_CompletedText.SetActive(m_Trophy.IsEarned);
		}
		if (m_Trophy.IsEarned)
		{
			// Earned trophies hide the reward. Unearned ones show their ember value only when
			// m_RewardValue is assigned.
			m_RewardAnchor.SetActive(value: false);
			return;
		}
		if (m_RewardValue != null)
		{
			m_RewardAnchor.SetActive(value: true);
			m_RewardValue.UpdateText(m_Trophy.GetEmberValue().ToString());
		}
	}

	protected override void SetTexts()
	{
		base.SetTexts();
		// Without a description key, the trophy id plus "_DESC" is displayed as-is, without any
		// localization.
		if (string.IsNullOrEmpty(m_Trophy.LocalizationKey_Info))
		{
			m_Description.UpdateText(m_Trophy.Id + "_DESC");
		}
		else
		{
			m_Description.UpdateText(LocalizationManager.Instance.GetLocalizedString(m_Trophy.LocalizationKey_Info));
		}
	}

	protected void UpdateProgressBar(float ratio)
	{
		// Example: a full middle scale of 1, a ratio of 0.5 and a measured middle width of 4 give
		// a centre scale of 0.5 and a width of 2. The right cap then sits 2 units right of the
		// centre, and if the width does not exceed the edge width the whole bar is hidden.
		float num = m_MiddleUncompletedBar.localScale.x * ratio;
		float num2 = m_MiddleBarInitialSize * num;
		if (num2 - m_EdgeSize <= 0f)
		{
			Show(isVisible: false);
			return;
		}
		Show(isVisible: true);
		m_Centre.localScale = new Vector3(num, 1f, 1f);
		Vector3 position = m_Right.transform.position;
		position.x = m_Centre.transform.position.x + num2;
		m_Right.transform.position = position;
	}

	protected void SetBorderColor(float ratio)
	{
		// Unclamped interpolation, called here only with 0 or 1.
		Color32 color = Color32.LerpUnclamped(NORMAL_BLUE, COMPLETED_GOLD, ratio);
		for (int i = 0; i < m_Borders.Count; i++)
		{
			m_Borders[i].color = color;
		}
	}

	protected void SetBarColor(float ratio)
	{
		// Every sprite under the bar is recoloured; it turns gold only once the ratio reaches 1.
		List<LandanoSprite> list = new List<LandanoSprite>(m_Bar.GetComponentsInChildren<LandanoSprite>());
		for (int i = 0; i < list.Count; i++)
		{
			list[i].color = ((ratio >= 1f) ? COMPLETED_GOLD : NORMAL_BLUE);
		}
	}

	protected void Show(bool isVisible)
	{
		// SetActive is called only when the state actually changes.
		if (m_Bar.activeSelf != isVisible)
		{
			m_Bar.SetActive(isVisible);
		}
	}

	protected virtual void OnFillComplete()
	{
	}

	private void InitializeAssetSizes()
	{
		// World-space widths read from the renderers' bounds, which UpdateProgressBar uses to size
		// the bar.
		m_EdgeSize = m_EdgeAssetRenderer.bounds.size.x;
		m_MiddleBarInitialSize = m_MiddleBarAssetRenderer.bounds.size.x;
	}
}
