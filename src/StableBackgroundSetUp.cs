/*
 * Sets up the stable background for one character. Initialize turns the id into an asset name and
 * loads soft, multiply and leaves-ramp textures from Resources paths built from that name. Six
 * renderers get private copies of their materials with those textures written in, and three
 * overlay renderers get whole materials loaded from that character's folder. Any renderer left
 * unassigned is skipped.
 */
using UnityEngine;

using TelraTia.Extensions;

public class StableBackgroundSetUp : MonoBehaviour
{
	#region MaterialProptery
	const string SOFT_PROPTERY = "_SoftTex";
	const string MULTIPLY_PROPTERY = "_MultiplyTex";
	const string RAMP_PROPTERY = "_RampTex";
	#endregion
	
	#region Textures
	const string LEAVES_RAMP_TEXTURE_PATH = "Textures/Stable/LeavesOverlayRamp_{0}";
	const string SOFT_TEXTURE_PATH = "Textures/Stable/Soft Light_{0}";
	const string MULTIPLY_TEXTURE_PATH = "Textures/Stable/Multiply_{0}";
	#endregion
	
	#region Materials
	const string BACKGROUND_OVERLAY_MATERIAL_PATH = "Materials/Stable/{0}/Stable_{0}_Background_Overlay";
	const string LEFTTREE_OVERLAY_MATERIAL_PATH = "Materials/Stable/{0}/Stable_{0}_Left_Tree_Overlay";
	const string RIGHTTREE_OVERLAY_MATERIAL_PATH = "Materials/Stable/{0}/Stable_{0}_Right_Tree_Overlay";	
	#endregion

	#region Renderers
	[SerializeField] protected Renderer m_CharacterBackGroundOverlay;
	[SerializeField] protected Renderer m_LeftTreeOverlay;
	[SerializeField] protected Renderer m_LeftTree;
	[SerializeField] protected Renderer m_RightTreeOverlay;
	[SerializeField] protected Renderer m_RightTree;
	[SerializeField] protected Renderer m_RightTreeLeavesOverlay;
	[SerializeField] protected Renderer m_LeftTreeLeavesOverlay;
	[SerializeField] protected Renderer m_StableBackgroundGround;
	[SerializeField] protected Renderer m_Middle;
	#endregion
	
	// - Initialize -
	public void Initialize(string characterId)
	{
		// The asset name fills every {0} in the paths; for example, a name N gives
		// "Textures/Stable/Multiply_N" and "Materials/Stable/N/Stable_N_Background_Overlay".
		string assetName = characterId.ToString().EnumToAssetName();
		Texture rampText = Resources.Load(string.Format(LEAVES_RAMP_TEXTURE_PATH, assetName)) as Texture;
		Texture softText = Resources.Load(string.Format(SOFT_TEXTURE_PATH, assetName)) as Texture;
		Texture multiplyText = Resources.Load(string.Format(MULTIPLY_TEXTURE_PATH, assetName)) as Texture;
		SetMaterialTextres(m_StableBackgroundGround, softText, multiplyText);
		SetMaterialTextres(m_RightTree, softText, multiplyText);
		SetMaterialTextres(m_LeftTree, softText, multiplyText);
		SetMaterialTextres(m_Middle, softText, multiplyText);
		// Only the two leaves overlays receive the ramp texture.
		SetMaterialTextres(m_LeftTreeLeavesOverlay, softText, multiplyText, rampText);
		SetMaterialTextres(m_RightTreeLeavesOverlay, softText, multiplyText, rampText);
		SetMaterial(m_CharacterBackGroundOverlay, string.Format(BACKGROUND_OVERLAY_MATERIAL_PATH, assetName));
		SetMaterial(m_RightTreeOverlay, string.Format(RIGHTTREE_OVERLAY_MATERIAL_PATH, assetName));
		SetMaterial(m_LeftTreeOverlay, string.Format(LEFTTREE_OVERLAY_MATERIAL_PATH, assetName));
	}

	private void SetMaterialTextres(Renderer renderer, Texture soft, Texture multiply, Texture ramp = null)
	{
		if (renderer != null)
		{
			// Edits go to a copy, so other renderers sharing the original asset are untouched;
			// each Initialize call makes a fresh copy.
			Material sharedmaterial = (Material)Instantiate(renderer.sharedMaterial);
			
			// Soft and multiply are written only when the material has both properties; the ramp
			// below is checked on its own.
			if (sharedmaterial != null && sharedmaterial.HasProperty(MULTIPLY_PROPTERY) && sharedmaterial.HasProperty(SOFT_PROPTERY))
			{
				sharedmaterial.SetTexture(MULTIPLY_PROPTERY, multiply);
				sharedmaterial.SetTexture(SOFT_PROPTERY, soft);
			}

			if (ramp != null && sharedmaterial.HasProperty(RAMP_PROPTERY))
			{
				sharedmaterial.SetTexture(RAMP_PROPTERY, ramp);
			}
			// The copy is assigned even when no property matched.
			renderer.sharedMaterial = sharedmaterial;
		}
	}

	private void SetMaterial(Renderer renderer, string path)
	{
		if (renderer != null)
		{
			Material material = Resources.Load(path) as Material;

			if (material != null)
			{
				// A missing material leaves the renderer's current one in place.
				renderer.sharedMaterial = material;
			}
		}
	}
}
