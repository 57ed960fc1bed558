/*
 * Loads a set of prop prefabs for one kind of scenery and groups them into batch controllers, with
 * T the batch controller and U the type it batches. Initialize resets the prop count, applies the
 * device tier's optimizations and then loads the props, in that order so that the low-end Android
 * tier has disabled billboarding before any batch material is created. Props whose material
 * already has a controller in the materials manager share it; otherwise a new controller is
 * created and owned here. UpdateBatches runs every controller's update and limit check, and
 * DestroyScenery tears down the owned controllers and loaded props.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public abstract class BaseSceneryManager <T, U> : MonoBehaviour, ITieredOptimization
	where T : BatchController<U>
	where U : class
{
	private const float PROP_BATCH_LIMIT_DEFAULT_RATIO = 0.2f;
	private const int DEFAULT_COUNT_LIMIT = 32;

	#region Serialized Data
	[Header("Default Scenery Loader")]
	[SerializeField] protected ResourceAssetLoader.Loader m_DefaultLoader				= null;
	[SerializeField] protected BatchControllerDrawingLimit m_DefaultDrawingLimit	= default(BatchControllerDrawingLimit);

	[Header("Prop Generation Points")]
	[SerializeField] protected float m_FurthestGenerationPoint = -1;

	[Header("Batching Limits")]
	[Range(0.0f, 1.0f)]
	[SerializeField] private float m_BatchLimitRatio = PROP_BATCH_LIMIT_DEFAULT_RATIO;
	[SerializeField] private float m_BatchSizeLimit = DEFAULT_COUNT_LIMIT;
	#endregion

	protected Dictionary<string, PropAssetManager> m_OriginalProps = new Dictionary<string, PropAssetManager>();
	protected Dictionary<string, T> m_SortedBatchControllers = new Dictionary<string, T>();
	protected List<T> m_BatchControllers = new List<T>();
	protected Vector3 m_LastGeneratedPosition = Vector3.zero;

	protected IList<string> m_DefaultPropKeys = null;
	protected TerrainGenerator m_Terrain = null;
	protected TerrainSculptor m_Sculptor = null;
	protected BaseSceneryMaterialsManager<T, U> m_BaseMaterialsManager = null;

	private bool m_DisableBillboarding	= false;

	/// <summary>
	/// Shared by every manager; each owned batch's CheckBatchLimits is given this transform on
	/// every update.
	/// </summary>
	public static Transform RepoolingLimit { get; set; }

	/* Virtual Functions */
	public virtual void Initialize(TerrainGenerator terrain, TerrainSculptor sculptor)
	{
		Prop.ResetPropCount();
		m_Terrain = terrain;
		m_Sculptor = sculptor;

		TieredOptimizationHelper.Optimize(this);
		CreateBatchAnchors();
	}

	public virtual void DestroyScenery()
	{
		// Only controllers created here are destroyed; ones obtained from the materials manager
		// are just dropped from the lookup.
		for(int i = 0; i < m_BatchControllers.Count; i++)
			m_BatchControllers[i].Destroy();
		m_BatchControllers.Clear();
		m_SortedBatchControllers.Clear();

		if (m_BaseMaterialsManager != null)
			m_BaseMaterialsManager.ClearMaterials();

		foreach(var prop in m_OriginalProps.Keys)
			m_OriginalProps[prop].Clean();
		m_OriginalProps.Clear();
	}

	public void UpdateBatches()
	{
		/* Update Batches and check if they are outside our LIMIT bounds */
		for(int i=0; i<m_BatchControllers.Count; i++)
		{
			m_BatchControllers[i].UpdateBatch();
			m_BatchControllers[i].CheckBatchLimits(RepoolingLimit);
		}
	}

	#region Prop Attaching Functions
	protected PropAssetManager FetchProp(string propId)
	{
		if (!string.IsNullOrEmpty(propId) && m_OriginalProps.ContainsKey(propId))
			return m_OriginalProps[propId];

		return FetchProp();
	}

	protected virtual PropAssetManager FetchProp()
	{
		// Picks uniformly among the keys loaded by the default loader; Random.Range with ints
		// excludes the upper bound, so with 4 keys the index is 0 to 3. Returns null when no props
		// are loaded.
		return m_OriginalProps.Count > 0 ? m_OriginalProps[m_DefaultPropKeys[UnityEngine.Random.Range(0, m_DefaultPropKeys.Count)]] : null;
	}
	#endregion Prop Attaching Functions

	#region Batch Functions
	protected virtual void CreateBatchAnchors()
	{
		CreateBatchAnchors(m_DefaultLoader, m_DefaultDrawingLimit);
		// Snapshots the keys right after the default loader runs, so props added later by other
		// loaders are reachable only by their exact id in FetchProp(string).
		m_DefaultPropKeys = new List<string>(m_OriginalProps.Keys).AsReadOnly();
	}

	protected void CreateBatchAnchors(ResourceAssetLoader.Loader assetLoader, BatchControllerDrawingLimit drawingLimit)
	{
		foreach(ResourceAssetLoader.sAssetKeyValuePair prop in assetLoader.m_AssetPathList)
		{
			// A key already loaded is skipped, so the first loader to supply an id wins.
			if (!m_OriginalProps.ContainsKey(prop.key))
			{
				GameObject temp = assetLoader.LoadAndAssignAssetAsChildren(prop.key, assetLoader.transform, false, false, false);
				temp.name = prop.key;
				temp.SetActive(false);

				PropAssetManager propAssetManger = temp.GetComponent<PropAssetManager>();
				propAssetManger.Initialize(m_Terrain);

				m_OriginalProps.Add(prop.key, propAssetManger);
				CreateBatchAnchor(propAssetManger, drawingLimit);
			}
		}
	}

	private void CreateBatchAnchor(PropAssetManager referenceProp, BatchControllerDrawingLimit drawingLimit)
	{
		// Keyed by the prop's name, which CreateBatchAnchors set to the asset key. Without a
		// materials manager no controller is created or registered for the prop.
		if (!m_SortedBatchControllers.ContainsKey(referenceProp.name))
		{
			if (m_BaseMaterialsManager != null)
			{
				T controller = m_BaseMaterialsManager.GetBatchController(referenceProp.SharedMaterial);
				if (controller != null)
				{
					m_SortedBatchControllers.Add(referenceProp.name, controller);
				}
				else
				{
					GameObject temp = new GameObject();
					T batchController = temp.AddComponent<T>();
					m_BatchControllers.Add(batchController);

					//NOTE: this prevents the prop billboarding effect to find any kind of center on prop (which is desired so we just disable any change on it)
					batchController.Initialize(m_BaseMaterialsManager.CreateMaterial(batchController, referenceProp.SharedMaterial, m_DisableBillboarding), m_BaseMaterialsManager.transform, drawingLimit);
					// The second limit scales with terrain depth: a MeshWorldDepth of 100 with the
					// default ratio 0.2 gives 20.
					batchController.SetBatchingLimits(m_BatchSizeLimit, m_Terrain.MeshWorldDepth * m_BatchLimitRatio);

					m_SortedBatchControllers.Add(referenceProp.name, batchController);
				}
				
			}
		}
	}
	#endregion Batch Functions

	#region Virtual Tiered Optimization Function Implementation
	public virtual void HighEndOptimization()
	{
	}

	public virtual void MidEndOptimization()
	{
	}

	//NOTE: All overrides should call its base function to make the most of this optimization in lower specs devices
	public virtual void LowEndOptimization()
	{
	}

	public virtual void LowEndAndroidOptimization()
	{
		LowEndOptimization();
		// Read when new batch materials are created, so it affects only controllers made after
		// this call; Initialize runs the tier calls before loading props for that reason.
		m_DisableBillboarding = true;
	}
	#endregion Virtual Tiered Optimization Function Implementation
}
