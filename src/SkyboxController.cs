using UnityEngine;

public class SkyboxController : MonoBehaviour 
{
	#region Members 

    [SerializeField] protected Skybox m_Skybox;

	private Sky m_TargetSky;

	//private vars to time the fade
	private float m_PreviousFadeRatio;
	private float m_CurrentRatio = 1f;

	#endregion Members 

	#region Methods

	/// <summary>
	/// Awake this instance and initialized the material
	/// </summary>
	private void Awake()
	{
		// This is a private copy, so texture and ratio writes never alter the shared material
		// asset. OnDestroy destroys it.
		m_Skybox.material = Instantiate (m_Skybox.material);
	}

	private void OnDestroy()
	{
		Destroy (m_Skybox.material);
		m_Skybox.material = null;
	}

	/// <summary>
	/// Begins the fade between two skys
	/// </summary>
	/// <param name="targetSky">Target sky.</param>
	public void BeginFade(Sky targetSky)
	{
		//start from the previous target sky, or the target sky on the first fade
		SetStartSky (m_TargetSky ?? targetSky);

		// targetSky must not be null. On the first fade it fills both the start and target slots.
		SetTargetSky (targetSky);

		//reset fade ratio
		m_PreviousFadeRatio = 1 - m_CurrentRatio;
		// Interrupting a fade at 0.3 leaves m_PreviousFadeRatio at 0.7, so _Ratio stays 0 until
		// updates pass 0.7. A finished fade leaves 0.
		m_CurrentRatio = 0f;

		m_Skybox.material.SetFloat ("_Ratio", m_CurrentRatio);
	}

	/// <summary>
	/// Raises the fade update event
	/// </summary>
	/// <param name="ratio">Ratio.</param>
	public void OnFadeUpdate(float ratio)
	{
		//update the fade ratio
		m_CurrentRatio = Mathf.Clamp01(ratio);

		if (m_CurrentRatio > m_PreviousFadeRatio) 
		{
			m_Skybox.material.SetFloat ("_Ratio", m_CurrentRatio);
		}
	}

	private void SetStartSky(Sky startSky)
	{
		m_Skybox.material.SetTexture ("_FrontTex", startSky.FrontTex);
		m_Skybox.material.SetTexture ("_LeftTex", startSky.LeftTex);
		m_Skybox.material.SetTexture ("_RightTex", startSky.RightTex);
		m_Skybox.material.SetColor ("_TopCol", startSky.TopColour);
		m_Skybox.material.SetColor ("_BotCol", startSky.BotColour);
	}

	private void SetTargetSky(Sky targetSky)
	{
		m_TargetSky = targetSky;

		m_Skybox.material.SetTexture ("_FrontTex2", m_TargetSky.FrontTex);
		m_Skybox.material.SetTexture ("_LeftTex2", m_TargetSky.LeftTex);
		m_Skybox.material.SetTexture ("_RightTex2", m_TargetSky.RightTex);
		m_Skybox.material.SetColor ("_TopCol2", m_TargetSky.TopColour);
		m_Skybox.material.SetColor ("_BotCol2", m_TargetSky.BotColour);

	}

#endregion Methods 
}
