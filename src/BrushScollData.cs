/*
 * After base initialization, and only when forced, gives every brush tray item the serialized ramp
 * material so it can tint its sprites.
 */
using UnityEngine;

/// <summary>
/// Scroll data for the brush game
/// </summary>
public class BrushScollData : StableScrollData
{
	[SerializeField]
	protected Material m_RampMat = null;

	public override void Initialization(bool forceInitialized = true)
	{
		base.Initialization(forceInitialized);
		if ( forceInitialized )
		{
			for ( int index = 0; index < m_ComponentList.Count; ++index )
			{
				( m_ComponentList[index] as BrushTrayDataItem ).SetColourRamp( m_RampMat );
			}
		}
	}
}
