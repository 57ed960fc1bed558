/*
 * Builds and drives the armour meshes on a character. EditorSetup finds, for each armour of the
 * character, the first ArmourGroup with a matching enhancement. It then creates a
 * CharacterArmourMesh from that group's mesh names for the armour's body part and saves both the
 * mesh and the distinct GameObjects of its renderers in serialized lists. At runtime Initialize
 * prepares each armour mesh, and ToggleArmours hides every stored mesh before each armour mesh
 * refreshes against the equipped list, on start and on each data update. FadeArmours runs one
 * coroutine at a time, moving a shared fade ratio between 0 and 1.
 */
using UnityEngine;
using System.Collections.Generic;
using TelraTia.Extensions;

public class CharacterArmour : CharacterComponent {
    private const string CHARACTER_ROOT_TRANSFORM = "Root";
    private const string SHADER_PROPERTY_UNIFY_RATIO = "_UnifyRatio";

    /// <summary>
    /// Handle of the running fade, or null when no fade is running. FadeArmours stops it before
    /// starting another.
    /// </summary>
    private TelraTia.Extensions.StoppableCoroutine m_FadingCoroutine;

    [SerializeField]
    private CharacterArmourDependencies m_CharacterArmourDependencies;

    [SerializeField]
    private List<ArmourGroup> m_ArmourGroups = new List<ArmourGroup>();

    [SerializeField, HideInInspector]
    private List<CharacterArmourMesh> m_Armours = new List<CharacterArmourMesh>();

    [SerializeField, HideInInspector]
    private List<GameObject> m_AllArmourMeshes = new List<GameObject>();

    /// <summary>
    /// Fade ratio from 0 to 1, starting at 1, which is fully shown. It is kept between fades, so a
    /// reversed fade continues from where the last one stopped. Example: a fade-out stopped at 0.4,
    /// followed by a fade-in at speed 2, reaches 1 in 0.3 seconds.
    /// </summary>
    private float m_CurrentFadeRatio = 1f;

    [System.Serializable]
    private class ArmourGroup {
        [SerializeField]
        private eArmourId.eEnhancement m_Enhancement;

        /// <summary>
        /// Built lazily and holds the serialized lists themselves, not copies.
        /// </summary>
        Dictionary<eBodyPartId, List<string>> m_Associations;

        [Header("Armour Mesh Names")]
        [SerializeField] private List<string> m_HeadMeshes = new List<string>();
        [SerializeField] private List<string> m_BodyMeshes = new List<string>();
        [SerializeField] private List<string> m_LegMeshes = new List<string>();

        //------------------------------------------------------------
        public bool IsArmourGroupForEnhancement(eArmourId.eEnhancement enhancement) {
            return m_Enhancement == enhancement;
        }

        //------------------------------------------------------------
        public List<string> GetMeshNamesForBodyPart(eBodyPartId bodyPart) {
            PopulateAssociations();

            if ( m_Associations.ContainsKey( bodyPart ) ) {
                return m_Associations[ bodyPart ];
            }

            // A body part with no mapping gets a new empty list on each call.
            return new List<string>();
        }

        //------------------------------------------------------------
        void PopulateAssociations() {
            if (m_Associations == null) {
                // Only HEAD, BODY and LEGS are mapped.
                m_Associations = new Dictionary<eBodyPartId, List<string>>();

                m_Associations.Add(eBodyPartId.HEAD, m_HeadMeshes);
                m_Associations.Add(eBodyPartId.BODY, m_BodyMeshes);
                m_Associations.Add(eBodyPartId.LEGS, m_LegMeshes);
            }
        }
    }

	//------------------------------------------------------------
	protected override void OnDestroy() {
        base.OnDestroy();

        for (int i = 0; i < m_Armours.Count; ++i) {
            m_Armours[i].Clean();
        }
    }

    //------------------------------------------------------------
    public override void Initialize(eCharacterId characterId, CharacterData characterData) {
        base.Initialize(characterId, characterData);

        // Each body part's material slot starts as null and is passed by ref. Whatever the first
        // armour mesh for a part leaves in the slot is handed to every later armour mesh of that
        // part.
        Dictionary<eBodyPartId, Material> armourMaterials = new Dictionary<eBodyPartId, Material>();

        eBodyPartId bodyPartId;
        for (int i = 0; i < m_Armours.Count; ++i) {
            bodyPartId = m_Armours[i].BodyPartId;

            if (!armourMaterials.ContainsKey(bodyPartId)) {
                armourMaterials.Add(bodyPartId, null);
            }

            Material armourMaterial = armourMaterials[bodyPartId];
            m_Armours[i].Initialize(ref armourMaterial);
            armourMaterials[bodyPartId] = armourMaterial;
        }

        // Applies the equipped state at once instead of waiting for a data update.
        ToggleArmours();
    }

	//------------------------------------------------------------
	public override void EditorSetup(eCharacterId characterId) {
        base.EditorSetup(characterId);

        Transform characterRoot = null;
        JalriZa.Extensions.TransformExtensions.FindTransformContainingName(CHARACTER_ROOT_TRANSFORM, transform.parent, ref characterRoot, true, false );

        List<Renderer> characterMeshes = new List<Renderer>();
        if ( characterRoot != null ) {
            Renderer renderer = null;
            // Collects only direct children of the root that have a Renderer.
            for (int i = 0; i < characterRoot.childCount; ++i)
            {
                renderer = characterRoot.GetChild(i).GetComponent<Renderer>();
                if (renderer != null)
                {
                    characterMeshes.Add(renderer);
                }
            }
        }

        List<eArmourId> armoursForCharacter = eArmourId.GetCharacterArmours(characterId);
        CharacterArmourMesh armourMesh = null;
        foreach ( eArmourId armourId in armoursForCharacter ) {
            armourMesh = null;
            eArmourId.eEnhancement enhancement = eArmourId.GetArmourEnhancement(armourId);

            for (int i = 0; i < m_ArmourGroups.Count; ++i) {
                // One-based group index, zero-padded to two digits: index 0 gives "01" and index 9
                // gives "10". It is computed for every group, but only the matching group's value
                // is used.
                string enhancementLevel = (i+1).ToString("D2");
                // The first matching group wins. An armour whose enhancement matches no group gets
                // no mesh.
                if ( m_ArmourGroups[i].IsArmourGroupForEnhancement(enhancement) ) {
                    eBodyPartId bodyPart = eArmourId.GetBodyPart(armourId);
                    armourMesh = new CharacterArmourMesh(enhancementLevel, armourId, m_ArmourGroups[i].GetMeshNamesForBodyPart(bodyPart), characterMeshes);
                    m_Armours.Add(armourMesh);
                   
                    // Each GameObject is added only once, even when several armours list the same
                    // renderer.
                    foreach ( Renderer renderer in armourMesh.Renderers ) {
                        if ( !m_AllArmourMeshes.Contains(renderer.gameObject) ) {
                            m_AllArmourMeshes.Add(renderer.gameObject);
                        }
                    }
                    break;
                }
            }
            

        }
    }

	//------------------------------------------------------------
	public void FadeArmours(bool isFadingIn, float fadeSpeed, bool toggleDependentMeshes = false) {
         
        // Stopping the earlier fade keeps m_CurrentFadeRatio where it was.
        if (m_FadingCoroutine != null) {
            m_FadingCoroutine.Stop();
        }

        if (isFadingIn)
        {
            m_FadingCoroutine = this.StartStoppableCoroutine(FadeArmoursIn(fadeSpeed, toggleDependentMeshes), true);
        }
        else {
            m_FadingCoroutine = this.StartStoppableCoroutine(FadeArmoursOut(fadeSpeed, toggleDependentMeshes), true);
        }
    }

	//------------------------------------------------------------
	protected override void OnDataUpdated() {
        base.OnDataUpdated();

        ToggleArmours();
    }

	//------------------------------------------------------------
	// Helper methods
	//------------------------------------------------------------
	void ToggleArmours() {
        // Everything is hidden first, and each armour mesh's Refresh then decides what shows for
        // the equipped list.
        for (int i = 0; i < m_AllArmourMeshes.Count; ++i) {
            m_AllArmourMeshes[i].SetActive(false);
        }

        for (int i = 0; i < m_Armours.Count; ++i) {
            m_Armours[i].Refresh(m_CharacterData.EquippedArmours);
        }
    }

    //------------------------------------------------------------
    System.Collections.IEnumerator FadeArmoursIn(float fadeSpeed, bool toggleDependentMeshes = false) {
        // The ratio rises by fadeSpeed per second, capped at 1; from 0 at speed 2, this takes 0.5
        // seconds. If the ratio is already 1, the loop is skipped and the steps after it run in
        // the same frame.
        while (m_CurrentFadeRatio < 1f) {
            m_CurrentFadeRatio = Mathf.Min( 1f, m_CurrentFadeRatio + fadeSpeed * Time.deltaTime );

            for (int i = 0; i < m_Armours.Count; ++i) {
                m_Armours[i].UpdateFading( m_CurrentFadeRatio );
            }
            yield return null;
        }

        // After fading in, the dependent meshes are turned off; after fading out, they are turned
        // back on.
        if (m_CharacterArmourDependencies != null && toggleDependentMeshes) {
            m_CharacterArmourDependencies.EnableDependentMeshes(false);
        }

        for (int i = 0; i < m_Armours.Count; ++i) {
            m_Armours[i].OnArmoursShowing();
        }

        // Clears the handle so FadeArmours sees that no fade is running.
        m_FadingCoroutine = null;
    }

	//------------------------------------------------------------
	System.Collections.IEnumerator FadeArmoursOut(float fadeSpeed, bool toggleDependentMeshes = false)
    {
        // Each armour mesh is prepared for fading before the first ratio step.
        for (int i = 0; i < m_Armours.Count; ++i) {
            m_Armours[i].InitializeFading();
        }

        // If the ratio is already 0, no frames pass before the dependent meshes are re-enabled.
        while (m_CurrentFadeRatio > 0f) {
            m_CurrentFadeRatio = Mathf.Max(0f, m_CurrentFadeRatio - fadeSpeed * Time.deltaTime);

            for (int i = 0; i < m_Armours.Count; ++i) {
                m_Armours[i].UpdateFading(m_CurrentFadeRatio);
            }
            yield return null;
        }

        if ( m_CharacterArmourDependencies  != null && toggleDependentMeshes ) {
            m_CharacterArmourDependencies.EnableDependentMeshes(true);
        }

        m_FadingCoroutine = null;
    }

	//------------------------------------------------------------
	System.Collections.IEnumerator UnifyArmorColor(List<Material> materials, float startRatio, float targetRatio, float time) {
        // t advances by deltaTime/time each frame, so the blend takes about time seconds. The
        // first frame writes startRatio, and targetRatio is written exactly after the loop, since
        // the last lerp inside the loop ran with t below 1.
        float t = 0f;
        while (t < 1) {
            for (int i = 0; i < materials.Count; ++i) {
                materials[i].SetFloat(SHADER_PROPERTY_UNIFY_RATIO, Mathf.Lerp(startRatio, targetRatio, t));
            }
            
            yield return null;
            t += Time.deltaTime / time;
        }

        for (int i = 0; i < materials.Count; ++i) {
            materials[i].SetFloat(SHADER_PROPERTY_UNIFY_RATIO, targetRatio);
        }
    }
}
