/*
 * Mirrors props across the path. Columns at or left of the path get m_PropScaling and a negative
 * rotation about the Y axis, and columns to the right get the same scaling with X negated and a
 * positive rotation. OnSpawnSceneryLoopStarted records the side for the current column, and
 * SetPropAssetParamsForVertex applies it after the base adjustments.
 */
using UnityEngine;

public class ForestScenery : PropSceneryManager 
{
    private static readonly Vector3 FLIPPED_VECTOR = new Vector3(-1, 1, 1);
    
    private static readonly Vector3 ROTATION_AXIS = new Vector3(0f, 1f, 0);
    private static readonly float DEFAULT_ROTATION_ANGLE = 10f;

    [Header("Prop Transforms")]
    [SerializeField]
    private Vector3 m_PropScaling = Vector3.one;
    private Vector3 m_LeftSideScaling = Vector3.one;
    private Vector3 m_RightSideScaling = FLIPPED_VECTOR;
    [SerializeField]
    private float m_RotationAngle = DEFAULT_ROTATION_ANGLE;
    private Quaternion m_LeftSideRotation = Quaternion.identity;
    private Quaternion m_RightSideRotation = Quaternion.identity;

	private bool m_IsOnLeftSide = true;

	public override void Initialize (TerrainGenerator terrain, TerrainSculptor sculptor)
	{
		base.Initialize (terrain, sculptor);

		m_PropAssetParameters.m_ApplyRotation = true;
		m_PropAssetParameters.m_ApplyScaling = true;

		m_LeftSideScaling = m_PropScaling;
		// For example, a scaling of (2, 2, 2) gives (-2, 2, 2) on the right side, and with the
		// default 10 degrees the left side turns -10 and the right side +10 about Y.
		m_RightSideScaling = Vector3.Scale(FLIPPED_VECTOR, m_PropScaling);

		m_LeftSideRotation = Quaternion.AngleAxis(-m_RotationAngle,ROTATION_AXIS);
		m_RightSideRotation = Quaternion.AngleAxis(m_RotationAngle,ROTATION_AXIS);
	}	

    protected override void OnSpawnSceneryLoopStarted(int colIndex, Coord2 pathVertex)
	{
		base.OnSpawnSceneryLoopStarted(colIndex, pathVertex);

		// The path's own column counts as the left side.
		m_IsOnLeftSide = colIndex <= pathVertex.x;
	}

    protected override PropAssetParameters SetPropAssetParamsForVertex(PropAssetParameters defaultParams)
    {
        defaultParams = base.SetPropAssetParamsForVertex(defaultParams);

		defaultParams.SetScaling(false, m_IsOnLeftSide ? m_LeftSideScaling : m_RightSideScaling);
		defaultParams.SetRotation(false, m_IsOnLeftSide ? m_LeftSideRotation : m_RightSideRotation);

        return defaultParams;
    }    
}
