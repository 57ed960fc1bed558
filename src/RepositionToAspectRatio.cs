/*
 * Moves the object by the offset of whichever configured screen size has a width-to-height ratio
 * closest to the camera's aspect, relative to the position recorded in Awake. Refresh runs once in
 * Start, falls back to the camera manager's main camera when none is assigned, and does nothing
 * when the manager has no instance.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class RepositionToAspectRatio : MonoBehaviour {
	//////////////////////////////////////////
	// Structs
	//////////////////////////////////////////
	
	[Serializable]
	public struct RepositionInfo {
		public Vector2 ScreenSize;
		public Vector3 Offset;
		private float m_DecimalRatio;
		
		public void CalcRatio () {
			m_DecimalRatio = ScreenSize.x / ScreenSize.y;
		}
		
		public bool IsInit { get { return m_DecimalRatio > 0f; } }
		public float Ratio { get { return m_DecimalRatio; } }
	}
	
	//////////////////////////////////////////
	// Serialized Variables
	//////////////////////////////////////////
	
	[SerializeField] protected RepositionInfo[] m_RepositionInfo;
	[SerializeField] protected Camera m_Camera;
	
	//////////////////////////////////////////
	// Variables
	//////////////////////////////////////////
	
	private Vector3 m_InitialPosition;
	
	//////////////////////////////////////////
	// MonoBehaviour
	//////////////////////////////////////////
	
	void Awake () {
		m_InitialPosition = transform.position;
	}
	
	void Start () {
		Refresh();
	}
	
	//////////////////////////////////////////
	// Functions
	//////////////////////////////////////////
	
	private void Refresh () {
        if( CameraManager.IsInstanceNull ) {
            return;
        }

        if( m_Camera == null ) {
            m_Camera = CameraManager.Instance.MainCamera;
        }

        if( m_RepositionInfo.Length > 0 ) {
			//Figure out what the display ratio is, so we can use this to see which reposition better matches our required Offset.
			float ratio = m_Camera.aspect;
			int bestMatchIndex = -1;
			
			//Find index based off of this display ratio
			for( int i = 0 ; i < m_RepositionInfo.Length ; i++ ) {
				// Ratios are computed lazily; an entry whose ratio comes out zero or negative
				// fails IsInit and is recomputed on every refresh.
				if( !m_RepositionInfo[i].IsInit ) {
					m_RepositionInfo[i].CalcRatio();
				}
				
				// Example: a camera aspect of 1.78 against entries of 1.33 and 1.60 picks 1.60
				// (gap 0.18 against 0.45); on a tie the earlier entry is kept because the
				// comparison is strict.
				if( bestMatchIndex < 0 || Mathf.Abs( ratio - m_RepositionInfo[i].Ratio ) < Mathf.Abs( ratio - m_RepositionInfo[bestMatchIndex].Ratio ) ) {
					bestMatchIndex = i;
				}
			}

			//Apply nudge to transforms.
			if( bestMatchIndex >= 0 ) {
				transform.position = m_InitialPosition + m_RepositionInfo[bestMatchIndex].Offset;
			}
        }
    }
}
