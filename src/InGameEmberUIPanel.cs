/*
 * Shows the in-game ember count in a TextMeshPro label, shortening values above 999 to thousands
 * with one decimal place, and bounces the label each time a tally finishes. Initialize runs the
 * base setup, switches the counter renderer to the TMP label and subscribes the bounce to
 * OnTallyingDone. The ride intro methods pass straight through to RideIntroUI.
 */
using UnityEngine;

/// <summary>
/// Ember UI Panel for in game
/// Just adds a limit on the number displayed
/// </summary>
public class InGameEmberUIPanel : EmberUIPanel
{
	private const float MAX_NUMBER = 999.0f;
	private const int MAX_NUMBER_DIGITS = 3;
	private const string NUMBER_FORMAT = "{0}k";

	#region Intro
	[Header("Intro")]
	[SerializeField]
	private RideIntroUI m_RideIntroUI = null;
	#endregion

	#region In Game
	[Header("In Game")]
	[SerializeField]
	private TMPro.TextMeshPro m_CounterTextPro = null;
	[SerializeField]
	private BouncyScale m_BouncyScale = null;
	#endregion

	#region Public Methods
	public override void Initialize(int startingEmbers, bool showPanelAsset, bool hidePanel, bool enableEmberStore, bool pulseIconOnCollect, int numPulses = 1)
	{
		base.Initialize(startingEmbers, showPanelAsset, hidePanel, enableEmberStore, pulseIconOnCollect, numPulses);

		if(m_CounterRenderer != null)
		{
			// The renderer is swapped only when the base setup found a counter renderer.
			m_CounterRenderer = m_CounterTextPro.GetComponent<Renderer>();
		}

		m_BouncyScale.Initialize(false);

		OnTallyingDone += PlayScalingAnimation;
	}

    public void InitRideIntro(float multiplier)
    {
			m_RideIntroUI.Initialize(multiplier);
    }

	public void RideIntro()
	{
		m_RideIntroUI.RideIntro();
	}

	public void EndRideIntro()
	{
		m_RideIntroUI.EndRideIntro();
	}
	#endregion

	#region Protected Functions
	protected override void OnCurrentCountSet()
	{
		// This does not call the base version, so the ember icon is not moved and the background
		// panel is not resized.
		if (m_CounterTextPro != null)
		{
			m_CounterTextPro.text = GetFormattedEmberCount((int)m_CurrentCount);
		}
	}

	private string GetFormattedEmberCount(int petalCount)
	{
		if (petalCount <= MAX_NUMBER)
		{
			return petalCount.ToString();
		}

		// For example, 12345 / 1000 = 12.345, which is formatted as 12.3k, and 1000 becomes 1.0k.
		float numberShortened = petalCount / Mathf.Pow(10, MAX_NUMBER_DIGITS);
		return string.Format(NUMBER_FORMAT, numberShortened.ToString("0.0"));
	}
	#endregion

	#region Private Functions
	private void PlayScalingAnimation()
	{
		m_BouncyScale.StartBounce();
	}
	#endregion
}
