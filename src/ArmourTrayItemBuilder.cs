using System;
using JalriZa;
using UnityEngine;
using TelraTia.Extensions;

/// <summary>
/// Manager class for the tray item for the Armour Tray
/// </summary>
[RequireComponent(typeof(ScrollDataItem))]
public class ArmourTrayItemBuilder : MonoBehaviour
{
	/// <summary>
	/// The string of the silhouette sprite to load
	/// </summary>
	private const string SILHOUETTE_SPRITE_FORMAT = "Tray_Mannequin{0}";

	/// <summary>
	/// The string of the enhancement sprite to load
	/// </summary>
	private const string ENHANCEMENT_SPRITE_FORMAT = "Enhancement_{0}";

	/// <summary>
	/// The path to the sprite atlas in the resources folder
	/// </summary>
	private const string SPRITE_ATLAS_PATH = @"Assets/OtherResources/SpriteAtlases/Stable/UI/{0}/{0}_Armour_Icons/{0}_Armour_IconsData.prefab";

	/// <summary>
	/// Asset for the armor image
	/// </summary>
	[Header("Assets")]
	[SerializeField]
	private LandanoSprite m_Armour = null;

	/// <summary>
	/// Asset for the silhouette image
	/// </summary>
	[SerializeField]
	private LandanoSprite m_Silhouette = null;

	/// <summary>
	/// Asset for the enhancement image
	/// </summary>
	[SerializeField]
	private LandanoSprite m_Enhancement = null;

	/// <summary>
	/// ScrollDataItem
	/// </summary>
	private ScrollDataItem m_ScrollDataItem;

	/// <summary>
	/// Looks up the component on first use and caches it. RequireComponent ensures the component
	/// exists.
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

	/// <summary>
	/// Sets up the item prefab
	/// </summary>
	/// <param name="itemId">Item identifier.</param>
	/// <param name="spriteId">Sprite identifier</param>
	public void SetupItem(string characterId, string itemId, string spriteId)
	{
		ScrollDataItem.ItemId = itemId;
		// The body-part name builds the silhouette sprite name and also filters atlas sprite names
		// below.
		string bodyPart = eArmourId.GetBodyPart((eArmourId)itemId).ToString().EnumToAssetName();
		if (m_Silhouette != null)
		{
			m_Silhouette.SwitchSprite(string.Format(SILHOUETTE_SPRITE_FORMAT, bodyPart));
		}

		if (m_Enhancement != null)
		{
			string enhancement = eArmourId.GetArmourEnhancement((eArmourId)itemId).ToString();
			// Builds the enhancement sprite name in the same asset-name form as the body part.
			m_Enhancement.SwitchSprite(string.Format(ENHANCEMENT_SPRITE_FORMAT, enhancement.EnumToAssetName()));
		}

		if (m_Armour != null)
		{
			LandanoSpriteAtlasData atlasData = null;
			if (atlasData != null)
			{
				// The sprite must contain both the body part and spriteId. If none matches, Find
				// returns null.
				string spriteName = atlasData.Sprites.Find((string x) => x.Contains(bodyPart) && x.Contains(spriteId));
				m_Armour.SwitchCollectionAndSprite(atlasData, spriteName);
			}
			else
			{
				// All three placeholders in the path take the character id.
				Debug.LogError("Could not load atlas at path: " + string.Format(SPRITE_ATLAS_PATH, characterId));
			}
		}
	}
}
