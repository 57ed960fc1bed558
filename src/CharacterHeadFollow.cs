/*
 * Turns a neck bone toward a target each frame after animation, blending in while following is on
 * and blending back out after it is switched off. Initialize fetches two cameras.
 * SetFollowTransform supplies a target and EnableHeadFollowing switches following on or off.
 * LateUpdate then calls MoveHead while a target and a neck are set. Optionally the target is
 * re-projected from the main or GUI camera's view into the character camera's view, so a point
 * seen on screen becomes a point in front of the character.
 */
using UnityEngine;
using JalriZa.Extensions;

public class CharacterHeadFollow : CharacterComponent
{
    public enum eHeadMovementState
    {
        FOLLOWING,
        NOT_FOLLOWING
    }

    // Info
    public Transform    m_NeckAnchor;
    protected Transform m_LookAt;
    protected Camera    m_CharacterCamera;
    protected Camera    m_MainCamera;

    // Data
    private   Vector3 lookAt                     = Vector3.zero;
    private   Vector3 m_LastLookAtPosition       = Vector3.zero;
    private   float   m_LerpValue                = 0f;
    private   Vector3 m_LookAtDirection          = Vector3.zero;
    /// <summary>
    /// A negative value means not yet measured; MoveHead computes it once on first use.
    /// </summary>
    protected float   m_Distance                 = -1f;
    private   Ray     m_Ray;
    private   Vector3 m_CrossProduct             = Vector3.zero;
    private   Vector3 m_FinalUp                  = Vector3.zero;
    private   Vector3 m_FinalForward             = Vector3.zero;
    private   eHeadMovementState m_CurrrentHeadState = eHeadMovementState.NOT_FOLLOWING;


    [Header("Follow Values")]
    [SerializeField]
    protected bool  m_ConvertFollowTransform    = true;
    [SerializeField]
    protected float m_DisctanceInFrontOfCharacter  = 1f;
    [SerializeField]
    protected float m_FollowSnapSpeed           = 5f;
    [SerializeField]
    protected float m_UnFollowSnapSpeed         = 10f;

    [Header("Camera")]
    [SerializeField]
    protected string    m_CharacterCameraName   = "PerspectiveStableCamera";
    [SerializeField]
    protected bool      m_UseGuiCamera          = true;

    // Update is called once per frame
    public void LateUpdate ()
    {
        // Skips work only once following is off and the blend has fully decayed, so the head
        // finishes easing back after being released.
        if (m_CurrrentHeadState == eHeadMovementState.NOT_FOLLOWING && m_LerpValue <= 0f)
        {
            return;
        }
        if (m_LookAt != null && m_NeckAnchor != null)
        {
            MoveHead();
        }
    }

    public override void Initialize(eCharacterId characterId, CharacterData characterData)
    {
        // Go grab references
        m_CharacterCamera = CameraManager.Instance[m_CharacterCameraName];
        // Both cameras are looked up before base initialization; MoveHead skips the re-projection
        // if either one is missing.
        m_MainCamera = m_UseGuiCamera ? CameraManager.Instance.GUICamera : CameraManager.Instance.MainCamera;
        base.Initialize(characterId, characterData);
    }

    public void SetFollowTransform(Transform transform)
    {
        m_LookAt = transform;
    }

    public void EnableHeadFollowing(bool enable)
    {
        m_CurrrentHeadState = enable ? eHeadMovementState.FOLLOWING : eHeadMovementState.NOT_FOLLOWING;
    }

    protected void MoveHead()
    {
        // find angle
        if (m_Distance < 0f)
        {
            // For example, a camera 5 units from the neck with the default offset of 1 gives 4,
            // the depth along the character camera's ray where targets are placed.
            m_Distance = Vector3.Distance(m_CharacterCamera.transform.position, m_NeckAnchor.transform.position) - m_DisctanceInFrontOfCharacter;
        }

        lookAt = m_CurrrentHeadState == eHeadMovementState.FOLLOWING ? m_LookAt.position : m_LastLookAtPosition;
        if (m_ConvertFollowTransform && m_CharacterCamera != null && m_MainCamera != null)
        {
            // Maps the target to main-camera viewport coordinates and casts a ray through the same
            // viewport point from the character camera. This uses the live target position in
            // either state and replaces the choice above.
            m_Ray = m_CharacterCamera.ViewportPointToRay(m_MainCamera.WorldToViewportPoint(m_LookAt.position));
            lookAt = m_Ray.GetPoint(m_Distance);
        }
        
        // Calculate direciton to new point
        m_LookAtDirection = (lookAt - m_NeckAnchor.position).normalized;

        // Get cross product
        m_CrossProduct = Vector3.Cross(m_LookAtDirection, Vector3.up);

        // increase or decrease the lerp value
        if (m_CurrrentHeadState == eHeadMovementState.FOLLOWING)
        {
            // At the default speed of 5 and 60 frames per second, the blend rises about 0.083 per
            // frame and reaches 1 in about 0.2 seconds. Releasing at the default speed of 10 takes
            // about 0.1 seconds.
            m_LerpValue += (Time.deltaTime * m_FollowSnapSpeed);
        }
        else
        {
            m_LerpValue -= (Time.deltaTime * m_UnFollowSnapSpeed);
        }
        m_LerpValue = Mathf.Clamp01(m_LerpValue);

        // SLERP our directions
        m_FinalUp = Vector3.Slerp(m_NeckAnchor.up, m_LookAtDirection, m_LerpValue);
        m_FinalForward = Vector3.Slerp(m_NeckAnchor.forward, m_CrossProduct, m_LerpValue);

        // rotate
        m_NeckAnchor.LookAt(m_NeckAnchor.position + m_FinalForward, m_FinalUp);

        // Stored every frame so that once following stops, the last target position is used.
        m_LastLookAtPosition = m_LookAt.transform.position;
    }
}
