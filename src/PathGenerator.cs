using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Path generator, using a <see cref="BezierPath"/> object to generate and extend the path.
/// </summary>
[RequireComponent (typeof(ExtendedBezierPath))]
public class PathGenerator : MonoBehaviour {
    /// <summary>
    /// The path is not extended until the player has passed 30% of it.
    /// </summary>
    private const float EXTEND_PATH_THRESHOLD = 0.3f;
    public const float PATH_ITEM_SEPARATION = 3.0f;
    private const float LINE_WIDTH = 4.0f;
    private const float NODE_WIDTH = 0.1f;
    
    private TerrainGenerator m_Terrain;
    private ExtendedBezierPath m_Path;
    private PathDeviation m_DeviationValues;
    private Coord2 m_GenerationCoord = Coord2.zero;
    private Coord2 m_GenerationDeviation = Coord2.zero;
    private float m_CurrentGenerationRatio;
    [SerializeField]
    private ExtendedBezierPath m_SimulatedPath;
    private Action<ExtendedBezierPath, float, Action<Vector3, bool>> m_OnPathReadyForExtension;
    private Action<Vector3> m_OnItemGenerationPointReached;
    private Action m_OnPathItemGenerationDone = null;

    private List<List<Vector3>> m_PathLaneNodes = new List<List<Vector3>> ();

    [Header ("DEBUG")]
    [SerializeField]
    private bool m_DrawGeneratedPaths = false;
    [SerializeField]
    private bool m_DrawPathLanes = false;
    [SerializeField]
    private bool m_DrawPathElevation = false;

    public PathDeviation DeviationValues {
        get {
            return m_DeviationValues;
        }
    }

    public Action<ExtendedBezierPath, float, Action<Vector3, bool>> OnPathReadyForExtension {
        get {
            return m_OnPathReadyForExtension;
        }

        set {
            m_OnPathReadyForExtension = value;
        }
    }

    public Action<Vector3> OnItemGenerationPointReached {
        get {
            return m_OnItemGenerationPointReached;
        }

        set {
            m_OnItemGenerationPointReached = value;
        }
    }

    public Action OnPathItemGenerationDone {
        get {
            return m_OnPathItemGenerationDone;
        }

        set {
            m_OnPathItemGenerationDone = value;
        }
    }

    /// <summary>
    /// Initializes the path generator.
    /// </summary>
    /// <param name="terrain">The <see cref="TerrainGenerator">TerrainGenerator</see> object.</param>
    public Vector3 Initialize (TerrainGenerator terrain, PathDeviation deviationValues) {
        //Static reference to required objects
        m_Terrain = terrain;
        m_Path = GetComponent<ExtendedBezierPath> ();

        //Make the path deviation parameters
        m_DeviationValues = (deviationValues == null) ? new PathDeviation() : deviationValues;

        //Path is before the terrain
        transform.position = Vector3.zero;
        // The path starts at z row 0 and bends through half depth to the mesh center, on the
        // center column.
        Coord2 meshCenter = m_Terrain.MeshCenter;

        //Generate path points
        Coord2 terrainStart = meshCenter, terrainMiddle = meshCenter;
        terrainMiddle.y = 0;
        terrainStart.y /= 2;
        List<Vector3> terrainPathCoordinates = new List<Vector3>();
        terrainPathCoordinates.Add (m_Terrain.GetMeshVertexPosition( terrainMiddle));
        terrainPathCoordinates.Add (m_Terrain.GetMeshVertexPosition (terrainStart));
        terrainPathCoordinates.Add (m_Terrain.GetMeshVertexPosition (meshCenter));

        m_Path.GenerateInitialPath (terrainPathCoordinates[0], terrainPathCoordinates[1], terrainPathCoordinates[2]);
        m_Path.PreCalculatePoints ();
        FrameUpdateVariables.UpdatePathPoints (m_Path.PathWorldPoints, m_Path.Length);
        FrameUpdateVariables.ConsolidatePathModifiers ();

        // Reset ratios
        FrameUpdateVariables.CurrentPathRatio = 1f;
        m_CurrentGenerationRatio = 1f;
        return FrameUpdateVariables.PathPoints[FrameUpdateVariables.PathPoints.Count - 1];
    }


    /// <summary>
    /// Moves along the path, using <see cref="FrameUpdateVariables.CurrentPathRatio"/>.
    /// </summary>
    public void MoveAlongPath () {
        FrameUpdateVariables.SetFrameMovement ();
    }

    /// <summary>
    /// Extends the path if time spent on it is big enough.
    /// </summary>
    /// <returns><c>true</c>, if the path was extended, <c>false</c> otherwise.</returns>
    public bool ExtendPath () {
        if (FrameUpdateVariables.CurrentPathRatio >= EXTEND_PATH_THRESHOLD) {
            return ModifyPath ();
        }
        return false;
    }

    /// <summary>
    /// Post initialization, called when the player's position is ready to be used.
    /// </summary>
    public void PostInitialize () {
        ModifyPath ();
    }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="PathGenerator"/>.
    /// </summary>
    /// <returns>A <see cref="System.String"/> that represents the current <see cref="PathGenerator"/>.</returns>
    public override string ToString () {
        int p = FrameUpdateVariables.PathPoints.Count;
        string toString = string.Empty;
        for (int i = 0; i < p; ++i) {
            toString = toString + (i + 1).ToString("D3") + ". " + FrameUpdateVariables.PathPoints[i].ToString ();
            toString = toString + " - " + FrameUpdateVariables.PathLaneHeights[i][0].ToString ("F2");
            toString = toString + " / " + FrameUpdateVariables.PathLaneHeights[i][1].ToString ("F2");
            toString = toString + " / " + FrameUpdateVariables.PathLaneHeights[i][2].ToString ("F2") + "\n";
        }
        return toString;
    }

    /// <summary>
    /// Random.Range with ints leaves out the top value; the +1 makes both bounds possible, so a
    /// maximum of 2 gives -2 to 2.
    /// </summary>
    private Coord2 GenerateDeviation () {
        Coord2 deviation = new Coord2 ();
        deviation.x = UnityEngine.Random.Range (-m_DeviationValues.MaxHorizontalDeviation, m_DeviationValues.MaxHorizontalDeviation + 1);
        deviation.y = UnityEngine.Random.Range (m_DeviationValues.MinForwardDeviation, m_DeviationValues.MaxForwardDeviation + 1);
        return deviation;
    }

    /// <summary>
    /// Extends the path.
    /// </summary>
    private bool ModifyPath () {
        bool pathModified = false;
        //There are two paths: the one on which the player is on, and the one before which is longer
        float actualPathLength = m_Path.Length;
        float pathLengthRatioReached = actualPathLength * FrameUpdateVariables.CurrentPathRatio;

        //Get generation ratio
        float pathLengthGenerationRatioReached = actualPathLength * m_CurrentGenerationRatio;

        //If we reach past the start of the path (clean up the path)
        if (m_Path.Points[3].z < m_Terrain.GetMeshVertexPosition (Coord2.zero).z) {
            m_Path.RemoveOldestPoint ();
            //Update ratios and parameters to avoid any glitches
            pathLengthRatioReached -= (actualPathLength - m_Path.Length);
            pathLengthGenerationRatioReached -= (actualPathLength - m_Path.Length);
            actualPathLength = m_Path.Length;
            pathModified = true;
        }

        //Compute accumulated height normally, using each path's end (once true ratios have been chunked)
        Vector3 generationOffset = Vector3.zero;

        //Elevation, relative to the terrain
        generationOffset.y = FrameUpdateVariables.AccumulatedWorldElevation - m_Terrain.transform.position.y;

        //Get next generation point (the terrain should be tweaked to ensure no error can be thrown from this)
        m_GenerationCoord = m_Terrain.GetClosestTerrainCoordinateAheadOf (m_Path.Points[m_Path.Points.Count - 1], true);
        //Get next generation deviation
        m_GenerationDeviation = GenerateDeviation ();
        //If next generation point is deep enough
        if (m_GenerationCoord.y + m_GenerationDeviation.y < m_Terrain.MeshDepth) {
            //The deviation must be within the range [0;MeshWidth], thus it may need to be inverted
            if ( m_GenerationCoord.x + m_GenerationDeviation.x <= 0 || m_GenerationCoord.x + m_GenerationDeviation.x >= m_Terrain.MeshWidth) {
                m_GenerationDeviation.x *= -1;
            }

            // The simulated copy lets the callback check the extension first, then add the real
            // points through the ExtendPath callback.
            if (m_SimulatedPath && m_OnPathReadyForExtension != null) {
                //Reinstate path; to avoid too many GC Allocations, the path is reinstanciated only when the extension is valid
                m_SimulatedPath.transform.position = Vector3.zero;
                m_SimulatedPath.Points.Clear ();
                m_SimulatedPath.Points.AddRange (m_Path.Points);

                //Extend simulation
                m_SimulatedPath.Extend (m_Terrain.GetMeshVertexPosition (m_GenerationCoord + m_GenerationDeviation) + generationOffset);
                m_SimulatedPath.PreCalculatePoints ();
                // The ratio given is the item-generation progress as a share of the simulated
                // path's length.
                m_OnPathReadyForExtension (m_SimulatedPath, pathLengthGenerationRatioReached / m_SimulatedPath.Length, ExtendPath);
            } else {
                //No simulation available, extend the path directly
                m_Path.Extend (m_Terrain.GetMeshVertexPosition (m_GenerationCoord + m_GenerationDeviation));
            }
            pathModified = true;
        }

        //Finally, update all the information if the path has been modified (otherwise reduces the garbage generation)
        if (pathModified) {
            //Update ratios
            FrameUpdateVariables.CurrentPathRatio = pathLengthRatioReached / m_Path.Length;
            m_CurrentGenerationRatio = pathLengthGenerationRatioReached / m_Path.Length;
            //Pre-Compute path points
            m_Path.PreCalculatePoints ();
            //Update FrameChangeVariables lane elevation modifiers
            FrameUpdateVariables.UpdatePathPoints (m_Path.PathWorldPoints, m_Path.Length);
            //Generate path items along the modified path
            GeneratePathItems (pathLengthGenerationRatioReached);

            FrameUpdateVariables.ConsolidatePathModifiers ();

            //Keep on modifying the path until it is enough
            ModifyPath ();
        }

        return pathModified;
    }

    /// <summary>
    /// Extends the path using control points from the simulated path. This is a callback for <see cref="PathGenerator.OnPathReadyForExtension"/>.
    /// </summary>
    /// <param name="forceTangentsToZero">Whether or not the bezier tangents should be forced to null values.</param>
    void ExtendPath (Vector3 controlPoint, bool forceTangentsToZero) {
        m_Path.Extend (controlPoint, forceTangentsToZero);
    }

    /// <summary>
    /// Updates the lane position nodes and path lane nodes. NOTE: computationally intensive for no reason, could be modified to reduce time consumption.
    /// </summary>
    void UpdateLaneNodes () {
        m_PathLaneNodes.Clear ();
        for (int i = 0; i < 3; ++i) {
            m_PathLaneNodes.Add (new List<Vector3> ());
        }

        Vector3 point = Vector3.zero;
        Vector3 nodeMovement = Vector3.zero;
        for (int i = 0; i < FrameUpdateVariables.PathPoints.Count; ++i ) {
            point = FrameUpdateVariables.PathPoints [i];

            nodeMovement.x = -(LINE_WIDTH * 0.65f);
            nodeMovement.y = FrameUpdateVariables.TotalLaneHeights [i] [0];
            m_PathLaneNodes[0].Add (point + nodeMovement + PathMeshGenerator.DEFAULT_POSITION_OFFSET);

            nodeMovement.x = 0f;
            nodeMovement.y = FrameUpdateVariables.TotalLaneHeights[i][1];
            m_PathLaneNodes[1].Add (point + nodeMovement + PathMeshGenerator.DEFAULT_POSITION_OFFSET);

            nodeMovement.x = LINE_WIDTH * 0.65f;
            nodeMovement.y = FrameUpdateVariables.TotalLaneHeights[i][2];
            m_PathLaneNodes[2].Add (point + nodeMovement + PathMeshGenerator.DEFAULT_POSITION_OFFSET);
        }
    }

    /// <summary>
    /// Generates path items along the path, until it has caught up with the pre generated ratio of the path (that is used to store already generated points).
    /// </summary>
    /// <param name="pathToGenerateOn">The path length this function should reach before returning to its base state.</param>
    void GeneratePathItems (float pathToGenerateOn)
    {
        if (m_OnItemGenerationPointReached == null) {
            return;
        }

        // With 3 units between items and 30 units of new path, 10 items are expected.
        int expectedItemCount = Mathf.RoundToInt ((m_Path.Length - pathToGenerateOn) / PATH_ITEM_SEPARATION);
        // The ratio step is the spacing divided by the current length, so a 60-long path gives a
        // step of 0.05.
        m_CurrentGenerationRatio = m_Path.IncrementToPathRatio ((PATH_ITEM_SEPARATION / m_Path.Length), expectedItemCount, m_OnItemGenerationPointReached, m_CurrentGenerationRatio, 1f);

        if (m_OnPathItemGenerationDone != null) {
            m_OnPathItemGenerationDone ();
        }
    }
}
