/*
 * Turns pointer movement into a brush amount. BeginBrush records a start position, and each
 * UpdateBrush returns the distance moved since the previous position times a configurable speed.
 * EndBrush clears the flag.
 */
using UnityEngine;

public class CharacterChannelDirtController : MonoBehaviour
{
    private const string BASE_SPEED_CONFIGURATION = "Base_Brush_Speed";

	public ParticleSystem m_Bubbles;

	public bool m_BeginBrush = false;

	public float m_Speed = 0.3f;

	public eBodyPartId m_BodyPart = eBodyPartId.LEGS;

	private float m_DeltaDrag = 0f;

	private Vector3 m_PreviosPos = Vector3.zero;

	protected void Start()
	{
        // The inspector value is passed as the default for the configuration lookup.
        m_Speed = ConfigurationManager.Instance.GetFloatValue(BASE_SPEED_CONFIGURATION, m_Speed);
    }

	public void BeginBrush(Vector3 pos)
	{
		m_PreviosPos = pos;
		m_BeginBrush = true;
	}

	public float UpdateBrush(Vector3 pos)
	{
		// The conversion to Vector2 drops z: moving from (0,0,5) to (3,4,0) gives distance 5, and
		// times 0.3 that is 1.5.
		m_DeltaDrag = Vector2.Distance(m_PreviosPos, pos) * m_Speed;
		m_PreviosPos = pos;
		return m_DeltaDrag;
	}

	public void EndBrush()
	{
		m_BeginBrush = false;
	}

}
