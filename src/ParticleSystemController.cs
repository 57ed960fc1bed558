/*
 * Fades a particle system's rate-over-time emission between zero and the rate it had when it was
 * first initialized. Initialize runs its body once: it caches the emission module and rate and
 * picks handler pairs for the curve mode, either a single constant, two constants or a curve
 * multiplier. SetFadeEmissionRate takes the current rate as the start and either the cached rate
 * or zero as the end. LerpEmissionRate then blends the two by t and writes the result back to the
 * emitter.
 */
using UnityEngine;

[System.Serializable]
public class ParticleSystemController 
{
	#region Members 

	[SerializeField] protected ParticleSystem m_ParticleSystem;
	[SerializeField] protected float m_LevelMovementRatio = 1;

	protected ParticleSystem.EmissionModule m_Emitter;
	protected ParticleSystem.MinMaxCurve m_EmissionRate;

	/// <summary>
	/// This is set even when no system is assigned, so a ParticleSystem given later through the
	/// property is never cached and its handlers stay null.
	/// </summary>
	protected bool m_IsInitialied;

	//initial rates of the emitter
	protected float[] m_InitialRates = new float[2];
	protected float[] m_StartRates = new float[2];
	protected float[] m_EndRates = new float[2];

	private System.Action<bool> m_InitializeEmmisionRate;
	private System.Action<float> m_UpdateEmmissionRate;

	#endregion Members 

	#region Properties 

	public ParticleSystem ParticleSystem
	{
		get{ return m_ParticleSystem; }
		set{ m_ParticleSystem = value; }
	}

	public float LevelMovementRatio
	{
		get{ return m_LevelMovementRatio; }
	}

	#endregion Properties 

	#region Methods 

	public void Initialize ()
	{
		if (!m_IsInitialied) 
		{
			m_IsInitialied = true;

			//store emitter and the emitter rate
			if (m_ParticleSystem != null) 
			{
				m_Emitter = m_ParticleSystem.emission;
				// MinMaxCurve is a struct, so edits to m_EmissionRate reach the system only when
				// it is assigned back to rateOverTime.
				m_EmissionRate = m_Emitter.rateOverTime;

				switch (m_EmissionRate.mode) 
				{
					case ParticleSystemCurveMode.Constant:
						m_InitialRates [0] = m_EmissionRate.constant;
						m_InitializeEmmisionRate = InitializeConstantEmission;
						m_UpdateEmmissionRate = UpdateConstantEmission;
						break;

					case ParticleSystemCurveMode.TwoConstants:
						m_InitialRates [0] = m_EmissionRate.constantMin;
						m_InitialRates [1] = m_EmissionRate.constantMax;
						m_InitializeEmmisionRate = InitializeTwoConstantsEmission;
						m_UpdateEmmissionRate = UpdateTwoConstantsEmission;
						break;

					case ParticleSystemCurveMode.Curve:
					case ParticleSystemCurveMode.TwoCurves:
						// Both curve modes are faded through the multiplier alone, which leaves
						// the curve shapes as they are.
						m_InitialRates [0] = m_EmissionRate.curveMultiplier;
						m_InitializeEmmisionRate = InitializeCurvesEmission;
						m_UpdateEmmissionRate = UpdateCurvesEmission;
						break;
				}
			}
		}
	}

	public void SetFadeEmissionRate(bool fadeIn, bool immediate = false)
	{
		// Calling Initialize here lets a fade work without a separate setup call, and repeat calls
		// do nothing.
		Initialize ();

		if (m_ParticleSystem != null && m_InitializeEmmisionRate != null) 
		{
			//initialize values using precached values
			m_InitializeEmmisionRate (fadeIn);

			//update emitter
			m_Emitter.rateOverTime = m_EmissionRate;

			//update immediately values
			if (immediate)
			{
				// A t of 1 jumps straight to the end rate instead of waiting for later
				// LerpEmissionRate calls.
				LerpEmissionRate(1);
			}

			//fadeIn; play particles unless they are already playing
			if (fadeIn && !m_ParticleSystem.isPlaying) 
			{
				// Fading out never stops the system; it only takes emission to zero, so live
				// particles finish on their own.
				m_ParticleSystem.Play ();
			}
		}
	}

	public void LerpEmissionRate(float t)
	{
		if (m_ParticleSystem != null && m_UpdateEmmissionRate != null) 
		{
			//update the emission rate
			m_UpdateEmmissionRate (t);

			//update emitter
			m_Emitter.rateOverTime = m_EmissionRate;
		}
	}

	private void InitializeConstantEmission(bool fadeIn)
	{
		// Starting from the live value lets a fade reverse midway without a jump: if a cached rate
		// of 10 has faded out to 6, a fade-in then lerps from 6 back to 10.
		m_StartRates [0] = m_EmissionRate.constant;

		if (fadeIn) 
		{
			m_EndRates [0] = m_InitialRates [0];

		} 

		else 
		{
			// Zero as the end rate makes a fade-out end with no new particles while keeping the
			// cached rate for later fade-ins.
			m_EndRates [0] = 0;
		}
	}

	private void UpdateConstantEmission(float t)
	{
		//lerp
		m_EmissionRate.constant = Mathf.Lerp (m_StartRates [0], m_EndRates [0], t);
	}

	private void InitializeTwoConstantsEmission(bool fadeIn)
	{
		m_StartRates [0] = m_EmissionRate.constantMin;
		m_StartRates [1] = m_EmissionRate.constantMax;

		if (fadeIn) 
		{
			m_EndRates [0] = m_InitialRates [0];
			m_EndRates [1] = m_InitialRates [1];

		} 

		else 
		{
			m_EndRates [0] = 0;
			m_EndRates [1] = 0;
		}
	}

	private void UpdateTwoConstantsEmission(float t)
	{
		//lerp
		m_EmissionRate.constantMin = Mathf.Lerp (m_StartRates [0], m_EndRates [0], t);
		m_EmissionRate.constantMax = Mathf.Lerp (m_StartRates [1], m_EndRates [1], t);
	}

	private void InitializeCurvesEmission(bool fadeIn)
	{
		m_StartRates [0] = m_EmissionRate.curveMultiplier;

		if (fadeIn) 
		{
			m_EndRates [0] = m_InitialRates [0];

		} 

		else 
		{
			m_EndRates [0] = 0;
		}
	}

	private void UpdateCurvesEmission(float t)
	{
		//lerp
		m_EmissionRate.curveMultiplier = Mathf.Lerp (m_StartRates [0], m_EndRates [0], t);
	}

	#endregion Methods 
}
