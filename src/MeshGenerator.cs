/*
 * Builds a flat grid mesh of columns by rows and keeps its vertex, colour, UV and triangle data in
 * arrays that subclasses edit and push back with UpdateMeshFilter. CreateMesh must run first: it
 * sets the grid size, fills the arrays, builds the index and coordinate lookups, fetches the
 * MeshFilter and MeshRenderer, and creates or refills the shared Mesh. The lookups convert between
 * row-major vertex indices and (column, row) coordinates. The terrain helpers find where a world
 * position falls on the grid and blend the heights of the four surrounding vertices. Clean, called
 * from OnDestroy, destroys the mesh and the renderer's material.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>Mesh generator class.</summary>
[ RequireComponent( typeof( MeshFilter ) ) ]
[ RequireComponent( typeof( MeshRenderer ) ) ]
public class MeshGenerator : MonoBehaviour {

    /// <summary>
    /// Colour channels are bytes, so 127 is the midpoint that GetVertexColor treats as zero offset
    /// and 255 is full alpha.
    /// </summary>
    protected const int BYTE = 255;
    protected const int HALF_BYTE = 127;

    /// <summary>
    /// Holds the reciprocal of the transform's lossyScale. It stays Vector3.one until
    /// RefreshScaleFactor is called, and VertexMeshPosition multiplies by it to undo the scale.
    /// </summary>
    private Vector3 m_ScaleFactor = Vector3.one;

    /// <summary>
    /// Mid-grey with full alpha, which encodes a zero offset on every channel.
    /// </summary>
    protected static readonly Color32 DEFAULT_VERTEX_COLOR = new Color32( HALF_BYTE, HALF_BYTE, HALF_BYTE, BYTE );

    // General mesh data
    public string m_MeshName = "Mesh";
    /// <summary>
    /// Subtracted from each grid coordinate in CreateMesh. With a centre of (2,1), the vertex at
    /// column 0, row 0 is placed at x = -2, z = -1.
    /// </summary>
    protected Coord2 m_MeshCenter = Coord2.zero;

    // Shared mesh data
    protected Vector3[] m_Vertices;
    /// <summary>
    /// These arrays run parallel to m_Vertices and are indexed by the same row-major vertex index,
    /// so all of them have NbCols * NbRows entries.
    /// </summary>
    protected Color32[] m_Colours;
    /// <summary>
    /// Each coordinate runs from 0 to 1 across the grid.
    /// </summary>
    protected Vector2[] m_UVs;
    /// <summary>
    /// Starts as a copy of m_UVs and is pushed again by UpdateMeshFilter, so subclasses can change
    /// it after creation.
    /// </summary>
    protected Vector2[] m_UVs2;
    /// <summary>
    /// Holds six indices per grid cell.
    /// </summary>
    protected List<int> m_Triangles;

    // Parameters
    protected bool m_Is2D;
    /// <summary>
    /// Defaults to 1 so the index maths has a non-zero divisor before CreateMesh runs.
    /// </summary>
    private int m_NbCols = 1;
    protected  int NbCols { get { return m_NbCols; } }
    private int m_NbRows = 1;
    protected int NbRows { get { return m_NbRows; } }

    /// <summary>
    /// Counts grid cells rather than vertices, so it is one less than the vertex count on each
    /// axis.
    /// </summary>
    public int MeshWidth { get { return m_NbCols - 1; } }
    public int MeshDepth { get { return m_NbRows - 1; } }
    public Coord2 MeshCenter { get { return m_MeshCenter; } }

    protected Vector3 ScaleFactor { get { return m_ScaleFactor; } }

    // Texture Scale
    protected Vector2 m_TextureScale = Vector2.one;
    protected Vector2 m_TextureOffset = Vector2.zero;

    // Mesh objects
    protected Mesh m_SharedMesh;
    
    /// <summary>
    /// Both are assigned only by GetMeshComponents inside CreateMesh. Methods that use m_Renderer
    /// therefore expect CreateMesh to have run.
    /// </summary>
    private MeshFilter m_MeshFilter;
    private MeshRenderer m_Renderer;

    // Create lookups to speed things up
    private Coord2[] m_ToCoord;
    /// <summary>
    /// Caches filled by CreateIndexedCoordinateLookup. m_ToIndex is indexed [column, row], and the
    /// two coordinate arrays are indexed by vertex index.
    /// </summary>
    private Coord2[] m_ToCenteredCoord;
    private int[,] m_ToIndex;

    // --- METHODS --- ---
    /// <summary>Raises the destroy event.</summary>
    protected virtual void OnDestroy() {
        // Destroying the mesh and material here releases the objects this component created or
        // copied when the GameObject goes away.
        Clean();
    }

    /// <summary>Gets the mesh vertex position.</summary>
    /// <returns>The mesh vertex position.</returns>
    /// <param name="vertex">Coordinate.</param>
    public Vector3 GetMeshVertexPosition( Coord2 vertex ) {
        // Gives the position in world space, using only scale and translation.
        return VertexWorldPosition( ToIndex( vertex ) );
    }

    /// <summary>Gets the height at a specified position.</summary>
    /// <returns>The height.</returns>
    /// <param name="position">Position (XZ).</param>
    public float GetMeshVertexHeight( Vector3 position ) {
        // Get mesh position
        float rowIndex = GetTerrainRow( position, 0 );
        // The row is found by searching along column 0. The column is then searched within that
        // row.
        int row = Mathf.FloorToInt( rowIndex );

        // Returns a fractional index. For example, 2.25 means a quarter of the way from column 2
        // to column 3.
        float colIndex = GetTerrainCol( position, row );
        int col = Mathf.FloorToInt( colIndex );

        // Get vertices to check this position ( XYXY ) layout
        int bl = ToIndex( new Coord2( col, row ) );
        // In row-major order, the vertex to the right is at +1 and the vertex one row up is at
        // +NbCols.
        int br = bl + 1;
        int tl = bl + NbCols;
        int tr = tl + 1;

        // Apply weighted summation based on distance from all 4 vertices
        Vector3 positionBL = m_Vertices[ bl ];
        Vector3 positionBR = m_Vertices[ br ];
        Vector3 positionTL = m_Vertices[ tl ];
        Vector3 positionTR = m_Vertices[ tr ];

        // The fractional part of each index is the interpolation weight inside the cell.
        float u = colIndex % 1f;
        float v = rowIndex % 1f;

        // Bilinear blend. For u = 0.25 and v = 0.5, the weights are BL 0.375, BR 0.125, TL 0.375
        // and TR 0.125, which sum to 1.
        position.y = positionBL.y * ( 1f - u ) * ( 1f - v ) +
                     positionBR.y * ( u ) * ( 1f - v ) +
                     positionTL.y * ( 1f - u ) * ( v ) +
                     positionTR.y * ( u ) * ( v );

        // The blended mesh-space height is shifted by the object's world y.
        return position.y + transform.position.y;
    }

    /// <summary>Clean this instance.</summary>
    public virtual void Clean() {

        // Destroy the shared mesh object.
        if ( m_SharedMesh != null ) {
            // The shared mesh was created by CreateMesh, so this component owns it and destroys
            // it.
            Destroy( m_SharedMesh );
            m_SharedMesh = null;
        }

        // The material is destroyed too, since AssignMaterial() can install a per-instance copy.
        CleanMaterial();
    }

    /// <summary>Cleans the material.</summary>
    public virtual void CleanMaterial() {
        // Destroys whatever material the renderer currently shares. Callers should only have a
        // material that this object owns assigned here.
        if ( m_Renderer.sharedMaterial != null ) {
            Destroy( m_Renderer.sharedMaterial );
            m_Renderer.sharedMaterial = null;
        }
    }

    /// <summary>Create the mesh object.</summary>
    /// <param name="nbCols">Nb cols.</param>
    /// <param name="nbRows">Nb rows.</param>
    /// <param name="isDynamic">Is dynamic.</param>
    protected void CreateMesh( int nbCols, int nbRows, bool isDynamic = true ) {
        // Set parameters
        m_NbCols = nbCols;
        m_NbRows = nbRows;

        // Center on X:0, Z:0
        // Generate the mesh
        int vertexCount = m_NbCols * m_NbRows;

        // The arrays are reallocated on every call, so a new grid size fully replaces the old
        // data.
        m_Vertices = new Vector3[ vertexCount ];
        m_Colours = new Color32[ vertexCount ];
        m_UVs = new Vector2[ vertexCount ];
        m_UVs2 = new Vector2[ vertexCount ];
        m_Triangles = new List<int>();

        Vector3 vertexPosition = Vector3.zero;

        // Generate the mesh
        for ( int row = 0; row < m_NbRows; row++ ) {
            for ( int col = 0; col < m_NbCols; col++ ) {

                // Generate 
                int vertexIndex = row * m_NbCols + col;
                // Grid position offset by the centre: column maps to x and row maps to z.
                vertexPosition.x = col - m_MeshCenter.x;
                vertexPosition.z = row - m_MeshCenter.y;

                // Moves the row value from z to y and flattens z.
                if ( m_Is2D ) {
                    vertexPosition.y = vertexPosition.z;
                    vertexPosition.z = 0f;
                }

                m_Vertices[ vertexIndex ] = vertexPosition;
                m_Colours[ vertexIndex ] = DEFAULT_VERTEX_COLOR;
                // Normalised by the last column and row index, so the far edge gets exactly 1.
                m_UVs[ vertexIndex ] = new Vector2( (float) col / (float) ( m_NbCols - 1 ), (float) row / (float) ( m_NbRows - 1 ) );
                m_UVs2[ vertexIndex ] = m_UVs[ vertexIndex ];

                // A quad is emitted from each vertex except those in the last column or last row,
                // since each quad needs the vertex to the right and the one above.
                if ( col < m_NbCols - 1 && row < m_NbRows - 1 ) {
                    // Tri 1, Tri 2
                    // ( X )( X )( X ) m_NbCols - 3, m_NbCols - 2, m_NbCols - 1, +m_NbRows
                    // ( X )( X )( X ) 2, 5, 8, 11
                    // ( X )( X )( X ) 1, 4, 7, 10
                    // ( X )( X )( X ) 0, 3, 6, 9
                    int upperIndex = ( row + 1 ) * m_NbCols + col;

                    // Tri 1
                    m_Triangles.Add( vertexIndex );
                    m_Triangles.Add( upperIndex + 1 );
                    m_Triangles.Add( vertexIndex + 1 );

                    // Tri 2
                    m_Triangles.Add( vertexIndex );
                    m_Triangles.Add( upperIndex );
                    m_Triangles.Add( upperIndex + 1 );
                }
            }
        }

        // Must run after the arrays and grid size are set, because it sizes the lookups from them.
        CreateIndexedCoordinateLookup();

        // Create Unity Mesh Components
        GetMeshComponents();

        // Setup Mesh
        if ( m_SharedMesh == null ) {
            m_SharedMesh = new Mesh();
            m_MeshFilter.sharedMesh = m_SharedMesh;
        } else {
            m_SharedMesh.Clear();
        }

        m_SharedMesh.name = m_MeshName;
        m_SharedMesh.vertices = m_Vertices;
        m_SharedMesh.colors32 = m_Colours;
        m_SharedMesh.uv = m_UVs;
        m_SharedMesh.uv2 = m_UVs2;
        m_SharedMesh.triangles = m_Triangles.ToArray();
        // Normals are computed once here. UpdateMeshFilter recomputes only the bounds.
        m_SharedMesh.RecalculateNormals();

        if ( isDynamic ) {
            // Marks the mesh for frequent updates, matching the per-vertex pushes done in
            // UpdateMeshFilter.
            m_SharedMesh.MarkDynamic();
        }
    }

    /// <summary>Duplicate the current material.</summary>
    public void AssignMaterial() {
        // Instantiate copies the renderer's current material, so texture edits made later affect
        // only this object. CleanMaterial later destroys that copy.
        AssignMaterial( Instantiate( m_Renderer.sharedMaterial ) as Material );
    }

    /// <summary>Assigns the material.</summary>
    /// <param name="material">Material.</param>
    public void AssignMaterial( Material material ) {
        // Assign Material 
        m_Renderer.sharedMaterial = material;
        // Caches the main texture's scale and offset so subclasses can change them and write them
        // back with UpdateTextureScale and UpdateTextureOffset.
        m_TextureScale = m_Renderer.sharedMaterial.GetTextureScale( "_MainTex" );
        m_TextureOffset = m_Renderer.sharedMaterial.GetTextureOffset( "_MainTex" );
    }

    /// <summary>Updates the texture scale.</summary>
    protected void UpdateTextureScale() {
        if ( m_Renderer.sharedMaterial != null ) {
            m_Renderer.sharedMaterial.SetTextureScale( "_MainTex", m_TextureScale );
        }
    }

    /// <summary>Updates the texture offset.</summary>
    protected void UpdateTextureOffset() {
        if ( m_Renderer.sharedMaterial != null ) {
            m_Renderer.sharedMaterial.SetTextureOffset( "_MainTex", m_TextureOffset );
        }
    }

    /// <summary>Update the mesh filter with the new mesh values applied.</summary>
    protected virtual void UpdateMeshFilter() {
        // Pushes only the data meant to change after creation. Triangles and the first UV set keep
        // the values from CreateMesh.
        m_SharedMesh.vertices = m_Vertices;
        m_SharedMesh.uv2 = m_UVs2;
        m_SharedMesh.colors32 = m_Colours;
        // Passing false keeps the mesh data readable on the CPU, so the arrays can be pushed again
        // later.
        m_SharedMesh.UploadMeshData( false );
        // Bounds are refreshed because the vertex positions may have moved.
        m_SharedMesh.RecalculateBounds();
    }

    protected void RefreshScaleFactor() {
        // Call this after the transform's scale changes. A zero scale component produces an
        // infinite factor.
        m_ScaleFactor = new Vector3( 1f / transform.lossyScale.x, 1f / transform.lossyScale.y, 1f / transform.lossyScale.z );
    }

    // --- UTILITIES --- --- ---
    protected int ToIndex( Coord2 vertex, bool forceCalculate = false ) {
        // Check lookup
        if ( m_ToIndex != null && !forceCalculate ) {
            // The lookup is read without wrapping, so the coordinate must already lie inside the
            // grid.
            return m_ToIndex[ vertex.x, vertex.y ];
        }

        // Clamp X and Y to be within row range
        vertex.x = Coord2.Modulo( vertex.x, m_NbCols );
        vertex.y = Coord2.Modulo( vertex.y, m_NbRows );

        // Row-major index. With NbCols = 4, the coordinate (1, 2) maps to 2 * 4 + 1 = 9.
        return ( vertex.y * m_NbCols + vertex.x );
    }

    protected Coord2 ToCoord( int index, bool forceCalculate = false ) {
        // Check lookup
        if ( m_ToCoord != null && !forceCalculate ) {
            // The lookup is read without wrapping, so the index must be within the vertex count.
            return m_ToCoord[ index ];
        }

        // Clamp X and Y to be within row range
        index = Coord2.Modulo( index, m_Vertices.Length );

        // Inverse of ToIndex. With NbCols = 4, index 9 gives column 9 % 4 = 1 and row floor(9 / 4)
        // = 2.
        return new Coord2( index % m_NbCols, Mathf.FloorToInt( (float) index / (float) m_NbCols ) );
    }

    protected Coord2 ToCenteredCoord( int index, bool forceCalculate = false ) {
        // Check lookup
        if ( m_ToCenteredCoord != null && !forceCalculate ) {
            return m_ToCenteredCoord[ index ];
        }

        // Forces the computed coordinate, then subtracts the centre so the coordinate matches the
        // vertex placement in CreateMesh.
        return ToCoord( index, true ) - m_MeshCenter;
    }

    protected Vector3 VertexWorldPosition( int index ) {
        return VertexWorldPosition( m_Vertices[ index ] );
    }

    protected Vector3 VertexWorldPosition( Vector3 meshPosition ) {
        // Applies scale and translation only. Rotation is not applied.
        return Vector3.Scale( meshPosition, transform.lossyScale ) + transform.position;
    }

    protected Vector3 VertexMeshPosition( Vector3 worldPosition ) {
        // Inverse of VertexWorldPosition, using the cached reciprocal scale from
        // RefreshScaleFactor.
        return Vector3.Scale( worldPosition - transform.position, m_ScaleFactor );
    }

    protected Color32 GetVertexColor( Vector3 vertexChannels, float vertexOffset ) {
        Color32 vertexColour = DEFAULT_VERTEX_COLOR;

        if ( vertexChannels.x > 0f ) {
            // Maps the offset as a fraction of the channel range to a byte. An offset of 0.5 with
            // a range of 2 gives 0.25, then 127 * 0.25 + 127 = 158.75, stored as 158.
            vertexColour.r = (byte) ( HALF_BYTE * Mathf.Clamp( vertexOffset / vertexChannels.x, -1f, 1f ) + HALF_BYTE );
        }
        // Channels whose range is not positive keep the default 127. Alpha always stays 255.
        if ( vertexChannels.y > 0f ) {
            vertexColour.g = (byte) ( HALF_BYTE * Mathf.Clamp( vertexOffset / vertexChannels.y, -1f, 1f ) + HALF_BYTE );
        }
        if ( vertexChannels.z > 0f ) {
            vertexColour.b = (byte) ( HALF_BYTE * Mathf.Clamp( vertexOffset / vertexChannels.z, -1f, 1f ) + HALF_BYTE );
        }

        return vertexColour;
    }

    // --- PRIVATE PROCEDURES ---
    private void GetMeshComponents() {
        // Both components are guaranteed by the RequireComponent attributes on the class.
        m_MeshFilter = GetComponent<MeshFilter>();
        m_Renderer = GetComponent<MeshRenderer>();
    }

    private void CreateIndexedCoordinateLookup() {
        // Create XY & Z lookup
        m_ToIndex = new int[ m_NbCols, m_NbRows ];

        for ( int y = 0; y < m_NbRows; y++ ) {
            for ( int x = 0; x < m_NbCols; x++ ) {
                // forceCalculate is needed because m_ToIndex has just been allocated and is
                // non-null. Without it, ToIndex would read the zero-filled lookup instead of
                // computing the index.
                m_ToIndex[ x, y ] = ToIndex( new Coord2( x, y ), true );
            }
        }

        // Create reverse lookup
        m_ToCoord = new Coord2[ m_Vertices.Length ];
        // The loop below fills both reverse lookups. ToCoord and ToCenteredCoord are called with
        // forceCalculate for the same reason as above.
        m_ToCenteredCoord = new Coord2[ m_Vertices.Length ];

        for ( int vertexIndex = 0; vertexIndex < m_Vertices.Length; vertexIndex++ ) {
            m_ToCoord[ vertexIndex ] = ToCoord( vertexIndex, true );
            m_ToCenteredCoord[ vertexIndex ] = ToCenteredCoord( vertexIndex, true );
        }
    }

    // --- TERRAIN FUNCTIONS ---
    // Determine bounds
    private float GetTerrainCol( Vector3 target, int rowIndex ) {
        Vector3 previous = Vector3.zero;
        Vector3 current = Vector3.zero;

        // The search starts at column 0 of the given row, in world space.
        previous = VertexWorldPosition( ToIndex( new Coord2( 0, rowIndex ) ) );

        for ( int col = 1; col < NbCols; col++ ) {
            current = VertexWorldPosition( ToIndex( new Coord2( col, rowIndex ) ) );

            // Stops at the first vertex whose x lies past the target and interpolates between it
            // and the previous vertex. With previous x = 2, current x = 4 and target x = 3, column
            // 2 gives 1 + 0.5 = 1.5.
            if ( current.x > target.x ) {
                return col - 1f + Mathf.Abs( target.x - previous.x ) / Mathf.Abs( current.x - previous.x );
            }

            previous = current;
        }

        // Returns 0 when no vertex in the row lies past the target x.
        return 0f;
    }

    private float GetTerrainRow( Vector3 target, int colIndex ) {
        Vector3 previous = Vector3.zero;
        Vector3 current = Vector3.zero;

        // Same search as GetTerrainCol, but along one column using z.
        previous = VertexWorldPosition( ToIndex( new Coord2( colIndex, 0 ) ) );

        for ( int row = 1; row < NbRows; row++ ) {
            current = VertexWorldPosition( ToIndex( new Coord2( colIndex, row ) ) );

            if ( current.z > target.z ) {
                return row - 1f + Mathf.Abs( target.z - previous.z ) / Mathf.Abs( current.z - previous.z );
            }

            previous = current;
        }

        // Returns 0 when no vertex in the column lies past the target z.
        return 0f;
    }
}
