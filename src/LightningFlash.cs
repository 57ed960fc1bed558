/*
 * Fades a renderer's material alpha up to m_MaxAlpha and back down to zero each time TriggerFlash
 * is called. Each direction eases by the square of elapsed time over m_FlashTime, and the renderer
 * is hidden once the alpha returns to zero.
 */
using UnityEngine;

public class LightningFlash : MonoBehaviour {
	[SerializeField] protected float m_FlashTime = 0.2f;
	[SerializeField] protected Renderer m_Flash;
	[SerializeField] protected float m_MaxAlpha;

	private float m_CurrentFlashAlpha;
	private float m_TargetFlashAlpha;
	private float m_CurrentFlashTime;

	private void Update()
	{
		if(PauseManager.Instance.IsPaused)
		{
			return;
		}

		UpdateFlash ();
	}

	public void Initialize()
	{
		// The renderer stays hidden until the first TriggerFlash enables it.
		m_Flash.enabled = false;
	}
	public void TriggerFlash ()
	{
		if (!m_Flash.enabled) 
		{
			m_Flash.enabled = true;
		}

		m_TargetFlashAlpha = m_MaxAlpha;

		if (m_CurrentFlashAlpha > m_TargetFlashAlpha) 
		{
			m_CurrentFlashTime = m_FlashTime - m_CurrentFlashTime;
		}
	}

	public void StopFlash ()
	{
		m_TargetFlashAlpha = 0;
		m_CurrentFlashAlpha = 0;
		// Resetting the clock and both alphas makes the next trigger start a full fade-in from
		// zero.
		m_CurrentFlashTime = 0;
		Color c = m_Flash.material.color;
		c.a = 0;
		m_Flash.material.color = c;

		m_Flash.enabled = false;
	}

	private void UpdateFlash()
	{
		if (m_Flash != null && m_CurrentFlashAlpha != m_TargetFlashAlpha) 
		{
			m_CurrentFlashTime += Time.deltaTime;

			if (m_CurrentFlashAlpha < m_TargetFlashAlpha) 
			{
				// Squaring the time ratio eases in, so at half of m_FlashTime the alpha is a
				// quarter of m_MaxAlpha; Lerp clamps, so the alpha reaches the peak exactly.
				m_CurrentFlashAlpha = Mathf.Lerp (0, m_MaxAlpha, Mathf.Pow(m_CurrentFlashTime / m_FlashTime, 2));

			} 
            
			else if (m_CurrentFlashAlpha > m_TargetFlashAlpha) 
			{
				m_CurrentFlashAlpha = Mathf.Lerp (m_MaxAlpha, 0, Mathf.Pow(m_CurrentFlashTime / m_FlashTime, 2));

				// Once elapsed time reaches m_FlashTime the clamped Lerp gives exactly zero, which
				// ends the flash and hides the renderer.
				if (m_CurrentFlashAlpha <= m_TargetFlashAlpha)
				{
					m_CurrentFlashAlpha = m_TargetFlashAlpha;
					m_CurrentFlashTime = 0;

					//disable flash
					m_Flash.enabled = false;
				}
			}

			//update material alpha
			Color c = m_Flash.material.color;
			c.a = m_CurrentFlashAlpha;
			m_Flash.material.color = c;
		}

		// Reaching the peak flips the target to zero and restarts the clock, so the following
		// frames take the fade-out branch.
		if (m_CurrentFlashAlpha == m_MaxAlpha) 
		{
			m_TargetFlashAlpha = 0;
			m_CurrentFlashTime = 0;
		}
	}
}
