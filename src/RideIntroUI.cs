/*
 * Runs the ride intro panel and its spinning sprite. RideIntro shows the panel, and once the show
 * animation reports completion, it fades in the sprite, shows the multiplier text and starts
 * m_IntroTimer, whose ticks pass a ratio to the caller's callback. Update advances that timer and
 * spins the sprite except while paused. Show acts only on a hidden panel and Hide only on a
 * visible one.
 */
using UnityEngine;
using JalriZa.Extensions;

public class RideIntroUI : MonoBehaviour
{

	private System.Action<float> m_OnIntroUpdate;
	private System.Action m_OnShowComplete;

	[Header("Panel")]

	[SerializeField]
	private UIPanel m_Panel = null;

	[SerializeField]
	private Renderer m_IntroSprite = null;

	[Header("Multiplier")]

	[SerializeField]
	private RideIntroMultiplierText m_MultiplerText = null;

	[Header("FTUX")]

	[SerializeField]
	private GameObject m_ScaleGameobject = null;

	[SerializeField]
	private Vector3 m_BigScale;
	[SerializeField]
	private float m_BigTime;
	[SerializeField]
	private Vector3 m_ShrinkScale;
	[SerializeField]
	private float m_ShrinkTime;

	protected Timer m_IntroTimer = new Timer();

	[SerializeField]
	private float m_IntroTime = 1.0f;

	[Header("Sprite")]

	[SerializeField]
	private float m_TurnSpeed = 50.0f;
	[SerializeField]
	private float m_FadeTime = 0.25f;
	private Vector3 m_TempRotation = Vector3.zero;

	#region Public Methods
	private void Awake()
	{
		// The sprite starts transparent and inactive, so the later fade-in begins from zero alpha.
		Color inColor = m_IntroSprite.material.color;
		inColor.a = 0.0f;
		m_IntroSprite.material.color = inColor;

		m_IntroSprite.gameObject.SetActive(false);
	}

	private void Update()
	{
		if (PauseManager.Instance.IsPaused)
		{
			return;
		}

		m_IntroTimer.Update();

		m_TempRotation = m_IntroSprite.transform.localEulerAngles;
		m_TempRotation.z += m_TurnSpeed * Time.deltaTime;
		m_IntroSprite.transform.localEulerAngles = m_TempRotation;
	}

	public void Initialize(float multiplier)
	{
		if(m_MultiplerText != null)
		{
			m_MultiplerText.Initialize(multiplier);
		}
	}

	public void RideIntro(System.Action<float> onIntroUpdate = null)
	{
		m_OnIntroUpdate = onIntroUpdate;
		// The callback is set before Show so that completion of this show reaches
		// OnRideIntroShowDone, replacing any earlier handler.
		m_Panel.PanelAnimationComplete = OnRideIntroShowDone;
		m_Panel.Show();
	}

	public void EndRideIntro()
	{
		StartCoroutine(m_IntroSprite.FadeRenderer(0.0f, m_FadeTime));

		Hide();

		if(m_MultiplerText != null)
		{
			m_MultiplerText.Hide();
		}
	}

	public void Show(System.Action onShowDone = null)
	{
		if (m_Panel.IsHidden)
		{
			m_OnShowComplete = onShowDone;
			m_Panel.PanelAnimationComplete = OnShowDone;
			m_Panel.Show();
		}
	}

	public void Hide()
	{
		if (!m_Panel.IsHidden)
		{
			m_Panel.Hide();
		}
	}

	public void FtuxScale(bool grow)
	{
		iTween.ScaleTo(m_ScaleGameobject, grow ? m_BigScale : m_ShrinkScale, grow ? m_BigTime : m_ShrinkTime);
	}
	#endregion

	#region Private Methods
	private void OnRideIntroShowDone(bool isHidden)
	{
		// Completion of a hide animation is ignored. After a completed show the handler is
		// cleared, so later panel animations do not restart the intro.
		if (!isHidden)
		{
			m_Panel.PanelAnimationComplete = null;

			m_IntroSprite.gameObject.SetActive(true);
			StartCoroutine(m_IntroSprite.FadeRenderer(1.0f, m_FadeTime));

			m_IntroTimer.m_OnUpdate = OnIntroTimerUpdate;
			m_IntroTimer.m_OnDone = OnIntroTimerDone;
			m_IntroTimer.Start(m_IntroTime);

			if(m_MultiplerText != null)
			{
				m_MultiplerText.Show();
			}
		}
	}

	private void OnShowDone(bool isHidden)
	{
		if (!isHidden)
		{
			m_Panel.PanelAnimationComplete = null;

			if (m_OnShowComplete != null)
			{
				m_OnShowComplete();
				// The callback is cleared after it is invoked, so a later show does not call it
				// again.
				m_OnShowComplete = null;
			}
		}
	}

	private void OnIntroTimerUpdate()
	{
		if(m_OnIntroUpdate != null)
		{
			m_OnIntroUpdate(m_IntroTimer.Ratio);
		}
	}

	private void OnIntroTimerDone()
	{
		if(m_OnIntroUpdate != null)
		{
			// This reports exactly 1 at the end, so the caller's meter finishes full even if the
			// last tick's ratio was below 1.
			m_OnIntroUpdate(1.0f);
		}
	}
	#endregion
}
