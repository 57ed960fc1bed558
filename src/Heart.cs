/*
 * Pickup that spins its item around the world Y axis at m_RotationSpeed degrees per second while
 * the game is not paused, and has no fade-out time.
 */
using UnityEngine;

public class Heart : PathItem 
{
	[SerializeField]
	private float m_RotationSpeed = 100;

	protected override float FadeOutTime { get { return 0; } }

	private void Update()
	{
		if (PauseManager.Instance.IsPaused)
		{
			return;
		}

		if (m_Item != null)
		{	
			m_Item.eulerAngles += new Vector3(0f, m_RotationSpeed * Time.deltaTime, 0);
		}
	}
}
