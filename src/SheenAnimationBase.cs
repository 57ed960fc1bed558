using UnityEngine;

/// <summary>
/// Base class for animations that defines a sheet of transparent light
/// that is meant to move from right to left only at the bottom.
/// 
/// The size should take the size of the scroll parent and its speed should be same
/// as its base speed
/// </summary>
public class SheenAnimationBase : MonoBehaviour {
    
    protected const float SHEEN_BASE_SPEED = 300f;

    /// <summary>
    /// Mesh holding the uv coordinates
    /// </summary>
    [SerializeField]
    protected MeshFilter m_Mesh;

    /// <summary>
    /// Parent that should be animated
    /// </summary>
    [SerializeField]
    protected Transform m_ParentTransform;

    /// <summary>
    /// Starting point for sheen animation
    /// </summary>
    protected Vector3 m_StartAnimationPosition;

    /// <summary>
    /// Ending point for sheen animation
    /// </summary>
    protected Vector3 m_EndAnimationPosition;

    /// <summary>
    /// Starting position of the sheet
    /// </summary>
    protected Vector3 m_CurrentSheetPosition;

    /// <summary>
    /// Defined with of the scroll box
    /// </summary>
    protected float m_MaxWidth;

    /// <summary>
    /// How fast the sheen moves
    /// </summary>
    [SerializeField]
    protected float m_Speed = 1;

    #region MonoBehaviour cycle

    /// <summary>
    /// Setup initial variables
    /// </summary>
    protected virtual void Awake() {

        // Get the width by measuring the coordinates of the max point of the mesh
        m_MaxWidth = Vector2.Distance(m_Mesh.mesh.bounds.max, m_Mesh.transform.position);

        // Get Start and end points
        GetPoints();

        // Starts at the right edge.
        transform.position = m_StartAnimationPosition;
    }

    #endregion

    /// <summary>
    /// Get starting and ending points of the animation
    /// </summary>
    protected void GetPoints() {
        // Save initial position
        m_StartAnimationPosition = m_ParentTransform.position + Vector3.right * m_MaxWidth;
        m_StartAnimationPosition.z = transform.position.z;

        // Save end position
        m_EndAnimationPosition = m_ParentTransform.position + Vector3.left * m_MaxWidth;
        m_EndAnimationPosition.z = transform.position.z;
    }

    /// <summary>
    /// Move the sheen from right to left at the bottom
    /// </summary>
    protected void MoveSheen() {

        // move it like any regular object
        m_CurrentSheetPosition += m_Speed * SHEEN_BASE_SPEED * Time.deltaTime * Vector3.left;
        // y follows the start point so a moving parent carries the sheen along.
        m_CurrentSheetPosition.y = m_StartAnimationPosition.y;
        m_CurrentSheetPosition.z = transform.position.z;
    }

    /// <summary>
    /// Reset Sheen back to the start position
    /// </summary>
    protected void ResetSheen() {
        m_CurrentSheetPosition = m_StartAnimationPosition;
    }
}
