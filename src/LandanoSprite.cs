/*
 * Holds an atlas, the name of the sprite shown from it and a tint for the MeshRenderer on the same
 * object; only the tint reaches the renderer, through its material, while SwitchSprite and
 * SwitchCollectionAndSprite just record the atlas and name.
 */
using UnityEngine;

/// <summary>
/// A sprite of an atlas drawn by the mesh renderer beside it, tinted by color.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class LandanoSprite : MonoBehaviour
{
    [SerializeField] private LandanoSpriteAtlasData m_AtlasData;
    [SerializeField] private string m_CurrentSprite = string.Empty;
    [SerializeField] private Color m_Color = Color.white;

    private MeshRenderer m_MeshRenderer;

    public LandanoSpriteAtlasData AtlasData
    {
        get { return m_AtlasData; }
    }

    public string CurrentSprite
    {
        get { return m_CurrentSprite; }
    }

    public MeshRenderer MeshRenderer
    {
        get
        {
            // A destroyed renderer compares equal to null in Unity, so it is looked up again.
            if (m_MeshRenderer == null)
            {
                m_MeshRenderer = GetComponent<MeshRenderer>();
            }

            return m_MeshRenderer;
        }
    }

    public Color color
    {
        get { return m_Color; }
        set
        {
            m_Color = value;

            if (MeshRenderer != null)
            {
                MeshRenderer.material.color = value;
            }
        }
    }

    public float Alpha
    {
        get { return m_Color.a; }
        set
        {
            // Color is a struct, so only the copy changes until it goes through color, which also
            // tints the material; Alpha 0.5 on white gives (1, 1, 1, 0.5).
            Color tint = m_Color;
            tint.a = value;
            color = tint;
        }
    }

    /// <summary>
    /// Shows the named sprite of the current atlas.
    /// </summary>
    public void SwitchSprite(string spriteName)
    {
        // A missing or empty atlas accepts any name, and an unknown name only warns: it is stored
        // anyway.
        if (m_AtlasData != null && m_AtlasData.Sprites.Count > 0 && !m_AtlasData.Sprites.Contains(spriteName))
        {
            Debug.LogWarning("Sprite '" + spriteName + "' is not in " + m_AtlasData.name + ".");
        }

        m_CurrentSprite = spriteName;
    }

    public void SwitchCollectionAndSprite(LandanoSpriteAtlasData atlasData, string spriteName)
    {
        m_AtlasData = atlasData;
        SwitchSprite(spriteName);
    }
}
