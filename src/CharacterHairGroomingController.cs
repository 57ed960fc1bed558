/*
 * Adds cloth-hair grooming interaction to a character. Initialize stiffens each hair Cloth, adds a
 * shared contact capsule to its colliders, and builds a VertexParticleHandler for each hair
 * component listed in CHARACTER_HAIR_DEBRIS_COUNT; each handler clones a debris particle system
 * onto randomly chosen cloth vertices. LateUpdate moves the untriggered clones to their vertices
 * every frame. SetEnabled adds or removes the contact capsule and pauses or resumes the debris,
 * Reposition moves the touch point onto a fixed depth plane, and ForceFinish triggers all debris.
 * Initialize must run before SetEnabled, which reads m_HairComponents, and once the low-end
 * Android flag is set the cloth changes, the debris and SetEnabled are all skipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JalriZa.Extensions;

/// <summary>
/// Controls the grooming effects inside the character's hair.
/// 
/// On low-end Android devices the vertex particle handlers and the
/// grooming colliders on the hair are skipped.
/// </summary>
public class CharacterHairGroomingController : MonoBehaviour, ITieredOptimization
{
    private const string GROOMING_ROOT = "Bip001 Pelvis";
    private const float BENDING_STIFFNESS_MODIFIER = 0.5f;

    /// <summary>
    /// Owns the debris clones for one hair Cloth, keyed by the vertex index each one sits on, so no
    /// vertex ever holds more than one clone.
    /// </summary>
    private class VertexParticleHandler
    {
        private Transform m_ParticleAnchor;
        private Cloth m_Cloth;
        private GroomingDebrisTrigger m_OriginalDebris;
        private int m_MaxSystems;
        /// <summary>
        /// Maps vertex index to clone; m_Particles mirrors its values as a list for the indexed
        /// loops below.
        /// </summary>
        private Dictionary<int, GroomingDebrisTrigger> m_VertexParticles = new Dictionary<int, GroomingDebrisTrigger>();
        private List<GroomingDebrisTrigger> m_Particles = new List<GroomingDebrisTrigger>();

        public VertexParticleHandler(CharacterHairComponent hairComponent, GroomingDebrisTrigger originalDebris, int maxSystems, float cleanliness)
        {
            m_ParticleAnchor = hairComponent.RootBone;
            m_Cloth = hairComponent.Cloth;
            m_OriginalDebris = originalDebris;
            m_MaxSystems = maxSystems;

            Initialize(cleanliness);
        }

        #region Pooling
        /// <summary>
        /// Tops the clone count up to floor((1 - cleanliness) * m_MaxSystems), then reinitializes
        /// every clone. With cleanliness 0.25 and m_MaxSystems 8 the target is 6, so with 2 clones
        /// already present, 4 random vertices are tried. A pick that lands on an occupied vertex is
        /// dropped, not retried, so fewer clones than the target can result. A cleanliness of 1 or
        /// more gives no new clones, and existing clones are never removed.
        /// </summary>
        public void Initialize(float cleanliness = 1.0f)
        {
            int particleCount = Mathf.FloorToInt((1.0f - cleanliness) * m_MaxSystems);
            particleCount -= m_VertexParticles.Count;

            int randomIndex = 0;
            GroomingDebrisTrigger newParticle = null;

            for (int i = 0; i < particleCount; i++)
            {
                randomIndex = UnityEngine.Random.Range(0, m_Cloth.vertices.Length);
                if (!m_VertexParticles.ContainsKey(randomIndex))
                {
                    // Set a random seed otherwise they all would be the same!!!
                    m_OriginalDebris.RandomizeSeed();

                    // The seed was changed on the template just before cloning, so the clone is
                    // created with that new seed.
                    newParticle = (GroomingDebrisTrigger)GameObject.Instantiate(m_OriginalDebris);
                    newParticle.transform.parent = m_ParticleAnchor;
                    // Parented to the root bone, the clone starts at the vertex position used as a
                    // local offset from that bone.
                    newParticle.transform.localPosition = m_Cloth.vertices[randomIndex];
                    newParticle.transform.localEulerAngles = Vector3.zero;

                    m_VertexParticles.Add(randomIndex, newParticle);
                }
            }

            // Rebuilt from the dictionary so that every clone, old and new, is re-emitted and
            // paused again by its own Initialize.
            m_Particles.Clear();
            m_Particles.AddRange(m_VertexParticles.Values);
            for (int i = 0; i < m_Particles.Count; i++)
            {
                m_Particles[i].Initialize();
            }
        }

        /// <summary>
        /// Reads the vertex array once per call and moves each clone to its vertex; triggered
        /// clones ignore SetPosition and stay where they were.
        /// </summary>
        public void UpdateParticlePositions()
        {
            Vector3[] vertices = m_Cloth.vertices;

            foreach (KeyValuePair<int, GroomingDebrisTrigger> pair in m_VertexParticles)
            {
                pair.Value.SetPosition(vertices[pair.Key]);
            }
        }

        public void PauseSystems(bool isPaused)
        {
            for (int i = 0; i < m_Particles.Count; i++)
            {
                m_Particles[i].Pause(isPaused);
            }
        }

        /// <summary>
        /// Starts every clone's simulation at full speed; after this the clones no longer follow
        /// vertices or respond to pausing.
        /// </summary>
        public void ForceTrigger()
        {
            for (int i = 0; i < m_Particles.Count; i++)
            {
                m_Particles[i].Trigger();
            }
        }
        #endregion
    }
    

    /// <summary>
    /// Maximum debris clones per hair component, looked up by character and then by the exact
    /// GameObject name of each CharacterHairComponent; characters or names that are not listed get
    /// no debris.
    /// </summary>
    static readonly Dictionary<eCharacterId, Dictionary<string, int>> CHARACTER_HAIR_DEBRIS_COUNT = new Dictionary<eCharacterId, Dictionary<string, int>>
    {
        { eCharacterId.CRIMSON, 
            new Dictionary<string, int>() {
                { "Crimson_Hair", 8 },
                { "Crimson_HairFront", 3 },
                { "Crimson_Tail", 10 }
            }
        },
        { eCharacterId.LILY,
            new Dictionary<string, int>() {
                { "Lilly_Hair", 18 },
                { "Lilly_Tail", 12 }
            }
        },
        { eCharacterId.MAPLE,
            new Dictionary<string, int>() {
                { "Maple_Hair", 10 },
                { "Maple_Tail", 8 }
            }
        },
        { eCharacterId.OAKHEART , 
            new Dictionary<string, int>() {
                { "Oakheart_Tail", 12 }
            }
        },
        { eCharacterId.ORCHID,
            new Dictionary<string, int>() {
                { "Orchid_Hair", 6 },
                { "Orchid_Tail", 10 }
            }
        },
        { eCharacterId.ROSE,
            new Dictionary<string, int>() {
                { "Rose_mane",      24 },
                { "Rose_maneArmor", 24 },
                { "Rose_Tail",      15 }
            }
        },
        { eCharacterId.STAR_FLOWER,
            new Dictionary<string, int>() {
                { "StarFlower_mane", 5 },
                { "StarFlower_Tail", 12 }
            }
        },
        { eCharacterId.THORN,
            new Dictionary<string, int>() {
                { "ThronHair", 3 },
                { "ThornTail", 8 }
            }
        },
        { eCharacterId.VIOLET,
            new Dictionary<string, int>() {
                { "Loft007", 15 },
                { "Violet Tail", 6 }
            }
        },
    };

    // PROPERTIES: ------------------------------------------------------------
    [SerializeField] private Transform m_TouchPoint;
    [SerializeField] private CapsuleCollider m_ContactPoint;
    [SerializeField] private Camera m_CharacterCamera;
    private float m_DefaultTouchDepth = 0; // This get's set in initialize to match where we want the colliders placed.

    private CharacterHairComponent[] m_HairComponents;
    private List<CapsuleCollider> m_Colliders = new List<CapsuleCollider>();

    [Header("Debris Particles")]
    [SerializeField] private GroomingDebrisTrigger m_DebrisParticles;
    [SerializeField] private Collider m_DebrisTrigger;

    [SerializeField] private GameObject prefab;

    private List<VertexParticleHandler> m_VertexParticles = new List<VertexParticleHandler>();
    private List<SkinnedMeshRenderer> m_HairSkinnedMeshes = new List<SkinnedMeshRenderer>();
    /// <summary>
    /// Set only by LowEndAndroidOptimization, and never cleared afterwards.
    /// </summary>
    private bool m_IsLowEndAndroid = false;

    // UNITY METHODS: ---------------------------------------------------------
    void LateUpdate()
    {
        // affect updates based on optimization
        if (!m_IsLowEndAndroid)
        {
            for (int i = 0; i < m_VertexParticles.Count; i++)
            {
                m_VertexParticles[i].UpdateParticlePositions();
            }
        }
    }

    // PUBLIC METHODS: --------------------------------------------------------
    public void Initialize(eCharacterId characterId, float cleanliness)
    {
        // Runs before m_IsLowEndAndroid is read below, so a low-end Android tier reported through
        // LowEndAndroidOptimization during this call already takes effect in this method.
        TieredOptimizationHelper.Optimize(this);
        
        m_HairComponents = GetComponentsInChildren<CharacterHairComponent>();
        
        Transform groomingRoot = null;
        // Searches under this transform for a child whose name contains GROOMING_ROOT;
        // groomingRoot stays null when nothing matches.
        TransformExtensions.FindTransformContainingName(GROOMING_ROOT, transform, ref groomingRoot, true, false);
        // Fallback depth is the touch point's current world z; the grooming effect's TouchDepth
        // replaces it when the root is found.
        m_DefaultTouchDepth = m_TouchPoint.position.z;
        if(groomingRoot != null)
        {
            CharacterHairGroomingEffect groomingEffect = groomingRoot.gameObject.AddComponent<CharacterHairGroomingEffect>();
            groomingEffect.Initialize(characterId, m_TouchPoint, m_ContactPoint.transform);
            m_DefaultTouchDepth = groomingEffect.TouchDepth;
        }
        
        // An unknown character keeps this empty dictionary, so no VertexParticleHandler is built
        // for it.
        Dictionary<string, int> characterHairData = new Dictionary<string, int>();
        if (CHARACTER_HAIR_DEBRIS_COUNT.ContainsKey(characterId))
        {
            characterHairData = CHARACTER_HAIR_DEBRIS_COUNT[characterId];
        }
        if (!m_IsLowEndAndroid)
        {
            for (int i = 0; i < m_HairComponents.Length; i++)
            {
                // Adds 0.5 to bending stiffness and clamps the result into 0..1, so 0.3 becomes
                // 0.8 and 0.7 becomes 1.
                m_HairComponents[i].Cloth.bendingStiffness = Mathf.Clamp01(m_HairComponents[i].Cloth.bendingStiffness + BENDING_STIFFNESS_MODIFIER);
                m_HairComponents[i].Cloth.useContinuousCollision = 0f;
                m_HairComponents[i].Cloth.useVirtualParticles = 0f;

                // IMPORTANT!!!! Unity does not update cloth capsuler colliders,
                // we must reset them to update them.
                m_Colliders.Clear();
                m_Colliders.AddRange(m_HairComponents[i].Cloth.capsuleColliders);
                m_Colliders.Add(m_ContactPoint);

                // ToArray gives each cloth its own array, so clearing m_Colliders for the next
                // component leaves this cloth's colliders unchanged.
                m_HairComponents[i].Cloth.capsuleColliders = m_Colliders.ToArray();

                if (characterHairData.ContainsKey(m_HairComponents[i].name))
                {
                    m_VertexParticles.Add(new VertexParticleHandler(m_HairComponents[i], m_DebrisParticles, characterHairData[m_HairComponents[i].name], cleanliness));
                }
            }
        }


        if(m_DebrisTrigger != null)
        {
            // The debris trigger collider stays off until SetEnabled(true) switches it on.
            m_DebrisTrigger.enabled = false;
        }
    }

    /// <summary>
    /// Adds m_ContactPoint to each cloth's capsule colliders when enabling, never twice, and
    /// removes it when disabling; then it pauses or resumes the debris and sets the debris trigger
    /// collider to match.
    /// </summary>
    public void SetEnabled(bool enable)
    {
        if(m_IsLowEndAndroid)
        {
            return;
        }

        for (int i = 0; i < m_HairComponents.Length; i++)
        {
            // IMPORTANT!!!! Unity does not update cloth capsuler colliders,
            // we must reset them to update them.
            m_Colliders.Clear();
            m_Colliders.AddRange(m_HairComponents[i].Cloth.capsuleColliders);
            // Removes the collider if we aren't interacting.
            if (m_Colliders.Contains(m_ContactPoint))
            {
                if (!enable)
                {
                    m_Colliders.Remove(m_ContactPoint);
                }
            }
            // Adds the collider if we are interacting.
            else
            {
                if (enable)
                {
                    m_Colliders.Add(m_ContactPoint);
                }
            }
            // Assigning a new array is what makes the cloth take the change, per the note above.
            m_HairComponents[i].Cloth.capsuleColliders = m_Colliders.ToArray();
           
        }

        for(int i = 0; i < m_VertexParticles.Count; i++)
        {
            // Triggered particles ignore Pause, so only debris that is still waiting is paused or
            // resumed.
            m_VertexParticles[i].PauseSystems(!enable);
        }

        if (m_DebrisTrigger != null)
        {
            m_DebrisTrigger.enabled = enable;
        }
    }

    /// <summary>
    /// Maps a screen position onto the plane z = m_DefaultTouchDepth. With a depth of 2 and the
    /// camera at z -10, the point is unprojected 12 units from the camera, then z is set exactly to
    /// 2 so the touch point stays on the plane. The distance is measured along z only.
    /// </summary>
    public void Reposition(Vector3 screenPosition)
    {
        screenPosition.z = m_DefaultTouchDepth - m_CharacterCamera.transform.position.z;
        screenPosition = m_CharacterCamera.ScreenToWorldPoint(screenPosition);
        screenPosition.z = m_DefaultTouchDepth;
        m_TouchPoint.position = screenPosition;
    }

    /// <summary>
    /// Triggers every debris clone at once; with no handlers, as on low-end Android, nothing
    /// happens.
    /// </summary>
    public void ForceFinish()
    {
        for(int i = 0; i < m_VertexParticles.Count; i++)
        {
            m_VertexParticles[i].ForceTrigger();
        }
    }

    #region DEBUG
    /// <summary>
    /// A cleanliness of 0 tops each handler up to its full maximum, then re-emits and pauses every
    /// clone.
    /// </summary>
    public void ResetDebug()
    {
        for (int i = 0; i < m_VertexParticles.Count; i++)
        {
            m_VertexParticles[i].Initialize(0f);
        }
    }
    #endregion


    #region Tiered Optimization
    /// <summary>
    /// Only the low-end Android tier changes behaviour here; the other three tiers do nothing.
    /// </summary>
    public void LowEndOptimization() { }
    public void MidEndOptimization() { }
    public void HighEndOptimization() { }

    public void LowEndAndroidOptimization()
    {
        m_IsLowEndAndroid = true;
    }
    #endregion
}
