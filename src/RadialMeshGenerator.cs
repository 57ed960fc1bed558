using System.Collections.Generic;
using UnityEngine;

[ RequireComponent( typeof( MeshFilter ) ) ]
[ RequireComponent( typeof( MeshRenderer ) ) ]
public class RadialMeshGenerator : MonoBehaviour {
    /// <summary>
    /// Fewer than 3 rim vertices cannot enclose an area.
    /// </summary>
    private const int MIN_PRECISION = 3;
    private const int MAX_PRECISION = 720;

    // Mesh Generation
    public string m_MeshName = "Mesh";
    [ Range( MIN_PRECISION, MAX_PRECISION ) ]
    public int m_Precision = MIN_PRECISION;

    // Shared mesh data
    protected Vector3[] m_Vertices;
    protected Vector2[] m_UVs;
    protected List<int> m_Triangles;

    // Mesh objects
    private MeshFilter m_MeshFilter;

    // --- PRIVATE PROCEDURES ---
    private void Awake() {
        CreateMesh();
    }

    /// <summary>Generate the mesh at construction.</summary>
    protected void CreateMesh() {
        // Clamp all conditions
        int precision = Mathf.Max( MIN_PRECISION, m_Precision );

        // Generate some values
        float degreeStep = 360f / precision;

        // Setup arrays
        m_Vertices = new Vector3[ precision + 1 ];
        m_UVs = new Vector2[ precision + 1 ];
        m_Triangles = new List<int>();

        // Construct mesh
        m_Vertices[ 0 ] = Vector3.zero;
        m_UVs[ 0 ] = Vector2.zero;

        for ( int vertex = 1; vertex <= precision; vertex++ ) {
            float radians = vertex * degreeStep * Mathf.Deg2Rad;

            // Form vertices
            m_Vertices[ vertex ] = new Vector3( Mathf.Cos( radians ), 0f, Mathf.Sin( radians ) );
            // All rim vertices share UV (0, 1) and the centre has (0, 0), so U is always 0 and V
            // runs radially from 0 at the centre to 1 at the rim.
            m_UVs[ vertex ] = new Vector2( 0f, 1f );

            // Form polygons
            // First vertex (center) always placed
            m_Triangles.Add( 0 );

            // Last vertex wraps around to first vertex
            if ( vertex == precision ) {
                m_Triangles.Add( 1 );
            } else {
                m_Triangles.Add( vertex + 1 );
            }

            // Always place the current vertex
            m_Triangles.Add( vertex );
        }

        // Setup output mesh
        Mesh sharedMesh = new Mesh();
        sharedMesh.name = m_MeshName;
        sharedMesh.vertices = m_Vertices;
        sharedMesh.uv = m_UVs;
        sharedMesh.triangles = m_Triangles.ToArray();
        sharedMesh.RecalculateNormals();

        m_MeshFilter = GetComponent<MeshFilter>();
        m_MeshFilter.sharedMesh = sharedMesh;
    }
}
