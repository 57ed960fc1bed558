// Stand-in for Unity's Mesh, MeshFilter and CombineInstance (the engine is not rebuilt): vertex data, bounds and combining really work.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum PrimitiveType { Quad = 5 }

    public sealed class Mesh : Object
    {
        // Arrays are never changed in place (getters and setters copy, as Unity's do), so clones never share writes.
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector2[] m_Uv = new Vector2[0];
        private Vector2[] m_Uv2 = new Vector2[0];
        private Color[] m_Colors = new Color[0];
        private int[] m_Triangles = new int[0];
        private Bounds m_Bounds;

        public Mesh()
        {
        }

        public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); } }
        public Vector2[] uv { get { return Copy(m_Uv); } set { m_Uv = Copy(value); } }
        public Vector2[] uv2 { get { return Copy(m_Uv2); } set { m_Uv2 = Copy(value); } }

        public Color32[] colors32
        {
            get
            {
                Color32[] result = new Color32[m_Colors.Length];
                for (int i = 0; i < result.Length; i++) result[i] = m_Colors[i];
                return result;
            }
            set
            {
                Color[] result = new Color[value == null ? 0 : value.Length];
                for (int i = 0; i < result.Length; i++) result[i] = value[i];
                m_Colors = result;
            }
        }

        // As in Unity, assigning triangles recalculates the bounds.
        public int[] triangles { get { return Copy(m_Triangles); } set { m_Triangles = Copy(value); RecalculateBounds(); } }

        public int vertexCount { get { return m_Vertices.Length; } }
        public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }
        public bool isReadable { get; private set; } = true;

        public void SetColors(List<Color> inColors) { m_Colors = inColors.ToArray(); }

        /// <summary>
        /// keepVertexLayout is ignored here, unlike Unity, which uses it to decide whether the
        /// vertex attribute layout survives the clear; this stub always drops every array and
        /// resets the bounds.
        /// </summary>
        public void Clear(bool keepVertexLayout = true)
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_Uv = new Vector2[0];
            m_Uv2 = new Vector2[0];
            m_Colors = new Color[0];
            m_Triangles = new int[0];
            m_Bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            Bounds b = new Bounds();
            if (m_Vertices.Length > 0)
            {
                Vector3 min = m_Vertices[0];
                Vector3 max = m_Vertices[0];
                for (int i = 1; i < m_Vertices.Length; i++)
                {
                    Vector3 v = m_Vertices[i];
                    min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
                    max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
                }
                b.center = (min + max) * 0.5f;
                b.size = max - min;
            }
            m_Bounds = b;
        }

        // Area-weighted face normals summed per vertex.
        public void RecalculateNormals()
        {
            Vector3[] normals = new Vector3[m_Vertices.Length];
            for (int t = 0; t + 2 < m_Triangles.Length; t += 3)
            {
                int a = m_Triangles[t], b = m_Triangles[t + 1], c = m_Triangles[t + 2];
                Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                normals[a] = normals[a] + face;
                normals[b] = normals[b] + face;
                normals[c] = normals[c] + face;
            }
            for (int i = 0; i < normals.Length; i++) normals[i] = normals[i].normalized;
            m_Normals = normals;
        }

        /// <summary>
        /// An empty body in this stub; in Unity this only sets a hint that the mesh will be updated
        /// often.
        /// </summary>
        public void MarkDynamic()
        {
        }

        public void UploadMeshData(bool markNoLongerReadable)
        {
            // Unity uploads the data to the GPU here and, when markNoLongerReadable is true, frees
            // the CPU copy so that later reads of vertices fail; this stub only clears isReadable,
            // and every array stays readable.
            if (markNoLongerReadable) isReadable = false;
        }

        // Concatenates the meshes into this one (a single triangle list), moved by their matrices.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true, bool hasLightmapData = false)
        {
            // mergeSubMeshes and hasLightmapData are ignored here, so the result is always one
            // triangle list; in Unity, mergeSubMeshes false gives one submesh per instance, and
            // hasLightmapData applies lightmap scale and offset to uv2.
            List<Vector3> vertices = new List<Vector3>();
            List<Vector3> normals = new List<Vector3>();
            List<Vector2> uv = new List<Vector2>();
            List<Vector2> uv2 = new List<Vector2>();
            List<Color> colors = new List<Color>();
            List<int> triangles = new List<int>();
            bool anyNormals = false, anyUv = false, anyUv2 = false, anyColors = false;
            foreach (CombineInstance part in combine)
            {
                Mesh mesh = part.mesh;
                if (mesh == null) continue;
                int offset = vertices.Count;
                int count = mesh.m_Vertices.Length;
                for (int i = 0; i < count; i++)
                {
                    Vector3 v = mesh.m_Vertices[i];
                    vertices.Add(useMatrices ? part.transform.MultiplyPoint3x4(v) : v);
                    Vector3 n = i < mesh.m_Normals.Length ? mesh.m_Normals[i] : Vector3.zero;
                    normals.Add(useMatrices ? part.transform.MultiplyVector(n).normalized : n);
                    uv.Add(i < mesh.m_Uv.Length ? mesh.m_Uv[i] : Vector2.zero);
                    uv2.Add(i < mesh.m_Uv2.Length ? mesh.m_Uv2[i] : Vector2.zero);
                    colors.Add(i < mesh.m_Colors.Length ? mesh.m_Colors[i] : Color.white);
                }
                anyNormals |= mesh.m_Normals.Length > 0;
                anyUv |= mesh.m_Uv.Length > 0;
                anyUv2 |= mesh.m_Uv2.Length > 0;
                anyColors |= mesh.m_Colors.Length > 0;
                foreach (int index in mesh.m_Triangles) triangles.Add(index + offset);
            }
            Clear();
            m_Vertices = vertices.ToArray();
            m_Normals = anyNormals ? normals.ToArray() : new Vector3[0];
            m_Uv = anyUv ? uv.ToArray() : new Vector2[0];
            m_Uv2 = anyUv2 ? uv2.ToArray() : new Vector2[0];
            m_Colors = anyColors ? colors.ToArray() : new Color[0];
            m_Triangles = triangles.ToArray();
            RecalculateBounds();
        }

        internal Mesh Duplicate()
        {
            Mesh copy = new Mesh();
            copy.name = name + " Instance";
            copy.m_Vertices = m_Vertices;
            copy.m_Normals = m_Normals;
            copy.m_Uv = m_Uv;
            copy.m_Uv2 = m_Uv2;
            copy.m_Colors = m_Colors;
            copy.m_Triangles = m_Triangles;
            copy.m_Bounds = m_Bounds;
            return copy;
        }

        private static T[] Copy<T>(T[] source)
        {
            return source == null ? new T[0] : (T[])source.Clone();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        // The copy that `mesh` made for a filter, keyed by the filter so an Instantiate clone does not inherit it.
        private static readonly ConditionalWeakTable<MeshFilter, Mesh> m_OwnMeshes = new ConditionalWeakTable<MeshFilter, Mesh>();

        public Mesh sharedMesh { get; set; }

        // Reading `mesh` gives this filter its own copy of the shared mesh (a new empty mesh when none).
        public Mesh mesh
        {
            get
            {
                Mesh own;
                if (sharedMesh != null && m_OwnMeshes.TryGetValue(this, out own) && ReferenceEquals(own, sharedMesh))
                {
                    return own;
                }
                Mesh copy = sharedMesh != null ? sharedMesh.Duplicate() : new Mesh();
                sharedMesh = copy;
                m_OwnMeshes.AddOrUpdate(this, copy);
                return copy;
            }
            set
            {
                sharedMesh = value;
                m_OwnMeshes.AddOrUpdate(this, value);
            }
        }
    }
}
