/*
 * Holds one sky design made of three side textures plus top and bottom colours, all read-only
 * except the unload flag. On destroy the three textures are unloaded through Resources unless
 * UnloadAssetsOnDestroy has been cleared.
 */
using UnityEngine;

public class Sky : MonoBehaviour 
{
	#region Members 

	[SerializeField] protected Texture m_FrontTex;
	[SerializeField] protected Texture m_LeftTex;
	[SerializeField] protected Texture m_RightTex;
	[SerializeField] protected Color32 m_TopColour = Color.white;
	[SerializeField] protected Color32 m_BotColour = Color.white;

	//flag to determine if this desgin should unload resources on destroy
	private bool m_UnloadAssetsOnDestroy = true;

	#endregion Members 

	#region Properties 

	public Texture FrontTex
	{
		get{ return m_FrontTex; }
	}
	public Texture LeftTex
	{
		get{ return m_LeftTex; }
	}
	public Texture RightTex
	{
		get{ return m_RightTex; }
	}
	public Color32 TopColour
	{
		get{ return m_TopColour; }
	}
	public Color32 BotColour
	{
		get{ return m_BotColour; }
	}
	/// <summary>
	/// Clear this before destroying a sky whose textures must stay loaded for some other use.
	/// </summary>
	public bool UnloadAssetsOnDestroy
	{
		get{ return m_UnloadAssetsOnDestroy; }
		set{ m_UnloadAssetsOnDestroy = value; }
	}

    #endregion Properties 

    #region Methods

	/// <summary>
	/// Unloads the textures if m_UnloadAssetsOnDestroy is true
	/// </summary>
	private void OnDestroy()
	{
		if (m_UnloadAssetsOnDestroy) 
		{
			Resources.UnloadAsset (m_FrontTex);
			Resources.UnloadAsset (m_LeftTex);
			Resources.UnloadAsset (m_RightTex);
		}
	}

	public bool IsSameSky(Sky other)
	{
		if(other != null)
		{
			// Only the front texture is compared, so skies that differ in their other textures or
			// colours still count as the same; a null other gives false.
			return m_FrontTex == other.m_FrontTex;
		}

		return false;
	}

	#endregion Methods 
}
