/*
 * Gives scenery managers the sculptor's path mesh, stored during Initialize after the base setup,
 * so subclasses can sample path vertex positions.
 */
using UnityEngine;

public class PathSceneryManager : SceneryManager
{
	#region Exposed Members
	
	#endregion
	
	#region Public Properties
	
	#endregion
	
	#region Properties
	
	#endregion
	
	#region Unity Methods
	
	#endregion
	
	#region Control Methods
	
	public override void Initialize(TerrainGenerator terrain, TerrainSculptor sculptor)
	{
		base.Initialize(terrain, sculptor);

		m_PathMesh = sculptor.PathMesh;
	}
	
	#endregion
	
	#region Implementation Methods
	
	/// <summary>
	/// Null until Initialize runs.
	/// </summary>
	protected PathMeshGenerator m_PathMesh = null;
	
	#endregion
	
	#region Debug Methods
	
	#endregion
	
	#region Protected Methods
	
	#endregion
	
	#region Private Methods
	
	#endregion
	
	#region Event Handlers
	
	#endregion
	
	#region Classes
	
	#endregion
}
