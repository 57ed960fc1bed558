using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A character's hair effect which follows a touch point's position
/// </summary>
public class CharacterHairGroomingEffect : MonoBehaviour
{

    #region Constants

    // Depth on the z axis towards the camera
    private const float DEFAULT_TOUCH_DEPTH = 0.2f;

    // Depth to follow the "ground" line
    private const float DEFAULT_Z_OFFSET = 0.5f;

    // Character specific touch depths
    private static readonly Dictionary<eCharacterId, float[]> CHARACTER_CONTACT_PT_OFFSETS = new Dictionary<eCharacterId, float[]>()
    {
        { eCharacterId.CRIMSON, new float[2] { 0f, 0.35f } },
        { eCharacterId.MAPLE, new float[2] { DEFAULT_TOUCH_DEPTH, DEFAULT_TOUCH_DEPTH } },
        { eCharacterId.OAKHEART, new float[2] { 0f, DEFAULT_TOUCH_DEPTH } },
        { eCharacterId.ORCHID, new float[2] { 0f, 0.4f } },
        { eCharacterId.ROSE, new float[2] { 0.5f, 0.4f } },
        { eCharacterId.STAR_FLOWER, new float[2] { 0f, -0.1f } },
        { eCharacterId.THORN, new float[2] { -0.3f, DEFAULT_TOUCH_DEPTH } },
    };

    // Character's bones to check against
    private static readonly string[] BONES = new string[]
    {
        "Bip001 Tail",
        "Bip001 Spine2",
        "Bip001 Neck",
        "Bip001 Neck1",
        "Bip001 Head"
    };

    #endregion

    // Vector used for temp calculations
    private Vector3 m_TempVector = Vector3.zero;

    private Transform m_TouchPt = null;
    private Transform m_FollowPt = null;

    private List<Transform> m_Bones = null;
    private Transform m_ClosestBone = null;
    private float m_ClosestDistance = 0f;
    private float m_ZOffset = DEFAULT_Z_OFFSET;
    private float m_TouchDepth = DEFAULT_TOUCH_DEPTH;

    private Vector3 m_FollowPosition = Vector3.zero;

    /// <summary>
    /// Character specific touch depths
    /// </summary>
    public float TouchDepth
    {
        get { return m_TouchDepth; }
    }

    private List<Transform> Bones
    {
        get
        {
            // Only should do this once
            if (m_Bones == null)
            {
                m_Bones = new List<Transform>();
                FindBones( transform, new List<string>( BONES ) );
            }

            return m_Bones;
        }
    }

    private void Update()
    {
        // Iterate through all the bones to find the closest one
        FindClosestTransform();

        // Set follow point position
        if( m_ClosestBone != null )
        {
            SetFollowPosition( m_ClosestBone, m_TouchPt.position );
            
            // Set follow point value - add the offset based on the way in which the z value is calculated
            m_FollowPosition.z += m_ZOffset * ( m_FollowPosition.z - m_TouchPt.position.z );
            m_FollowPt.position = m_FollowPosition;
        }
    }

    public void Initialize( eCharacterId characterId, Transform touchPosition, Transform contactPoint )
    {
        m_TouchPt = touchPosition;
        m_FollowPt = contactPoint;

        // Set the character specific data
        if ( CHARACTER_CONTACT_PT_OFFSETS.ContainsKey( characterId ) )
        {
            // Index 0 is the touch depth and index 1 the z offset; characters not listed keep the
            // defaults.
            m_TouchDepth = CHARACTER_CONTACT_PT_OFFSETS[ characterId ][ 0 ];
            m_ZOffset = CHARACTER_CONTACT_PT_OFFSETS[ characterId ][ 1 ];
        }
    }

    private void FindBones( Transform parent, List<string> boneNames )
    {
        // Removing each matched name means only the first transform with that name is kept.
        if (boneNames.Remove(parent.name))
        {
            m_Bones.Add(parent);
        }

        foreach( Transform child in parent )
        {
            FindBones( child, boneNames );
        }
    }

    private void FindClosestTransform()
    {
        m_ClosestBone = null;
        float dist = 0f;
        
        for ( int i = 0; i < Bones.Count; i++ )
        {
            // Calculate the distance between the object and the touch pt, ignore z values
            m_TempVector = Bones[i].position - m_TouchPt.position;
            // z is zeroed so the bone choice uses screen-plane distance only.
            m_TempVector.z = 0f;
            dist = m_TempVector.sqrMagnitude;

            // Save the transform if it is the closest seen thus far
            if (m_ClosestBone == null || dist < m_ClosestDistance)
            {
                m_ClosestBone = Bones[i];
                m_ClosestDistance = dist;
            }
        }
    }

    private Vector3 n = Vector3.zero;
    private Vector3 p = Vector3.zero;
    private void SetFollowPosition( Transform bone, Vector3 target )
    {
        // Calculate the normal to the plane
        n = bone.forward;
        // Forces the normal's x to be negative whatever way the bone faces, which keeps the
        // plane's tilt consistent.
        n.x = -Mathf.Abs( n.x );

        // compute the scalar product:
        // any point on the plane will obey this equation:

        // n.x*x + n.y*y + n.z*z + d = 0
        // where d = - (n.x*p.x + n.y*p.y + n.z*p.z)

        // Compute d as part of the right side of the equation:
        // n.x*x + n.y*y + n.z*z = -d

        p = bone.transform.position;
        float dotProduct = (n.x * p.x) + (n.y * p.y) + (n.z * p.z);
        
        // Solves the plane equation for z at the touch's x and y: the follow point lies on the
        // bone's plane and keeps the touch's x and y.
        float d = dotProduct - (n.x * target.x) - (n.y * target.y);

        // Divide by the z value of the normal; a plane parallel to z keeps the bone's depth
        d = Mathf.Approximately( n.z, 0f ) ? p.z : d / n.z;
        
        // set the final position
        m_FollowPosition = target;
        m_FollowPosition.z = d;
    }
}
