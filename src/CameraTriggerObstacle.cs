using UnityEngine;

/// <summary>
/// Triggers camera transition.
/// </summary>
public class CameraTriggerObstacle : Obstacle {

	// Fields.
	[Header("Camera State")]
	[TypeSafeEnum(typeof(eCameraStateId))]
	[SerializeField] private string m_CameraState = string.Empty;

	// Properties.
	public string CameraState { get { return m_CameraState; } }
}
