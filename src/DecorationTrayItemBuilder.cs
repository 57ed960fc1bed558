/*
 * Sets the scroll item's id and, when a decoration sprite is assigned, switches it to the sprite
 * at spriteIndex in an atlas data source; when no source is available it logs the formatted atlas
 * path.
 */
using UnityEngine;

[RequireComponent(typeof(ScrollDataItem))]
public class DecorationTrayItemBuilder : MonoBehaviour
{
    /// <summary>
    /// Every {0} is replaced by the character id passed to SetupItem.
    /// </summary>
    private const string SPRITE_ATLAS_PATH = "Assets/OtherResources/SpriteAtlases/Stable/UI/{0}/{0}Decorations_Icons/{0}Decorations_IconsData.prefab";

    [SerializeField] private LandanoSprite m_Decoration;

    private ScrollDataItem m_ScrollDataItem;
    /// <summary>
    /// Looks up the required ScrollDataItem on first use and caches it.
    /// </summary>
    protected ScrollDataItem ScrollDataItem
    {
        get
        {
            if (m_ScrollDataItem == null)
            {
                m_ScrollDataItem = GetComponent<ScrollDataItem>();
            }
            return m_ScrollDataItem;
        }
    }

    public void SetupItem(string characterId, string itemId, int spriteIndex)
    {
        ScrollDataItem.ItemId = itemId;
        if (m_Decoration != null)
        {
            LandanoSpriteAtlasData spriteSource = null;
            if (spriteSource != null)
            {
                string spriteName = spriteSource.Sprites[spriteIndex];
                m_Decoration.SwitchCollectionAndSprite(spriteSource, spriteName);
            }
            else
            {
                Debug.LogError("Could not load atlas at path: " + string.Format(SPRITE_ATLAS_PATH, characterId));
            }
        }
    }
}
