/*
 * Fills the inherited weather material tables from the batch materials of the
 * SceneryMaterialsManager on the same object rather than collecting them itself. It maps each
 * batch material to its shared copy and records that copy's starting colour.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(SceneryMaterialsManager))]
public class SceneryRendererCollection : WeatherRendererCollection 
{
	private SceneryMaterialsManager m_SceneryMaterials;

	/// <summary>
	/// The manager is fetched on first use and cached, and RequireComponent ensures it exists.
	/// </summary>
	private SceneryMaterialsManager Scenery
	{
		get
		{ 
			if(m_SceneryMaterials == null)
			{
				m_SceneryMaterials=GetComponent<SceneryMaterialsManager>();
			}
			return m_SceneryMaterials; 
		}
	}

    public override void Clean()
    {
		Scenery.ClearMaterials();
		base.Clean();
    }

    public override void UpdateMaterialsList()
	{
		//copy list of materials from SceneryMaterialsManager
		if (Scenery != null) 
		{
			m_DuplicateMaterials.Clear ();
			m_OriginalMaterialColors.Clear ();

			foreach(KeyValuePair<Material, SceneryMaterialsManager.sBatchMaterial> batchMat in Scenery.BatchMaterials)
			{
				m_DuplicateMaterials.Add (batchMat.Key, batchMat.Value.SharedMaterialCopy);
				m_OriginalMaterialColors.Add (batchMat.Value.SharedMaterialCopy, batchMat.Value.SharedMaterialCopy.color);
			}
		}

		// This runs after the maps are rebuilt and before the ratio pass, which reads
		// DuplicateMaterials.
		OnMaterialCollectionModified ();

		//find all of the ratios starting color
		m_OriginalMaterialColorRatios.Clear ();

		foreach(Material mat in DuplicateMaterials)
		{
			// Ratios are recorded only for materials that have both properties, and any others get
			// no entry.
			if(mat.HasProperty(ADDITIVE_RATIO_PROPERTY) && mat.HasProperty(DESATURATION_RATIO_PROPERTY))
			{
				m_OriginalMaterialColorRatios.Add (mat, new ColorRatios(mat.GetFloat (ADDITIVE_RATIO_PROPERTY), mat.GetFloat(DESATURATION_RATIO_PROPERTY)));
			}
		}
	}
}
