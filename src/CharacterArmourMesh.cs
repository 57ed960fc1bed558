/*
 * Applies one armour's texture to a group of character renderers that share a single copied
 * material. The constructor keeps the renderers whose names match the given mesh names. Initialize
 * must run next to give them the shared material and build the texture's resource path. Refresh
 * loads the texture and shows the renderers when the armour is equipped, or drops the texture
 * otherwise. The fading methods swap the material's shader and set its fade ratio, and Clean
 * destroys the material and unloads the texture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TelraTia.Extensions;

[Serializable]
public class CharacterArmourMesh
{
    private const string RESOURCE_TEXTURE_PATH = "Textures/CharacterArmour/{0}/{0}ArmourTex_{1}";
    private const string ARMOUR_SHADER_NAME = "TelraTia/Character/Armour";
    private const string ARMOUR_FADE_SHADER_NAME = "TelraTia/Character/Armour Fade";
    private const string ARMOUR_SHADER_TEXTURE_PROPERTY = "_MainTex";
    private const string ARMOUR_SHADER_FADE_RATIO_PROPERTY = "_Ratio";

    [HideInInspector]
    [SerializeField] private string m_Id = string.Empty;
    [HideInInspector]
    [SerializeField] private string m_ArmourId = eArmourId.LILY_EMBER_BODY;
    [HideInInspector]
    [SerializeField] private string m_BodyPartId = eBodyPartId.HEAD;
    [HideInInspector]
    [SerializeField] private List<Renderer> m_Renderers = new List<Renderer>();

    /// <summary>
    /// The one material every renderer of this mesh uses; other meshes can share it through
    /// Initialize's ref argument.
    /// </summary>
    private Material m_SharedMaterial;
    private Texture m_ArmourTexture;
    private string m_ArmourTexturePath = string.Empty;

    public CharacterArmourMesh() {}

    public CharacterArmourMesh(string id, eArmourId armourId, List<string> meshNames, List<Renderer> rootRenderers)
    {
        m_Id = id;
        m_ArmourId = armourId;
        m_BodyPartId = eArmourId.GetBodyPart(m_ArmourId);

        Renderer renderer = null;

        foreach (string meshName in meshNames)
        {
            // Exact, case-sensitive name match; mesh names with no matching renderer are skipped.
            renderer = rootRenderers.Find(x => x.name.CompareTo(meshName) == 0);
            if (renderer != null)
            {
                m_Renderers.Add(renderer);
            }
        }
    }

    public eBodyPartId BodyPartId { get { return m_BodyPartId; } }
    public List<Renderer> Renderers { get { return m_Renderers; } }

    public void Initialize(ref Material armourMaterial)
    {
        // Instantiate our own copy of the material and apply it to our meshes.
        for (int index = 0; index < m_Renderers.Count; index++)
        {
            // Only the first renderer that meets a null material copies its own; after that the
            // same copy goes to every renderer. The ref hands the copy back so the caller can pass
            // it on to further meshes. With no renderers and a null argument, the shared material
            // stays null.
            if (armourMaterial == null)
            {
                armourMaterial = UnityEngine.Object.Instantiate(m_Renderers[index].sharedMaterial);
            }
            m_Renderers[index].sharedMaterial = armourMaterial;
        }
        m_SharedMaterial = armourMaterial;

        string[] idSplit = m_ArmourId.Split(eArmourId.ID_SEPARATOR);
        string armourAssetName = idSplit[0];
        // The last two separator parts of the id are dropped. With four parts the name is part 0
        // and part 1 joined by "_"; with three or fewer it is part 0 alone.
        for (int index = 1; index < idSplit.Length - 2; index++)
        {
            armourAssetName += "_" + idSplit[index];
        }
        armourAssetName = armourAssetName.EnumToAssetName();
        // The asset name fills both {0} slots and the mesh id fills {1}.
        m_ArmourTexturePath = string.Format(RESOURCE_TEXTURE_PATH, armourAssetName, m_Id);
    }

    public void Refresh(List<eArmourId> equippedArmours)
    {
        // The string id is compared as an eArmourId against the equipped list.
        if (equippedArmours.Contains(m_ArmourId))
        {
            // Lazy load our armour texture if we haven't loaded it yet.
            if (m_ArmourTexture == null && !string.IsNullOrEmpty(m_ArmourTexturePath))
            {
                m_ArmourTexture = Resources.Load<Texture>(m_ArmourTexturePath);
            }

            // If loading fails the texture stays null and the renderers are not shown; the load is
            // tried again on the next Refresh.
            if (m_ArmourTexture != null)
            {
                m_SharedMaterial.SetTexture(ARMOUR_SHADER_TEXTURE_PROPERTY, m_ArmourTexture);

                for (int index = 0; index < m_Renderers.Count; index++)
                {
                    m_Renderers[index].gameObject.SetActive(true);
                    m_Renderers[index].sharedMaterial = m_SharedMaterial;
                }
            }
        }
        else
        {
            // If our armour texture was loaded, make sure it's not the texture of our shared material by setting it to null, then
            // release our reference to it.
            if (m_ArmourTexture != null)
            {
                // The material may be shared with another mesh that has since set its own texture,
                // so it is cleared only while it still holds this one.
                if (m_SharedMaterial.GetTexture(ARMOUR_SHADER_TEXTURE_PROPERTY) == m_ArmourTexture)
                {
                    m_SharedMaterial.SetTexture(ARMOUR_SHADER_TEXTURE_PROPERTY, null);
                }
                m_ArmourTexture = null;
            }
        }
    }

    public void InitializeFading()
    {
        // Comparing the name first avoids a Shader.Find and a reassignment when the fade shader is
        // already set.
        if (m_SharedMaterial.shader.name.CompareTo(ARMOUR_FADE_SHADER_NAME) != 0)
        {
            m_SharedMaterial.shader = Shader.Find(ARMOUR_FADE_SHADER_NAME);
        }
    }

    /// <summary>
    /// Sets the ratio on whatever shader the material has; InitializeFading is what switches it to
    /// the fade shader.
    /// </summary>
    public void UpdateFading(float ratio)
    {
        m_SharedMaterial.SetFloat(ARMOUR_SHADER_FADE_RATIO_PROPERTY, ratio);
    }

    public void OnArmoursShowing()
    {
        if (m_SharedMaterial.shader.name.CompareTo(ARMOUR_SHADER_NAME) != 0)
        {
            m_SharedMaterial.shader = Shader.Find(ARMOUR_SHADER_NAME);
        }
    }

    public void Clean()
    {
        if (m_SharedMaterial != null)
        {
            // Destroying the material affects every mesh that received this same instance through
            // Initialize.
            UnityEngine.Object.Destroy(m_SharedMaterial);
            m_SharedMaterial = null;
        }

        if (m_ArmourTexture != null)
        {
            Resources.UnloadAsset(m_ArmourTexture);
            m_ArmourTexture = null;
        }
    }
}
