/*
 * Shows a ride's progress toward its petal goal as a circular fill, a stepped series of flower
 * sprites and a count label. Initialize sets the starting state without animation and passes the
 * multiplier on to the RideIntroUI. UpdateMeter then recomputes the fraction, moves the fill and
 * cross-fades to the highest flower step passed. m_CurrentIndex carries the shown step between
 * calls, so a fade starts only when the step changes. Intro, show and hide calls are forwarded to
 * the RideIntroUI.
 */
using UnityEngine;
using System.Collections;
using TMPro;

/// <summary>
/// Petal meter UI element for in-game petal count display.
/// </summary>
public class PetalMeter : MonoBehaviour   
{
	private const string CUTOFF_PROPERTY = "_Cutoff";
	private const string NUMBER_FORMAT = "{0}k";
	private const float MAX_NUMBER = 10000f;
	
	#region Data Types
	/// <summary>
	/// One flower step: the fraction of the goal at which Sprite is shown and PreviousSprite is
	/// replaced. PreviousSprite may be null, and a null in either sprite makes FadeVisuals do
	/// nothing.
	/// </summary>
	[System.Serializable]
	private struct sFlowerRatio
	{
		public float Ratio;
		public LandanoSprite PreviousSprite;
		public LandanoSprite Sprite;
	}
	#endregion

	#region Serialised Data Members
	[Header("Intro")]
	[SerializeField] private RideIntroUI m_RideIntroUI = null;
	[Header("Circle")]
	[SerializeField] private Renderer m_CircleFill = null;
	[Header("Petals")]
	[SerializeField] private sFlowerRatio[] m_FlowerRatios = null;
	[Header("Text")]
	[SerializeField] private TextMeshPro m_PetalText = null;
	#endregion
	
	#region Member Data
	private int m_CurrentIndex;
	private float m_Ratio;
	#endregion
	
	public void Initialize(int petalCount,int petalGoal, float petalMultiplier)
	{
		m_Ratio = (float)petalCount / (float)petalGoal;
		
		// Steps are taken to be in ascending Ratio order, because each passed step overwrites
		// m_CurrentIndex. For example, ratios 0, 0.5 and 1 with a fraction of 0 leave index 0,
		// hide step 0's PreviousSprite and hide the Sprites of steps 1 and 2.
		for (int i = 0; i < m_FlowerRatios.Length; i++)
		{
			if (m_Ratio >= m_FlowerRatios[i].Ratio)
			{
				m_CurrentIndex = i;
				if (m_FlowerRatios[i].PreviousSprite != null)
				{
					m_FlowerRatios[i].PreviousSprite.gameObject.SetActive(false);
				}
			}
			else
			{
				m_FlowerRatios[i].Sprite.gameObject.SetActive(false);
			}
		}
		
		// Reading Renderer.material gives this renderer its own material copy, so the cutoff
		// change does not touch the shared asset.
		m_CircleFill.material.SetFloat(CUTOFF_PROPERTY, m_Ratio);
		m_PetalText.text = GetFormattedPetalCount(petalCount);
		
		m_RideIntroUI.Initialize(petalMultiplier);
	}
	
	public void UpdateMeter(int petalCount,int petalGoal)
	{
		UpdateRatio(petalCount,petalGoal);
		m_PetalText.text = GetFormattedPetalCount(petalCount);				
	}

	public void RideIntro()
	{
		m_RideIntroUI.RideIntro();
	}
	
	public void EndRideIntro()
	{
		m_RideIntroUI.EndRideIntro();
	}

	public void Show ()
	{
		m_RideIntroUI.Show();
	}
	
	public void Hide()
	{
		m_RideIntroUI.Hide();
	}
	
	private void UpdateRatio(int petalCount,int petalGoal)
	{
		m_Ratio = (float)petalCount / (float)petalGoal;
		m_CircleFill.material.SetFloat(CUTOFF_PROPERTY, m_Ratio);
		
		// Scans from the top step down and stops at the first step strictly below the fraction,
		// while Initialize uses >=. For example, ratios 0, 0.5 and 1 with a fraction of 0.6 pick
		// step 1. A jump over several steps fades only the highest one.
		for (int i = m_FlowerRatios.Length - 1; i >= 0;i--)
		{
			if (m_Ratio > m_FlowerRatios[i].Ratio)
			{				
				if (m_CurrentIndex != i)
				{
					m_CurrentIndex = i;
					StartCoroutine(FadeVisuals(1, m_FlowerRatios[i].PreviousSprite, m_FlowerRatios[i].Sprite));
				}
				break;
			}
		}
	}
	
	
	private string GetFormattedPetalCount(int petalCount)
	{
		if (petalCount < MAX_NUMBER)
		{
			return petalCount.ToString();                
		}
		else if (petalCount == MAX_NUMBER)
		{
			return string.Format(NUMBER_FORMAT,"10.00");
		}
		else
		{
			// Shown in thousands, so 12345 reads "12.35k" and 123456 reads "123.46k" (rounded by the
			// "0.00" format).
			float petalCountFloat = petalCount / 1000.0f;
			return string.Format(NUMBER_FORMAT,petalCountFloat.ToString("0.00"));
		}
	}
	
	
	private IEnumerator FadeVisuals(float time, LandanoSprite outSprite, LandanoSprite inSprite)
	{
		if (outSprite != null && inSprite != null)
		{
			inSprite.gameObject.SetActive(true);
			
			Color outColor = outSprite.color;
			Color inColor = inSprite.color;
			// t advances after the yield, so the first frame shows the out sprite fully opaque. A
			// time of 0 or less skips straight to the final alphas below.
			if (time > 0.0f)
			{
				float t = 0.0f;
				while (t < 1.0f)
				{
					outColor.a = Mathf.Lerp(1,0,t);
					outSprite.color = outColor;
					inColor.a = Mathf.Lerp(0,1,t);
					inSprite.color = inColor;
					yield return null;	
					t += (Time.deltaTime / time);
				}
			}
			
			outColor.a = 0;
			inColor.a = 1.0f;
			outSprite.color = outColor;
			inSprite.color = inColor;
			outSprite.gameObject.SetActive(false);
		}
	}
}
