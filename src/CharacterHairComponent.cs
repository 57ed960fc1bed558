/*
 * Applies saved hair-physics settings to the Unity Cloth on the same object. Initialize finds this
 * object's entry in the character's hair data, and Load disables the cloth, then writes per-vertex
 * skinning coefficients and solver parameters. Load also rebuilds the capsule and sphere-pair
 * collider lists on bones found under the parent transform. The two nested structs turn one
 * collider entry into fields and find an existing collider with matching values, so repeated loads
 * reuse components. The parameterless Initialize then records the root bone and re-enables the
 * cloth, and pausing forces damping to 1 until resume restores it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using UnityEngine;
using JalriZa.Extensions;

/// <summary>
/// Unity also runs Start and OnDestroy in the editor, so the PausableComponent is created outside
/// play mode as well.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(Cloth))]
public class CharacterHairComponent : MonoBehaviour, IPausable
{
    /// <summary>
    /// Keys read from one hair object's Hashtable. Coefficients holds one [collisionSphereDistance,
    /// maxDistance] list per cloth vertex, and MaxDistanceModifier scales each maxDistance when
    /// Load is asked to apply it.
    /// </summary>
    public const string ARRAYLIST_ID_COEFFICIENTS = "Coefficients";
    public const string MAX_DISTANCE_MODIFIER = "MaxDistanceModifier";

    /// <summary>
    /// Solver settings are copied onto the matching Cloth properties when present. UseGravity must
    /// be stored as a boolean because it is unboxed directly rather than converted.
    /// </summary>
    public const string HASH_KEY_STRETCHING = "Stretching";
    public const string HASH_KEY_BENDING = "Bending";
    public const string HASH_KEY_DAMPING = "Damping";
    public const string HASH_KEY_WORLD_VELOCITY_SCALE = "WorldVelocityScale";
    public const string HASH_KEY_WORLD_ACCELERATION_SCALE = "WorldAccelerationScale";
    public const string HASH_KEY_USE_GRAVITY = "UseGravity";
    public const string HASH_KEY_FRICTION = "Friction";
    public const string HASH_KEY_COLLISION_MASS_SCALE = "CollisionMassScale";

    /// <summary>
    /// Lists of collider entries, each a Hashtable in the format read by the nested structs'
    /// Deserialize.
    /// </summary>
    public const string ARRAYLIST_ID_CAPSULE_COLLIDERS = "CapsuleColliders";
    public const string ARRAYLIST_ID_SPHERE_COLLIDER_PAIRS = "SphereColliderPairs";

    /// <summary>
    /// One capsule collider entry from the hair data. Numbers are written as invariant-culture
    /// strings and read back through Convert with the invariant culture, so both JSON strings and
    /// JSON numbers are accepted whatever the machine's culture.
    /// </summary>
    [Serializable]
    public struct sCapsuleColliderValues
    {
        /// <summary>
        /// Match tolerance in the collider's local units. It is used as a Euclidean distance for
        /// the center and as an absolute difference for radius and height, so a stored radius of
        /// 0.05 matches 0.0515 (difference 0.0015) but not 0.053.
        /// </summary>
        private const float EPSILON = 0.002f;

        private const string HASH_KEY_BONE = "Bone";
        private const string HASH_KEY_COLLIDER_CENTER = "ColliderCenter";
        private const string HASH_KEY_COLLIDER_RADIUS = "ColliderRadius";
        private const string HASH_KEY_COLLIDER_HEIGHT = "ColliderHeight";
        private const string HASH_KEY_COLLIDER_DIRECTION = "ColliderDirection";

        /// <summary>
        /// Bone name handed to the transform search in PopulateCapsuleColliders. The other fields
        /// mirror CapsuleCollider properties, with direction as Unity's 0, 1, 2 for the X, Y, Z
        /// axes.
        /// </summary>
        public string m_Bone;
        public Vector3 m_ColliderCenter;
        public float m_ColliderRadius;
        public float m_ColliderHeight;
        public int m_Direction;

        /// <summary>
        /// Writes only the fields whose keys are present, so a reused struct keeps earlier values
        /// for absent keys. ColliderCenter must be a list of at least three numbers or numeric
        /// strings.
        /// </summary>
        public void Deserialize(Hashtable hash)
        {
            if (hash.ContainsKey(HASH_KEY_BONE))
            {
                m_Bone = (string) hash[HASH_KEY_BONE];
            }

            if (hash.ContainsKey(HASH_KEY_COLLIDER_CENTER))
            {
                ArrayList center = hash[HASH_KEY_COLLIDER_CENTER] as ArrayList;
                m_ColliderCenter.x = Convert.ToSingle(center[0], CultureInfo.InvariantCulture);
                m_ColliderCenter.y = Convert.ToSingle(center[1], CultureInfo.InvariantCulture);
                m_ColliderCenter.z = Convert.ToSingle(center[2], CultureInfo.InvariantCulture);
            }

            if (hash.ContainsKey(HASH_KEY_COLLIDER_RADIUS))
            {
                m_ColliderRadius = Convert.ToSingle(hash[HASH_KEY_COLLIDER_RADIUS], CultureInfo.InvariantCulture);
            }

            if (hash.ContainsKey(HASH_KEY_COLLIDER_HEIGHT))
            {
                m_ColliderHeight = Convert.ToSingle(hash[HASH_KEY_COLLIDER_HEIGHT], CultureInfo.InvariantCulture);
            }

            if (hash.ContainsKey(HASH_KEY_COLLIDER_DIRECTION))
            {
                m_Direction = Convert.ToInt32(hash[HASH_KEY_COLLIDER_DIRECTION], CultureInfo.InvariantCulture);
            }
        }

        public Hashtable Serialize()
        {
            return new Hashtable
                    {
                        {HASH_KEY_BONE, m_Bone},
                        {HASH_KEY_COLLIDER_CENTER, new ArrayList
                        { m_ColliderCenter.x.ToString(CultureInfo.InvariantCulture), m_ColliderCenter.y.ToString(CultureInfo.InvariantCulture), m_ColliderCenter.z.ToString(CultureInfo.InvariantCulture) }},
                        {HASH_KEY_COLLIDER_RADIUS, m_ColliderRadius.ToString(CultureInfo.InvariantCulture)},
                        {HASH_KEY_COLLIDER_HEIGHT, m_ColliderHeight.ToString(CultureInfo.InvariantCulture)},
                        {HASH_KEY_COLLIDER_DIRECTION, m_Direction.ToString(CultureInfo.InvariantCulture)}
                    };
        }

        /// <summary>
        /// The bone is not compared here. Direction must match exactly, and center, radius and
        /// height must each fall within EPSILON.
        /// </summary>
        public bool IsEqual(CapsuleCollider collider)
        {
            if (collider == null)
            {
                return false;
            }

            return m_Direction == collider.direction && 
                    Vector3.Distance(m_ColliderCenter, collider.center) < EPSILON &&
                    Mathf.Abs(m_ColliderRadius - collider.radius) < EPSILON &&
                    Mathf.Abs(m_ColliderHeight - collider.height) < EPSILON;
        }

        /// <summary>
        /// Scans only the components on the bone's own GameObject, not its children, and returns
        /// the first match or null.
        /// </summary>
        public CapsuleCollider FindMatch(Transform bone)
        {
            foreach (CapsuleCollider existingCollider in bone.GetComponents<CapsuleCollider>())
            {
                if (IsEqual(existingCollider))
                {
                    return existingCollider;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// One pair of sphere colliders, each on its own bone, stored in the same invariant-culture
    /// string format as the capsule entry.
    /// </summary>
    [Serializable]
    public struct sSphereColliderPairValues
    {
        private const float EPSILON = 0.002f;

        private const string HASH_KEY_BONE_01 = "FirstBone";
        private const string HASH_KEY_COLLIDER_CENTER_01 = "FirstColliderCenter";
        private const string HASH_KEY_COLLIDER_RADIUS_01 = "FirstColliderRadius";
        private const string HASH_KEY_BONE_02 = "SecondBone";
        private const string HASH_KEY_COLLIDER_CENTER_02 = "SecondColliderCenter";
        private const string HASH_KEY_COLLIDER_RADIUS_02 = "SecondColliderRadius";

        public string m_Bone01;
        public Vector3 m_ColliderCenter01;
        public float m_ColliderRadius01;
        public string m_Bone02;
        public Vector3 m_ColliderCenter02;
        public float m_ColliderRadius02;
        
        /// <summary>
        /// Follows the same presence rule as the capsule entry: each field is written only when its
        /// key exists, and both centers need three elements.
        /// </summary>
        public void Deserialize(Hashtable hash)
        {
            if (hash.ContainsKey(HASH_KEY_BONE_01))
            {
                m_Bone01 = (string)hash[HASH_KEY_BONE_01];
            }

            if (hash.ContainsKey(HASH_KEY_COLLIDER_CENTER_01))
            {
                ArrayList center = hash[HASH_KEY_COLLIDER_CENTER_01] as ArrayList;
                m_ColliderCenter01.x = Convert.ToSingle(center[0], CultureInfo.InvariantCulture);
                m_ColliderCenter01.y = Convert.ToSingle(center[1], CultureInfo.InvariantCulture);
                m_ColliderCenter01.z = Convert.ToSingle(center[2], CultureInfo.InvariantCulture);
            }

            if (hash.ContainsKey(HASH_KEY_COLLIDER_RADIUS_01))
            {
                m_ColliderRadius01 = Convert.ToSingle(hash[HASH_KEY_COLLIDER_RADIUS_01], CultureInfo.InvariantCulture);
            }

            if (hash.ContainsKey(HASH_KEY_BONE_02))
            {
                m_Bone02 = (string)hash[HASH_KEY_BONE_02];
            }

            if (hash.ContainsKey(HASH_KEY_COLLIDER_CENTER_02))
            {
                ArrayList center = hash[HASH_KEY_COLLIDER_CENTER_02] as ArrayList;
                m_ColliderCenter02.x = Convert.ToSingle(center[0], CultureInfo.InvariantCulture);
                m_ColliderCenter02.y = Convert.ToSingle(center[1], CultureInfo.InvariantCulture);
                m_ColliderCenter02.z = Convert.ToSingle(center[2], CultureInfo.InvariantCulture);
            }

            if (hash.ContainsKey(HASH_KEY_COLLIDER_RADIUS_02))
            {
                m_ColliderRadius02 = Convert.ToSingle(hash[HASH_KEY_COLLIDER_RADIUS_02], CultureInfo.InvariantCulture);
            }
        }

        public Hashtable Serialize()
        {
            return new Hashtable
                    {
                        {HASH_KEY_BONE_01, m_Bone01},
                        {HASH_KEY_COLLIDER_CENTER_01, new ArrayList
                        { m_ColliderCenter01.x.ToString(CultureInfo.InvariantCulture), m_ColliderCenter01.y.ToString(CultureInfo.InvariantCulture), m_ColliderCenter01.z.ToString(CultureInfo.InvariantCulture) }},
                        {HASH_KEY_COLLIDER_RADIUS_01, m_ColliderRadius01.ToString(CultureInfo.InvariantCulture)},
                        {HASH_KEY_BONE_02, m_Bone02},
                        {HASH_KEY_COLLIDER_CENTER_02, new ArrayList
                        { m_ColliderCenter02.x.ToString(CultureInfo.InvariantCulture), m_ColliderCenter02.y.ToString(CultureInfo.InvariantCulture), m_ColliderCenter02.z.ToString(CultureInfo.InvariantCulture) }},
                        {HASH_KEY_COLLIDER_RADIUS_02, m_ColliderRadius02.ToString(CultureInfo.InvariantCulture)}
                    };
        }

        /// <summary>
        /// Chooses which side's expected center and radius to test by matching the name against the
        /// first bone name, then the second. A name matching neither returns false, and when both
        /// names are equal the first side's values win.
        /// </summary>
        public bool IsEqual(SphereCollider collider, string bone)
        {
            if (collider == null)
            {
                return false;
            }

            if (bone.CompareTo(m_Bone01) == 0)
            {
                return Vector3.Distance(m_ColliderCenter01, collider.center) < EPSILON &&
                        Mathf.Abs(m_ColliderRadius01 - collider.radius) < EPSILON;
            }
            else if (bone.CompareTo(m_Bone02) == 0)
            {
                return Vector3.Distance(m_ColliderCenter02, collider.center) < EPSILON &&
                        Mathf.Abs(m_ColliderRadius02 - collider.radius) < EPSILON;
            }

            return false;
        }

        /// <summary>
        /// True when the collider matches either side's values, whichever bone it actually sits on.
        /// </summary>
        public bool IsEqual(SphereCollider collider)
        {
            if (collider == null)
            {
                return false;
            }

            return IsEqual(collider, m_Bone01) || IsEqual(collider, m_Bone02);
        }

        /// <summary>
        /// Works like the capsule search, but accepts a sphere matching either end of the pair.
        /// </summary>
        public SphereCollider FindMatch(Transform bone)
        {
            foreach (SphereCollider existingCollider in bone.GetComponents<SphereCollider>())
            {
                if (IsEqual(existingCollider))
                {
                    return existingCollider;
                }
            }

            return null;
        }

        /// <summary>
        /// Tests each sphere on the bone only against the side named by boneName, so each end
        /// reuses only a sphere with its own center and radius.
        /// </summary>
        public SphereCollider FindMatch(Transform bone, string boneName)
        {
            foreach (SphereCollider existingCollider in bone.GetComponents<SphereCollider>())
            {
                if (IsEqual(existingCollider, boneName))
                {
                    return existingCollider;
                }
            }

            return null;
        }
    }

    public static float CLOTH_SOLVER_FREQUENCY = 120;

    private Cloth m_Cloth;
    /// <summary>
    /// The Cloth is fetched once and cached; RequireComponent keeps one on this object.
    /// </summary>
    public Cloth Cloth
    {
        get
        {
            if (m_Cloth == null)
            {
                m_Cloth = GetComponent<Cloth>();
            }
            return m_Cloth;
        }
    }

    private Transform m_RootBone;
    /// <summary>
    /// Falls back to this object's own transform until the parameterless Initialize records the
    /// skinned mesh's root bone.
    /// </summary>
    public Transform RootBone
    {
        get
        {
            return m_RootBone ?? transform;
        }
    }

    /// <summary>
    /// Created in Start, so it stays null if the object is destroyed before Start runs; the check
    /// in OnDestroy allows for that.
    /// </summary>
    private PausableComponent m_PausableComponent;

    /// <summary>
    /// Damping saved by OnPause for OnResume. It is 0 until the first pause, so a resume without a
    /// pause sets damping to 0.
    /// </summary>
    private float m_DampingOnPause;

    protected void Start()
    {
        m_PausableComponent = new PausableComponent(this);
    }

    protected void OnDestroy()
    {
        if (m_PausableComponent != null)
        {
            m_PausableComponent.Unregister();
        }
    }

    /// <summary>
    /// Saves the damping before overwriting it. ClearTransformMotion drops pending transform
    /// changes so they do not feed the paused simulation, and 1 is the top of the Cloth damping
    /// range.
    /// </summary>
    public void OnPause()
    {
        m_DampingOnPause = this.Cloth.damping;
        this.Cloth.ClearTransformMotion();
        this.Cloth.damping = 1f;

    }

    public void OnResume()
    {
        this.Cloth.damping = m_DampingOnPause;
    }

    /// <summary>
    /// Starts at 1 and persists across loads, since Load overwrites it only when the data has
    /// MaxDistanceModifier; a later load without that key reuses the previous value.
    /// </summary>
    private float m_MaxDistanceModifier = 1f;
    public float MaxDistanceModifier
    {
        get
        {
            return m_MaxDistanceModifier;
        }
        set
        {
            m_MaxDistanceModifier = value;
        }
    }


    private Mesh m_ClothMesh;
    public Mesh ClothMesh
    {
        get
        {
            return m_ClothMesh;
        }
    }


    /// <summary>
    /// Reads the whole character entry, then picks the table keyed by this GameObject's name, so
    /// each hair mesh of a character has its own settings. Returns false, leaving the cloth
    /// untouched, when no such table exists.
    /// </summary>
    public bool Initialize(string characterName, bool applyModifier = true)
    {
        Hashtable hairDatas = CharacterHairManager.LoadImmediate(characterName);

        if (hairDatas.ContainsKey(this.gameObject.name) && (hairDatas[this.gameObject.name] is Hashtable))
        {
            return this.Initialize(characterName, hairDatas[this.gameObject.name] as Hashtable, applyModifier);
        }
        return false;
    }

    /// <summary>
    /// Returns false only for a null table. An empty table still runs Load and returns true, which
    /// disables the cloth and, when a skinned mesh is present, empties both collider lists.
    /// </summary>
    public bool Initialize(string characterName, Hashtable hairData, bool applyModifier = true)
    {
        if (hairData != null)
        {
            Load(hairData, applyModifier);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Call after loading, because within this class only this method turns the Cloth back on after
    /// Load disabled it. Without a SkinnedMeshRenderer the root bone is left as it was.
    /// </summary>
    public bool Initialize()
    {
        var smr = GetComponent<SkinnedMeshRenderer>();
		if (smr != null) {
			this.m_RootBone = smr.rootBone;
		}

        this.Cloth.enabled = true;

        return true;
    }

    /// <summary>
    /// Disables the cloth first and leaves it disabled. Without a SkinnedMeshRenderer holding a
    /// shared mesh it stops there, applying nothing else.
    /// </summary>
    private void Load(Hashtable hairData, bool applyModifier = true)
    {
        this.Cloth.enabled = false;

        int verticesCount = 0;

        SkinnedMeshRenderer skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
        if (skinnedMeshRenderer == null || skinnedMeshRenderer.sharedMesh == null)
        {
            return;
        }

        verticesCount = skinnedMeshRenderer.sharedMesh.vertexCount;
        
        if(hairData.ContainsKey(MAX_DISTANCE_MODIFIER))
        {
            // TryParse writes 0 when the text does not parse, so an unreadable modifier zeroes
            // every maxDistance loaded with the modifier applied.
            float.TryParse(Convert.ToString(hairData[MAX_DISTANCE_MODIFIER], CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out m_MaxDistanceModifier);
        }

        if (hairData.ContainsKey(ARRAYLIST_ID_COEFFICIENTS) && (hairData[ARRAYLIST_ID_COEFFICIENTS] is ArrayList))
        {
            List<ClothSkinningCoefficient> coeffList = new List<ClothSkinningCoefficient>();
            ClothSkinningCoefficient coef;
            ArrayList arrayList = hairData[ARRAYLIST_ID_COEFFICIENTS] as ArrayList;
            // Index i walks the data list, capped at the cloth's vertex count. An entry that is
            // not a list or has fewer than two values is skipped without a placeholder, so each
            // later entry shifts down one vertex.
            for (int i = 0; i < arrayList.Count && i < this.Cloth.vertices.Length; i++)
            {
                if (arrayList[i] is ArrayList)
                {
                    ArrayList coefSet = arrayList[i] as ArrayList;
                    if (coefSet.Count >= 2)
                    {
                        coef = new ClothSkinningCoefficient();
                        coef.collisionSphereDistance = Convert.ToSingle(coefSet[0], CultureInfo.InvariantCulture);
                        // Example: with applyModifier and a modifier of 0.5, the pair [0.1, 0.8]
                        // gives collisionSphereDistance 0.1 and maxDistance 0.4.
                        coef.maxDistance = Convert.ToSingle(coefSet[1], CultureInfo.InvariantCulture) * (applyModifier ? m_MaxDistanceModifier : 1);
                        coeffList.Add(coef);
                    }
                }
            }

            // Replaces the whole coefficient array. Vertices beyond the parsed entries keep their
            // current coefficients.
            ClothSkinningCoefficient[] currentCoefficients = this.Cloth.coefficients;
            for (int i = coeffList.Count; i < currentCoefficients.Length; i++)
            {
                coeffList.Add(currentCoefficients[i]);
            }
            this.Cloth.coefficients = coeffList.ToArray();
        }

        // Each setting below is applied only when its key exists, so absent keys keep the Cloth's
        // current value.
        if (hairData.ContainsKey(HASH_KEY_STRETCHING))
        {
            this.Cloth.stretchingStiffness = Convert.ToSingle(hairData[HASH_KEY_STRETCHING], CultureInfo.InvariantCulture);
        }

        if (hairData.ContainsKey(HASH_KEY_BENDING))
        {
            this.Cloth.bendingStiffness = Convert.ToSingle(hairData[HASH_KEY_BENDING], CultureInfo.InvariantCulture);
        }

        if (hairData.ContainsKey(HASH_KEY_DAMPING))
        {
            this.Cloth.damping = Convert.ToSingle(hairData[HASH_KEY_DAMPING], CultureInfo.InvariantCulture);
        }

        if (hairData.ContainsKey(HASH_KEY_WORLD_VELOCITY_SCALE))
        {
            this.Cloth.worldVelocityScale = Convert.ToSingle(hairData[HASH_KEY_WORLD_VELOCITY_SCALE], CultureInfo.InvariantCulture);
        }

        if (hairData.ContainsKey(HASH_KEY_WORLD_ACCELERATION_SCALE))
        {
            this.Cloth.worldAccelerationScale = Convert.ToSingle(hairData[HASH_KEY_WORLD_ACCELERATION_SCALE], CultureInfo.InvariantCulture);
        }

        if (hairData.ContainsKey(HASH_KEY_USE_GRAVITY))
        {
            this.Cloth.useGravity = (bool)hairData[HASH_KEY_USE_GRAVITY];
        }

        if (hairData.ContainsKey(HASH_KEY_FRICTION))
        {
            this.Cloth.friction = Convert.ToSingle(hairData[HASH_KEY_FRICTION], CultureInfo.InvariantCulture);
        }

        if (hairData.ContainsKey(HASH_KEY_COLLISION_MASS_SCALE))
        {
            this.Cloth.collisionMassScale = Convert.ToSingle(hairData[HASH_KEY_COLLISION_MASS_SCALE], CultureInfo.InvariantCulture);
        }

        // Assigned on every load, so data without collider keys yields empty arrays that drop the
        // previous colliders from the cloth; the components themselves stay on the bones.
        this.Cloth.capsuleColliders = PopulateCapsuleColliders(hairData);
        this.Cloth.sphereColliders = PopulateSpherePairColliders(hairData);
    }

    private CapsuleCollider[] PopulateCapsuleColliders(Hashtable hash)
    {
        List<CapsuleCollider> orderedCollider = new List<CapsuleCollider>();
        // One struct is reused for every entry and Deserialize writes only present keys, so an
        // entry missing a key inherits that field from the previous entry.
        sCapsuleColliderValues values = new sCapsuleColliderValues();

        if (hash.ContainsKey(ARRAYLIST_ID_CAPSULE_COLLIDERS) && (hash[ARRAYLIST_ID_CAPSULE_COLLIDERS] is ArrayList))
        {
            ArrayList capsules = hash[ARRAYLIST_ID_CAPSULE_COLLIDERS] as ArrayList;
            foreach (object capsule in capsules)
            {
                if (capsule is Hashtable)
                {
                    values.Deserialize(capsule as Hashtable);
                    Transform bone = null;
                    // The bone search starts at the parent transform rather than at this object.
                    TransformExtensions.FindTransformContainingName(values.m_Bone, transform.parent, ref bone, false, false);


                    // Entries whose bone is not found are dropped, so the result keeps the data's
                    // order minus those entries.
                    if (bone != null)
                    {
                        CapsuleCollider collider = values.FindMatch(bone);
                        // Reusing a matching collider keeps repeated loads from stacking
                        // duplicates; a new collider gets the stored values.
                        if (collider == null)
                        {
                            collider = bone.gameObject.AddComponent<CapsuleCollider>();
                            collider.center = values.m_ColliderCenter;
                            collider.radius = values.m_ColliderRadius;
                            collider.height = values.m_ColliderHeight;
                            collider.direction = values.m_Direction;
                        }

                        orderedCollider.Add(collider);
                    }
                }
            }
        }

        return orderedCollider.ToArray();
    }

    private ClothSphereColliderPair[] PopulateSpherePairColliders(Hashtable hash)
    {
        List<ClothSphereColliderPair> orderedCollider = new List<ClothSphereColliderPair>();
        // Shared across entries like the capsule struct, with the same carry-over of absent keys.
        sSphereColliderPairValues values = new sSphereColliderPairValues();

        if (hash.ContainsKey(ARRAYLIST_ID_SPHERE_COLLIDER_PAIRS) && (hash[ARRAYLIST_ID_SPHERE_COLLIDER_PAIRS] is ArrayList))
        {
            ArrayList spherePairs = hash[ARRAYLIST_ID_SPHERE_COLLIDER_PAIRS] as ArrayList;
            foreach (object spherePair in spherePairs)
            {
                if (spherePair is Hashtable)
                {
                    values.Deserialize(spherePair as Hashtable);
                    Transform bone01 = null;
                    Transform bone02 = null;
                    TransformExtensions.FindTransformContainingName(values.m_Bone01, transform.parent, ref bone01, false, false);
                    TransformExtensions.FindTransformContainingName(values.m_Bone02, transform.parent, ref bone02, false, false);

                    // A pair is kept only when both bones are found; otherwise neither sphere is
                    // reused or added.
                    if (bone01 != null && bone02 != null)
                    {
                        // Each end is checked against its own side's values, and a new sphere is
                        // added to that bone when nothing matches.
                        SphereCollider collider01 = values.FindMatch(bone01, values.m_Bone01);
                        if (collider01 == null)
                        {
							collider01 = bone01.gameObject.AddComponent<SphereCollider>();
                            collider01.center = values.m_ColliderCenter01;
                            collider01.radius = values.m_ColliderRadius01;
                        }

                        SphereCollider collider02 = values.FindMatch(bone02, values.m_Bone02);
                        if (collider02 == null)
                        {
							collider02 = bone02.gameObject.AddComponent<SphereCollider>();
                            collider02.center = values.m_ColliderCenter02;
                            collider02.radius = values.m_ColliderRadius02;
                        }

                        orderedCollider.Add(new ClothSphereColliderPair(collider01, collider02));
                    }
                }
            }
        }

        return orderedCollider.ToArray();
    }
}
