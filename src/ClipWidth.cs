/*
 * Switches every renderer under a target object, including inactive ones, to a width-clipping
 * shader. Every LateUpdate while active, it feeds them left and right x limits from two optional
 * clip transforms. Renderers are gathered in Awake from the serialized target and again on each
 * SetTargetObject.
 */
using UnityEngine;
using System.Collections.Generic;

public class ClipWidth : MonoBehaviour
{
    //=========================================
    // constants
    //=========================================
    protected const string DEFAULT_MASK_SHADER_NAME = "TelraTia/Clip Width Alpha";
    /// <summary>
    /// Limits used until a clip transform is assigned.
    /// </summary>
    protected const float DEFAULT_LEFT_LIMIT = -1000;
    protected const float DEFAULT_RIGHT_LIMIT = 1000;

    //=========================================
    // properties
    //=========================================
    public bool IsActive
    {
        get { return m_IsActive; }
        set { m_IsActive = value; }
    }

    public Transform LeftClipTransform
    {
        get { return m_LeftClipTransform; }
    }

    public Transform RightClipTransform
    {
        get { return m_RightClipTransform; }
    }

    //=========================================
    // Serialized
    //=========================================
    [SerializeField]
    protected GameObject m_TargetObject; 
    [SerializeField]
    protected Transform m_LeftClipTransform;
    [SerializeField]
    protected Transform m_RightClipTransform;
    [SerializeField]
    protected string m_MaskShaderName = DEFAULT_MASK_SHADER_NAME;

    //=========================================
    // private
    //=========================================
    protected List<Renderer> m_Renderers = new List<Renderer>();

    protected float m_LeftLimit = DEFAULT_LEFT_LIMIT;
    protected float m_RightLimit = DEFAULT_RIGHT_LIMIT;
    /// <summary>
    /// Starts active, so a target set in the Inspector is clipped without any call.
    /// </summary>
    protected bool m_IsActive = true;

    //=========================================
    // Methods
    //=========================================
    protected virtual void Awake()
    {
        AssignShaderToRenderers();
    }

    protected virtual void LateUpdate()
    {
        if ( m_IsActive == true )
        {
            if ( m_LeftClipTransform != null )
            {
                // A missing transform keeps the last or the default limit.
                m_LeftLimit = m_LeftClipTransform.position.x;
            }
            if ( m_RightClipTransform != null )
            {
                m_RightLimit = m_RightClipTransform.position.x;
            }
            
            for (int i=0; i< m_Renderers.Count; i++) {
                // Null entries, such as destroyed renderers, are skipped.
                if ((m_Renderers[i] != null)) {
                    m_Renderers[i].material.SetFloat("_PositionLeft", m_LeftLimit);
                    m_Renderers[i].material.SetFloat("_PositionRight", m_RightLimit);
                }
            }
        }
    }

    //=========================================
    // Public
    //=========================================

    public void SetTargetObject( GameObject obj)
    {
        m_TargetObject = obj;
        m_IsActive = true;
        AssignShaderToRenderers();
    }

    private void AssignShaderToRenderers()
    {
        if ((m_TargetObject != null))
        {
            // Renderers are appended and never cleared, so earlier targets' renderers keep
            // receiving limits, and setting the same target twice lists them twice.
            m_Renderers.AddRange(m_TargetObject.GetComponentsInChildren<Renderer>(true));
        }
        for (int i=0; i < m_Renderers.Count; i++) {
            if (m_Renderers[i] != null) {
                // Each material access creates that renderer's own instance, which then gets the
                // shader.
                m_Renderers[i].material.shader = Shader.Find( m_MaskShaderName );
            }
        }
    }
}
