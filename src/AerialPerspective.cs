/*
 * Copies the current scene fog colour onto this object's material each time OnFogUpdate is called.
 */
using UnityEngine;

public class AerialPerspective : MonoBehaviour
{
    private Material m_Material;

    void Awake()
    {
        m_Material = GetComponent<Renderer>().material;
    }

    void OnDestroy()
    {
        m_Material = null;
    }

    public void OnFogUpdate()
    {
        m_Material.color = RenderSettings.fogColor;
    }
}
