/*
 * Spins its object around one local axis at m_Speed degrees per second, and skips frames while
 * PauseManager reports a pause.
 */
using UnityEngine;

public class ApplyConstantRotation : MonoBehaviour
{
	public enum eAxis
	{
		x,
		y,
		z
	}

	#region Variables
	[SerializeField] private eAxis m_RotationAxis = eAxis.z;
	/// <summary>
	/// Degrees per second; a negative value spins the other way. At 10 with a 0.02 s frame, each
	/// frame turns 0.2 degrees.
	/// </summary>
	[SerializeField] private float m_Speed = 10f;
	#endregion

	#region Main Methods
	private void Update()
	{
		if(PauseManager.Instance.IsPaused)
		{
			return;
		}

		// Builds this frame's rotation step on one axis and applies it in local space.
		var eulerAngles = Vector3.zero;
		switch(m_RotationAxis)
		{
			case eAxis.x:
				eulerAngles.x += Time.deltaTime * m_Speed;
				break;
			
			case eAxis.y:
				eulerAngles.y += Time.deltaTime * m_Speed;
				break;
			
			case eAxis.z:
				eulerAngles.z += Time.deltaTime * m_Speed;
				break;
		}
		transform.Rotate(eulerAngles, Space.Self);
	}
	#endregion
}
