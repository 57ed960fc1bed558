/*
 * Scrolls this object's main texture vertically each frame at a configurable speed, wrapping the
 * offset back to zero.
 */
using UnityEngine;

/// <summary>
/// Move texture offset to simulate a waterfall effect
/// </summary>
public class WaterFlowAnimation : MonoBehaviour {

    private Material m_Material;

    private Vector2 m_TextureOffset;

    [SerializeField]
    private float m_RippleSpeed = 1;

    private void Awake() {
        m_Material = GetComponent<MeshRenderer>().material;
    }

    private void Update() {
        m_TextureOffset.y += m_RippleSpeed * Time.deltaTime;
        // At the default speed of 1, the offset reaches 1 after about one second and then restarts
        // at 0.
        if(m_TextureOffset.y >= 1) {
            m_TextureOffset.y = 0;
        }

        m_Material.SetTextureOffset("_MainTex", m_TextureOffset);
    }
}
