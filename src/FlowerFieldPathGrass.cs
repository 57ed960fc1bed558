/*
 * Places grass on the path mesh itself. For each path vertex recorded in
 * m_PathPositionCoordinates, it puts a prop on that vertex's path mesh row at every column listed
 * in PathMeshGenerator.COLS_FOR_SPAWN. Each placement fetches one prop and batches a copy at every
 * spawn position the path mesh reports for that cell. A single spawn-area object is reused across
 * all calls.
 */
using UnityEngine;

public class FlowerFieldPathGrass : PathSceneryManager 
{
	[Header("Asset Parameters")]
	[SerializeField]
	private PropAssetParameters m_GrassParameters = new PropAssetParameters();

	/// <summary>
	/// The low-end tier turns this off. Initialize checks it, so if a low-end tier runs first, all
	/// of the initialization is skipped, the base part included.
	/// </summary>
	private bool m_SpawnGrass = true;
	private ExtendedMeshGenerator.sSpawnArea m_SpawnArea = new ExtendedMeshGenerator.sSpawnArea();

	protected MinMaxInt OffsetRangeForShortGrass{ get;set; }

	public override void Initialize (TerrainGenerator terrain, TerrainSculptor sculptor)
	{
        if (m_SpawnGrass)
        {
            base.Initialize(terrain, sculptor);

            m_SpawnArea.Initialize();

            m_GrassParameters.Initialize();
            OffsetRangeForShortGrass = new MinMaxInt(Mathf.FloorToInt(m_GrassParameters.MinOffset.Distance / m_Terrain.MeshUnitLength),
                                                     Mathf.FloorToInt(m_GrassParameters.MaxOffset.Distance / m_Terrain.MeshUnitLength));
        }
	}

	protected override void SpawnScenery(Coord2 pathVertex, Coord2 nextPathVertex)
	{
		base.SpawnScenery(pathVertex, nextPathVertex);

		PropAssetParameters propParameters = SetPropAssetParamsForRow(m_GrassParameters, pathVertex, nextPathVertex);

		if(m_PathPositionCoordinates.ContainsKey(pathVertex))
		{
			Coord2 offsetCoord = new Coord2(0, m_PathPositionCoordinates[pathVertex].PathMeshRow);

			for (int index = 0; index < PathMeshGenerator.COLS_FOR_SPAWN.Count; index++) 
			{
                offsetCoord.x = PathMeshGenerator.COLS_FOR_SPAWN[index];

                AssignPropToPosition(propParameters, offsetCoord);
                m_HasSpawnedScenery = true;
            }
		}
	}

	protected void AssignPropToPosition(PropAssetParameters propAssetParams, Coord2 vertexCoord, string propId = "")
    {
        PropAssetManager prop = FetchProp(propId);
        if (prop != null)
        {
            // The shared spawn area is refilled for this cell, and its corner heights are copied
            // into the parameters before any transforms are computed.
            m_PathMesh.SetSpawnArea(ref m_SpawnArea, vertexCoord);

            propAssetParams.m_LowerRightVertex = m_SpawnArea.m_LRVertexHeight;
            propAssetParams.m_UpperLeftVertex = m_SpawnArea.m_ULVertexHeight;
            propAssetParams.m_UpperRightVertex = m_SpawnArea.m_URVertexHeight;

            for (int index = 0; index < m_SpawnArea.m_SpawnPositions.Count; index++)
            {
                // The position is written into the parameters first, so each copy's transforms are
                // computed with its own spawn position.
                propAssetParams.m_SpawnPosition = m_SpawnArea.m_SpawnPositions[index];
                m_SortedBatchControllers[prop.name].AddToBatch(prop.Mesh, propAssetParams.m_SpawnPosition,
                                                               prop.GetLocalTransforms(propAssetParams));
            }
        }
    }

    public override void LowEndOptimization()
    {
        base.LowEndOptimization();
        m_SpawnGrass = false;
    }

    public override void LowEndAndroidOptimization()
    {
        // The Android low end reuses the plain low-end method, so it runs base.LowEndOptimization
        // rather than the base Android method.
        LowEndOptimization();
    }
}
