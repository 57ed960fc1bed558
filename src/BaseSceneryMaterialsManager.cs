using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps a map from each original shared material to a batch entry that pairs a batch controller
/// with an instantiated copy of that material. The copy is renamed with a "_BatchMaterial" suffix,
/// and gets the low-end unlit cutout shader when billboarding is disabled. CreateMaterial registers
/// entries and returns the copy for renderers to use. GetBatchController returns null for
/// unregistered materials. ClearMaterials destroys every copy and empties the map.
/// </summary>
public class BaseSceneryMaterialsManager<T, U> : MonoBehaviour where T : BatchController<U> where U: class
{
	public Dictionary<Material, sBatchMaterial> BatchMaterials
	{
		get { return m_CurrentBatchMaterials; }
	}

	public void ClearMaterials()
	{
		foreach(sBatchMaterial bm in m_CurrentBatchMaterials.Values)
		{
			bm.Clean();
		}
		m_CurrentBatchMaterials.Clear();
	}
	
	public T GetBatchController(Material sharedMaterial)
	{
		if(m_CurrentBatchMaterials.ContainsKey(sharedMaterial))
		{
			return m_CurrentBatchMaterials[sharedMaterial].Controller;
		}

		return null;
	}

	public Material CreateMaterial(T batchController, Material originalMaterial, bool disableBillboarding)
	{
		sBatchMaterial bm = new sBatchMaterial(batchController, originalMaterial, disableBillboarding);
		// Dictionary.Add throws if this original material is already registered, so ClearMaterials
		// must run before registering it again.
		m_CurrentBatchMaterials.Add(originalMaterial, bm);

		return bm.SharedMaterialCopy;
	}

	private const string LOW_END_SHADER_NAME = "TelraTia/Unlit Transparent Cutout Color";

	private Dictionary<Material, sBatchMaterial> m_CurrentBatchMaterials = new Dictionary<Material, sBatchMaterial>();

	public struct sBatchMaterial 
	{
		private const string BATCH_MATERIAL_NAME = "{0}_BatchMaterial";

		public sBatchMaterial(T batchController, Material sourceSharedMaterial, bool disableBillboarding)
		{
			m_BatchController = batchController;
			// The copy, not the source asset, is what gets renamed and reshaded, so the original
			// material stays unchanged.
			m_SharedMaterialCopy = GameObject.Instantiate(sourceSharedMaterial);
			m_SharedMaterialCopy.name = string.Format(BATCH_MATERIAL_NAME, sourceSharedMaterial.name);
			if(disableBillboarding)
			{
				m_SharedMaterialCopy.shader = Shader.Find(LOW_END_SHADER_NAME);
			}
		}

		public T Controller
		{
			get { return m_BatchController; }
		}

		public Material SharedMaterialCopy
		{
			get{ return m_SharedMaterialCopy; }
		}

		public void Clean()
		{
			if(m_SharedMaterialCopy != null)
			{
				GameObject.Destroy(m_SharedMaterialCopy);
				m_SharedMaterialCopy = null;
			}
		}

		private T m_BatchController;

		private Material m_SharedMaterialCopy;
	}
}
