/*
 * Gathers a character's hair and cloth simulation components, hands itself to the tiered
 * optimization helper, and then starts the hair components when movement is wanted. In the editor,
 * EditorSetup reads a per-character hashtable and adds a CharacterHairComponent to each matching
 * skinned mesh. Initialize later finds hair components by searching children, so it picks up only
 * the ones added by then. Subclasses drive the cloth through the protected UpdateMovement overload
 * and extend setup through AdditionalComponentSetup.
 */
using System.Collections;
using System.Collections.Generic;
using JalriZa.Extensions;
using UnityEngine;

public class CharacterHair : MonoBehaviour, ITieredOptimization
{
    private const string CHARACTER_CLONE_TAG = "(Clone)";

    // Cloth data
    [Header("Base Cloth Movement")]
    [SerializeField]
    protected Vector3   m_ExternalAcceleration  = Vector3.zero;
    [SerializeField]
    protected Vector3   m_RandomAcceleration    = Vector3.zero;

    /// <summary>
    /// Filled by Initialize with AddRange, so calling Initialize twice lists each component twice.
    /// </summary>
    protected List<CharacterHairComponent>  m_HairComponents     = new List<CharacterHairComponent>();
    protected List<Cloth>                   m_ClothComponents    = new List<Cloth>();

    public virtual string CharacterName
    {
        // Instantiated copies carry Unity's "(Clone)" suffix, so "Hero(Clone)" yields "Hero" and a
        // clone shares its prefab's name.
        get { return gameObject.name.Replace(CHARACTER_CLONE_TAG, string.Empty); }
    }

    // Initialize
    public virtual void Initialize(bool enableHairMovement)
    {
        m_HairComponents.AddRange(GetComponentsInChildren<CharacterHairComponent>());
        m_ClothComponents.AddRange(GetComponentsInChildren<Cloth>());

        // Runs after both lists are filled, so any tier method called here sees them. If
        // LowEndAndroidOptimization runs, the lists are emptied and the loop below initializes
        // nothing.
        TieredOptimizationHelper.Optimize(this);

        if (enableHairMovement)
        {
            for (int i = 0; i < m_HairComponents.Count; i++)
            {
                m_HairComponents[i].Initialize();
            }
        }
    }

    // Update Movement
    public virtual void UpdateMovement()
    {

    }

    // Editor Setup
    public virtual void EditorSetup()
    {
        // "Setup" is also stripped, so an object named "HeroSetup(Clone)" loads the data for
        // "Hero".
        Hashtable hairHashtable             = CharacterHairManager.LoadImmediate(CharacterName.Replace("Setup", string.Empty));
        Transform tempTransform             = null;
        CharacterHairComponent hairComponent     = null;

        foreach (object hairKey in hairHashtable.Keys)
        {
            // Only nested tables describe a hair piece; any other value in the table is skipped.
            if (hairHashtable[hairKey] is Hashtable)
            {
                // Cleared before each search so the null check below reflects only the current
                // key.
                tempTransform = null;
                TransformExtensions.FindTransformContainingName(hairKey.ToString(), transform, ref tempTransform, true, true);
                if (tempTransform != null)
                {
                    if (tempTransform.GetComponent<SkinnedMeshRenderer>() == null)
                    {
                        continue;
                    }

                    hairComponent = tempTransform.gameObject.AddComponent<CharacterHairComponent>();
                    hairComponent.Initialize(CharacterName, hairHashtable[hairKey] as Hashtable, true);

                    AdditionalComponentSetup(hairComponent);
                }
            }
        }
    }

    protected void UpdateMovement(Vector3 externalAcceleration, Vector3 randomAcceleration)
    {
        for (int i = 0; i < m_HairComponents.Count; i++)
        {
            // Both accelerations are written to every hair component's cloth on each call,
            // overwriting what was set before.
            m_HairComponents[i].Cloth.externalAcceleration = externalAcceleration;
            m_HairComponents[i].Cloth.randomAcceleration = randomAcceleration;
        }
    }

    protected virtual void AdditionalComponentSetup(CharacterHairComponent hairComponent)
    {
    }

    #region ITieredOptimization implementation
    public void LowEndOptimization()
    {
    }

    public void MidEndOptimization()
    {
    }

    public void HighEndOptimization()
    {
    }

    /// <summary>
    /// Destroys the components rather than disabling them, then clears both lists so later loops
    /// such as UpdateMovement never reach the destroyed objects.
    /// </summary>
    public void LowEndAndroidOptimization()
    {
        foreach (CharacterHairComponent hairComponent in m_HairComponents)
        {
            Destroy(hairComponent);
        }
        foreach (Cloth clothComponent in m_ClothComponents)
        {
            Destroy(clothComponent);
        }

        m_HairComponents.Clear();
        m_ClothComponents.Clear();
    }
    #endregion
}
