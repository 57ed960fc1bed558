using UnityEngine;

/// <summary>
/// Oscillate scale and buffer like a pulse
/// </summary>
public class GlowAnimation : MonoBehaviour {

    private LandanoSprite m_SpriteToAnimate;

    private float m_AnimationTime = 0;

    [SerializeField]
    private float m_MinAlpha;

    [SerializeField]
    private float m_MaxAlpha = 1f;

    [SerializeField]
    private float m_MinScale = 0.8f;

    [SerializeField]
    private float m_MaxScale = 1.2f;

    [SerializeField]
    private float m_Speed = 1f;

    private void Awake() {
        m_SpriteToAnimate = GetComponent<LandanoSprite>();
    }

    /// <summary>
    /// oscillate sprite sort of at run time  to be used
    /// for selected sprite
    /// </summary>
    private void Update() {

        // Set animation time to 0 when going over PI, so the set back to 0 and continue
        m_AnimationTime += Time.deltaTime * m_Speed;
        // Wrapping at PI covers one full cycle of |sin|, so the pulse resets at its minimum
        // without a jump.
        if(m_AnimationTime > Mathf.PI) {
            m_AnimationTime = 0;
        }

        // Change the alpha of the object when the sprite is not null
        if(m_SpriteToAnimate != null) {
            // |sin| runs 0 to 1 and back over 0..PI, so alpha and scale move together between
            // their min and max.
            m_SpriteToAnimate.Alpha = m_MinAlpha + (m_MaxAlpha - m_MinAlpha) * Mathf.Abs(Mathf.Sin(m_AnimationTime));
        }

        // Resize the scale of the object
        transform.localScale = Vector3.one * (m_MinScale + (m_MaxScale - m_MinScale) * Mathf.Abs(Mathf.Sin(m_AnimationTime)));
    }
}
