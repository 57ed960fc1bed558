/*
 * Shows a "+amount" popup that grows from its starting scale toward m_TargetScale while fading out
 * over m_Duration, then deactivates itself. Awake records the starting scale and text colour and
 * hides the object. Each Initialize call resets both and restarts the eased interpolation, which
 * Update samples every frame.
 */
using TMPro;
using UnityEngine;

public class TrophyCollectionCounter : MonoBehaviour
{
	private const string FORMATTED_AMOUNT = "+{0}";

	[Header("Text Properties")]
	[SerializeField]
	private TextMeshPro m_Text;

	[SerializeField]
	private InterpolateValue.EaseType m_EaseType;

	private Color m_TextColor = Color.white;

	[Header("Effect")]
	[SerializeField]
	private float m_Duration = 1f;

	[SerializeField]
	private Vector3 m_TargetScale = Vector3.one;

	private InterpolateValue m_Interpolation = new InterpolateValue();

	private Vector3 m_StartScale = Vector3.one;

	private void Awake()
	{
		m_StartScale = base.transform.localScale;
		if (m_Text != null)
		{
			m_TextColor = m_Text.color;
		}
		base.gameObject.SetActive(value: false);
	}

	private void Update()
	{
		if (m_Interpolation.IsInterpolating)
		{
			float value = m_Interpolation.GetValue();
			base.transform.localScale = Vector3.LerpUnclamped(m_StartScale, m_TargetScale, value);
			SetTextAlpha(1f - value);
			// The popup deactivates once the interpolation finishes, which is after the text has
			// fully faded.
			if (!m_Interpolation.IsInterpolating)
			{
				base.gameObject.SetActive(value: false);
			}
		}
	}

	public void Initialize(int amount)
	{
		if (m_Text != null)
		{
			m_Text.SetText(string.Format("+{0}", amount));
		}
		base.transform.localScale = m_StartScale;
		SetTextAlpha(1f);
		// If a popup is still running, it restarts from the beginning instead of being
		// reactivated.
		if (!m_Interpolation.IsInterpolating)
		{
			base.gameObject.SetActive(value: true);
		}
		m_Interpolation.StartDurationInterpolation(0f, 1f, m_Duration, m_EaseType);
	}

	private void SetTextAlpha(float alpha)
	{
		if (m_Text != null)
		{
			m_TextColor.a = alpha;
			m_Text.color = m_TextColor;
		}
	}
}
