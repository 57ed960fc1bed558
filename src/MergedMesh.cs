using UnityEngine;

/// <summary>
/// An object drawing one mesh combined from several, with one material.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class MergedMesh : MonoBehaviour
{
    private Mesh m_Mesh;
    private MeshRenderer m_Renderer;

    /// <summary>
    /// The combined mesh, made on first use.
    /// </summary>
    public Mesh Mesh
    {
        get
        {
            if (m_Mesh == null)
            {
                m_Mesh = new Mesh();
                m_Mesh.name = name;
                m_Mesh.MarkDynamic();
                GetComponent<MeshFilter>().sharedMesh = m_Mesh;
            }

            return m_Mesh;
        }
    }

    public void SetMaterial(Material material)
    {
        if (m_Renderer == null)
        {
            m_Renderer = GetComponent<MeshRenderer>();
        }

        m_Renderer.sharedMaterial = material;
    }

    /// <summary>
    /// Empties the mesh so it can be combined again.
    /// </summary>
    public virtual void Reset()
    {
        if (m_Mesh != null)
        {
            m_Mesh.Clear();
        }
    }

    /// <summary>
    /// Destroys the mesh.
    /// </summary>
    public virtual void Clean()
    {
        if (m_Mesh != null)
        {
            Destroy(m_Mesh);
            m_Mesh = null;
        }
    }

    protected virtual void OnDestroy()
    {
        Clean();
    }
}
