/*
 * Keeps a running texture offset for one renderer and writes it to the material's main texture
 * each time a step arrives. Each step is scaled per axis by a parallax ratio, and the configured
 * initial offset is applied on Awake and after each reset.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class ParallaxTextureScroller : MonoBehaviour
{
    [SerializeField] protected Vector2 m_InitialOffset;

    private Vector3 m_Offset = Vector2.zero;
    private Renderer m_Renderer;

    [Header("Scroll Variables")]
    [SerializeField] protected float m_HorizontalParallaxRatio = 1;
    [SerializeField] protected float m_VerticalParallaxRatio = 1;

    #region MonoBehaviour Functions

    void Awake()
    {
        m_Renderer = GetComponent<Renderer>();
        UpdateOffset(m_InitialOffset);
    }

    #endregion

    public void ResetOffset()
    {
        m_Offset = Vector2.zero;
        UpdateOffset(m_InitialOffset);
    }

    public void UpdateOffset(Vector2 deltaOffset)
    {
        // A ratio of 0.5 turns a 1-cycle step into 0.5, so this layer moves at half the
        // controller's speed.
        m_Offset.x += deltaOffset.x * m_HorizontalParallaxRatio;
        m_Offset.y += deltaOffset.y * m_VerticalParallaxRatio;
        m_Renderer.material.SetTextureOffset("_MainTex", m_Offset);
    }
}
