/*
 * Shows or hides two sets of named meshes depending on whether the character wears matching
 * armour. Initialize looks up the mesh names once and turns them into GameObjects. ToggleMeshes
 * then scans the equipped armour and turns the "when equipped" set on and the "when not equipped"
 * set off, or the reverse. It runs again on every character data update. EnableDependentMeshes
 * lets other code set the second set directly until the next toggle.
 */
using System;
using System.Collections.Generic;
using JalriZa.Extensions;
using UnityEngine;

public class CharacterArmourDependencies : CharacterComponent
{
    [Header("Dependencies")]
    [SerializeField] private List<eArmourId.eEnhancement> m_Enhancements = new List<eArmourId.eEnhancement>();
    [TypeSafeEnum(typeof(eBodyPartId))]
    [SerializeField] private List<string> m_BodyParts = new List<string>();

    [Header("Affected Meshes")]
    [SerializeField] private List<string> m_MeshesWhenEquipped = new List<string>();
    /// <summary>
    /// Not serialized; InitializeMeshTransformLists rebuilds it from the names on each Initialize.
    /// </summary>
    private List<GameObject> m_MeshObjectsWhenEquipped = new List<GameObject>();
    [SerializeField] private List<string> m_MeshesWhenNotEquipped = new List<string>();
    private List<GameObject> m_MeshObjectsWhenNotEquipped = new List<GameObject>();

    public override void Initialize(eCharacterId characterId, CharacterData characterData)
    {
        base.Initialize(characterId, characterData);

        // The object lists must be resolved before ToggleMeshes, which only walks these lists.
        InitializeMeshTransformLists();

        ToggleMeshes();
    }

    /// <summary>
    /// Lets an outside source control the meshes that are shown when no matching armour is equipped.
    /// </summary>
    /// <param name="isEnabled">Is visible.</param>
    public void EnableDependentMeshes(bool isEnabled)
    {
        int index;
        for (index = 0; index < m_MeshObjectsWhenNotEquipped.Count; index++)
        {
            m_MeshObjectsWhenNotEquipped[index].SetActive(isEnabled);
        }
    }

    protected override void OnDataUpdated()
    {
        base.OnDataUpdated();

        ToggleMeshes();
    }

    private void InitializeMeshTransformLists()
    {
        // Clearing first keeps a repeated Initialize from adding the same objects twice.
        m_MeshObjectsWhenEquipped.Clear();
        m_MeshObjectsWhenNotEquipped.Clear();

        Transform meshTransform = null;
        foreach (string mesh in m_MeshesWhenEquipped)
        {
            // The search starts from the parent transform rather than from this component's own
            // object.
            mesh.FindTransformContainingName(transform.parent, ref meshTransform, true, true);
            if (meshTransform != null)
            {
                m_MeshObjectsWhenEquipped.Add(meshTransform.gameObject);
            }
        }

        foreach (string mesh in m_MeshesWhenNotEquipped)
        {
            mesh.FindTransformContainingName(transform.parent, ref meshTransform, true, true);
            if (meshTransform != null)
            {
                m_MeshObjectsWhenNotEquipped.Add(meshTransform.gameObject);
            }
        }
    }

    private void ToggleMeshes()
    {
        bool hasArmourRestrictions = false;
        // Go through all the equipped gears and determine if they match the required id mask.
        // If so, enable the corresponding meshes.
        foreach (eArmourId gearId in m_CharacterData.EquippedArmours)
        {
            eArmourId.eEnhancement gearEnhancement = eArmourId.GetArmourEnhancement(gearId);
            eBodyPartId bodyPart = eArmourId.GetBodyPart(gearId);
            // An armour matches only when both its enhancement and its body part pass. For
            // example, with no enhancements listed and body parts {HEAD}, any head armour matches.
            // One match is enough, hence the break.
            if (m_Enhancements.Count == 0 || m_Enhancements.Contains(gearEnhancement))
            {
                if (m_BodyParts.Count == 0 || m_BodyParts.Contains((string)bodyPart))
                {
                    hasArmourRestrictions = true;
                    break;
                }
            }
        }
        ToggleMeshes(hasArmourRestrictions);
    }

    private void ToggleMeshes(bool isArmourEquipped)
    {
        int index;
        for (index = 0; index < m_MeshObjectsWhenEquipped.Count; index++)
        {
            m_MeshObjectsWhenEquipped[index].SetActive(isArmourEquipped);
        }

        for (index = 0; index < m_MeshObjectsWhenNotEquipped.Count; index++)
        {
            m_MeshObjectsWhenNotEquipped[index].SetActive(!isArmourEquipped);
        }
    }
}
