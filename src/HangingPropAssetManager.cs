using UnityEngine;

/// <summary>Manages Hanging type Meteor props</summary>
public class HangingPropAssetManager : PropAssetManager
{
	[SerializeField]
	private MinMaxFloat m_VerticalOffset = new MinMaxFloat();

	/// <summary>Overriden base offset method. Offsets the props's position. </summary>
	protected override Vector3 CreateOffset()
	{
		Vector3 offset = base.CreateOffset();
		// Only vertical jitter is added; the horizontal and depth jitter still come from the base.
		offset.y += m_VerticalOffset.GetRandomValue();

		return offset;
	}
}
