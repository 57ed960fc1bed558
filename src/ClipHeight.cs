/*
 * Makes one target renderer use a height-clipping shader and, every LateUpdate while active, feeds
 * it top and bottom y limits taken from two optional clip transforms. SetTargetObject swaps the
 * shader and activates the component, and it must come before any activation because LateUpdate
 * uses the renderer without a null check.
 */
using UnityEngine;

public class ClipHeight : MonoBehaviour
{
    //=========================================
    // constants
    //=========================================
    protected const string DEFAULT_MASK_SHADER_NAME = "TelraTia/Clip Height Alpha";
    /// <summary>
    /// Limits used when no clip transform is assigned.
    /// </summary>
    protected const float DEFAULT_TOP_LIMIT = -200f;
    protected const float DEFAULT_BOTTOM_LIMIT = 200f;
    
    //=========================================
    // properties
    //=========================================
    public bool IsActive
    {
        get { return m_IsActive; }
        set { m_IsActive = value; }
    }

    public Transform TopClip
    {
        get { return m_TopClipTransform; }
    }

    public Transform BottomClip
    {
        get { return m_BottomClipTransform; }
    }

    //=========================================
    // Serialized
    //=========================================
    [SerializeField]
    protected Transform m_TopClipTransform;
    [SerializeField]
    protected Transform m_BottomClipTransform;
    [SerializeField]
    protected string m_MaskShaderName = DEFAULT_MASK_SHADER_NAME;

    //=========================================
    // private
    //=========================================
    protected GameObject m_TargetObject;
    protected Renderer m_Renderer;
    protected float m_TopLimit = DEFAULT_TOP_LIMIT;
    protected float m_BottomLimit = DEFAULT_BOTTOM_LIMIT;
    protected bool m_IsActive = false;
  
    //=========================================
    // Methods
    //=========================================

    protected virtual void LateUpdate()
    {
        if ( m_IsActive == true )
        {
            if ( m_TopClipTransform != null )
            {
                // Limits follow the clip transforms' world y; a missing transform keeps the last
                // value or the default.
                m_TopLimit = m_TopClipTransform.position.y;
            }
            if ( m_BottomClipTransform != null )
            {
                 m_BottomLimit = m_BottomClipTransform.position.y;
            }

            // Renderer.material gives this renderer its own material instance, so the limits don't
            // touch other users of the shared material.
            m_Renderer.material.SetFloat( "_PositionTop", m_TopLimit );
            m_Renderer.material.SetFloat( "_PositionBottom", m_BottomLimit );
        }
    }

    //=========================================
    // Public
    //=========================================

    public void SetTargetObject( GameObject obj)
    {
        m_TargetObject = obj;
        m_IsActive = true;

        m_Renderer = m_TargetObject.GetComponent<Renderer>();
        // Shader.Find works by name, so the name must match a shader available in the build.
        m_Renderer.material.shader = Shader.Find( m_MaskShaderName );
    }
}
