/*
 * Shifts a background layer horizontally in proportion to an anchor's x position to give a
 * parallax effect. The y and z values are kept from the layer's position when Initialize is
 * called. Until Initialize supplies an anchor, the layer does not move.
 */
using UnityEngine;

public class CarouselParallaxLayer : MonoBehaviour 
{
    private static readonly Vector3 CENTER = Vector3.zero;

	[SerializeField]
	private float m_Parallax;

    private GameObject m_Anchor;
    private Vector3 m_Position = Vector3.zero;

    /// <summary>
    /// LateUpdate reads the anchor after every Update call of the frame has run.
    /// </summary>
    private void LateUpdate()
	{
        UpdatePosition();
	}

    public void Initialize(GameObject anchor)
    {
        m_Anchor = anchor;
        m_Position = transform.position;
    }

    private void UpdatePosition()
    {
        if (m_Anchor != null)
        {
            // Example: with the anchor at x 10 and m_Parallax 0.5, the layer sits at x 5. With a
            // factor of 0, the layer stays at x 0.
            m_Position.x = (m_Anchor.transform.position.x - CENTER.x) * m_Parallax;
            transform.position = m_Position;
        }
    }
}
