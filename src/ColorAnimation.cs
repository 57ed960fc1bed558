/*
 * Copies m_Color onto the material of one renderer and of every renderer in an array each
 * LateUpdate, so animating the color field tints them all.
 */
using UnityEngine;

public class ColorAnimation : MonoBehaviour
{
	public UnityEngine.Renderer m_Renderer;
    public UnityEngine.Renderer[] m_Renderers;
    public Color m_Color;

	private void LateUpdate()
	{
        if( m_Renderer != null )
		    m_Renderer.material.color = m_Color;
        
        if(m_Renderers != null)
        {
            for(int i = 0; i < m_Renderers.Length; ++i)
                m_Renderers[i].material.color = m_Color;
        }
	}
}
