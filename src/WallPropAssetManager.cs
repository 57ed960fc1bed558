using UnityEngine;

/// <summary>Handles spawning tiled sheet assets like walls. The PropAssetManager is specialize to handle...</summary>
/// <remarks>The prop specialization will difference vertex values based on the offset and adjust the Transform's 
/// position to match its local position relative to its offset distance.</remarks>
public class WallPropAssetManager : PropAssetManager
{
	/// <summary>Overriden method to adjust the UV coordinates of the mesh relative to the spawn position.</summary>
	/// <remarks>Allows a mesh to have a 'tiled' appearance when a vertex spans multiple terrain units.</remarks>
	protected override Prop.sTransform AdjustTransform(PropAssetParameters propParams, Prop.sTransform propTransform)
	{
        // Sets the position of the prop
        propTransform = base.AdjustTransform(propParams, propTransform);

        // Scale the UVs based on the offset provided in the parameters. (Assumes the spawn positions are identical along x and y axis)
        float spawnScalar = propParams.m_SpawnPosition.y / m_MeshFilter.transform.localScale.y;
		// Keep only the fractional part, rounding towards zero so negative values keep their sign.
        spawnScalar -= spawnScalar < 0 ? Mathf.CeilToInt(spawnScalar) : Mathf.FloorToInt(spawnScalar);

        // A fresh array per prop keeps the cached UVs unchanged for other spawns.
        propTransform.UVs = new Vector2[m_MeshUVs.Length]; 
        for (int i = 0; i < m_MeshUVs.Length; ++i)
        {
            propTransform.UVs[i].x = m_MeshUVs[i].x;
            propTransform.UVs[i].y = m_MeshUVs[i].y + spawnScalar;
        }

        return propTransform;
	}

    /// <summary>Specialized method to calculate where wall meshes are placed on the terrain unit.</summary>
    protected override void PopulateMeshPositions(Vector3 unitCenter)
    {
        // Translate the sheet to the origin
        base.PopulateMeshPositions(Vector3.zero);
    }
}
