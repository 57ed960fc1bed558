/*
 * Places two renderers side by side with a gap between them, then shifts both so the middle of
 * their combined span lines up with the x of the left visual's parent.
 */
using UnityEngine;

public class AdjustToCenter : MonoBehaviour
{
	#region Members

	[SerializeField]
	private Renderer m_LeftVisual;
	[SerializeField]
	private Renderer m_RightVisual;
	[SerializeField]
	private float m_OffsetBetween = 50;
	#endregion

	#region Methods/Functions

	public void AdjustVisuals()
	{
		if (m_RightVisual != null && m_LeftVisual != null)
		{
			// Moves the left visual's pivot, not its right edge, to m_OffsetBetween left of the
			// right visual's left edge.
			float posX = m_RightVisual.bounds.min.x - m_OffsetBetween;
			m_LeftVisual.gameObject.transform.position = new Vector3(posX, m_LeftVisual.transform.position.y, m_LeftVisual.transform.position.z);
			// Midpoint of the pair. Example: left min 0 and right max 200 give 100, so with the
			// parent at x 40 both visuals shift by −60.
			float visualCenterX = m_LeftVisual.bounds.min.x + (m_RightVisual.bounds.max.x - m_LeftVisual.bounds.min.x) / 2;
			float diff = m_LeftVisual.transform.parent.transform.position.x - visualCenterX;
			m_RightVisual.transform.position += new Vector3(diff, 0, 0);
			m_LeftVisual.transform.position += new Vector3(diff, 0, 0);
		}
	}
	#endregion

}
