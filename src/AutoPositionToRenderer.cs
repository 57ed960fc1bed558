using UnityEngine;

/// <summary>
/// Positions this object on an anchor point of a reference renderer's bounds
/// </summary>
[ExecuteInEditMode]
public class AutoPositionToRenderer : MonoBehaviour
{
	enum ePosition
	{
		CENTRE = 0,
		TOP = 1,
		BOTTOM = 2,
		LEFT = 3,
		RIGHT = 4,
		UPPER_LEFT = 5,
		UPPER_RIGHT = 6,
		LOWER_LEFT = 7,
		LOWER_RIGHT = 8
	}

	[SerializeField] Renderer m_Reference;
	[SerializeField] ePosition m_Anchor;
	[SerializeField] Vector3   m_HardOffset = Vector3.zero;
	Vector3 m_Position = Vector3.zero;

	/// A one time setup
	void Start()
	{
		// In play mode the object is placed once and then the component removes itself, so it
		// costs nothing at runtime. In edit mode it stays and keeps tracking.
		Recentre();
        if(Application.isPlaying)
        {
            Destroy(this);
        }
	}

	/// Update all position points
	void Update()
	{
		// Runs in the editor through ExecuteInEditMode, so the object follows the reference while
		// the scene is edited.
		Recentre();
	}

	/// Main centring method
	void Recentre()
	{
		if ( m_Reference != null )
		{
			// z always comes from the bounds centre. CENTRE keeps both x and y at the centre, and
			// TOP and BOTTOM keep x there.
			m_Position = m_Reference.bounds.center;
			
			/// Check out the vertical
			switch( m_Anchor )
			{
				case ePosition.TOP:
				case ePosition.UPPER_LEFT:
				case ePosition.UPPER_RIGHT:
					m_Position.y = m_Reference.bounds.max.y;
				break;
				case ePosition.BOTTOM:
				case ePosition.LOWER_LEFT:
				case ePosition.LOWER_RIGHT:
					m_Position.y = m_Reference.bounds.min.y;
				break;
			}

			/// Check out the horizontal
			switch( m_Anchor )
			{
				case ePosition.LEFT:
				case ePosition.UPPER_LEFT:
				case ePosition.LOWER_LEFT:
					m_Position.x = m_Reference.bounds.min.x;
				break;
				case ePosition.RIGHT:
				case ePosition.UPPER_RIGHT:
				case ePosition.LOWER_RIGHT:
					m_Position.x = m_Reference.bounds.max.x;
				break;
			}

			// The offset is added in world space after anchoring. With no reference the object is
			// left where it is.
			transform.position = m_Position + m_HardOffset;
		}
	}

}
