/*
 * Scrolls m_ScrollingObject along one axis inside the window given by m_ViewBounds. Refresh
 * measures the window and the object's renderer bounds, keeping the object's ends as offsets from
 * its position. It then derives m_Scroll from where the object sits and hands the window's ends to
 * the clip shaders. m_Scroll is the distance scrolled from the top-or-left position and is kept in
 * [0, MaxScroll] by MoveWithDelta, the only code that moves the object. Touches first set
 * m_IsTouching; once a move passes m_DragThreshold pixels, a drag starts and sets m_Velocity,
 * which Update spends with decay after the finger lifts.
 */
using UnityEngine;

/// <summary>
/// A window (m_ViewBounds) onto a longer object (m_ScrollingObject) that the player drags along
/// one axis, vertically top to bottom or horizontally left to right. The object keeps within the
/// window's ends, glides on after a drag, and its renderers are clipped to the window. A drag
/// cancels the presses of the buttons it scrolls.
/// </summary>
public class ScrollableView : MonoBehaviour, ITouchable
{
    #region Public Enums
    public enum eScrollDirection
    {
        VERTICAL,
        HORIZONTAL
    }
    #endregion

    #region Constants
    private const string SHADER_PROPERTY_TOP = "_PositionTop";
    private const string SHADER_PROPERTY_BOTTOM = "_PositionBottom";
    #endregion

    #region Inspector Variables
    public GameObject m_ScrollingObject;

    [SerializeField] protected eScrollDirection m_ScrollDirection = eScrollDirection.VERTICAL;
    [SerializeField] protected Collider m_ViewBounds;
    [SerializeField] protected Shader m_ClipShader;
    [SerializeField] protected Shader m_ClipTextShader;
    [SerializeField] protected TouchHandler.Priority m_TouchPriority = TouchHandler.Priority.Interface6;
    [SerializeField] protected float m_Deceleration = 4f;
    [SerializeField] protected float m_DragThreshold = 10f;
    #endregion

    #region Member Variables
    private TouchableComponent m_TouchableComponent;
    private float m_ObjectTopOrLeftOffset;
    private float m_ObjectBottomOrRightOffset;
    private float m_ViewTopOrLeft;
    private float m_ViewBottomOrRight;
    private float m_Scroll;
    private float m_Velocity;
    private bool m_IsTouching;
    private bool m_IsDragging;
    private Vector2 m_TouchStart;
    private Vector3 m_LastTouchPosition;
    #endregion

    #region Properties
    private bool IsVertical
    {
        get { return m_ScrollDirection == eScrollDirection.VERTICAL; }
    }

    private float MaxScroll
    {
        // Content length minus window length, floored at zero: an object 12 units long in a 5-unit
        // window scrolls up to 7, and one 4 units long in that window gets 0 and cannot scroll.
        get { return Mathf.Max(0f, Mathf.Abs(m_ObjectTopOrLeftOffset - m_ObjectBottomOrRightOffset) - Mathf.Abs(m_ViewTopOrLeft - m_ViewBottomOrRight)); }
    }

    private float ObjectPosition
    {
        get { return IsVertical ? m_ScrollingObject.transform.position.y : m_ScrollingObject.transform.position.x; }
    }

    /// <summary>
    /// Where the object sits when its top (or left) meets the window's.
    /// </summary>
    private float TopOrLeftPosition
    {
        // With the window's top at y 3 and the object's top 1.5 above its position, the object
        // sits at y 1.5.
        get { return m_ViewTopOrLeft - m_ObjectTopOrLeftOffset; }
    }
    #endregion

    #region MonoBehaviour Functions
    protected virtual void Start()
    {
        m_TouchableComponent = new TouchableComponent(this, false);
        m_TouchableComponent.RegisterTouchComponent(m_TouchPriority);
        Refresh();
    }

    protected virtual void OnDestroy()
    {
        if (m_TouchableComponent != null)
        {
            m_TouchableComponent.UnregisterTouchComponent();
            m_TouchableComponent = null;
        }
    }

    protected virtual void Update()
    {
        // The glide runs only after the finger lifts, and stops below 0.01 units per second.
        if (m_IsTouching || Mathf.Abs(m_Velocity) < 0.01f)
        {
            return;
        }

        float scroll = m_Scroll;
        MoveWithDelta(m_Velocity * Time.deltaTime);
        // If clamping left m_Scroll unchanged, the object is at an end and the glide stops.
        // Otherwise the velocity shrinks by 1 - m_Deceleration * deltaTime, for example to 0.936
        // of itself at 4 and 0.016 s. A frame of 0.25 s or more at 4 stops it outright.
        m_Velocity = Mathf.Approximately(scroll, m_Scroll) ? 0f : m_Velocity * Mathf.Max(0f, 1f - m_Deceleration * Time.deltaTime);
    }
    #endregion

    #region Public Functions
    /// <summary>
    /// Measures the object and the window again, keeps the object within the window, and clips
    /// its renderers to the window.
    /// </summary>
    public void Refresh()
    {
        if (m_ScrollingObject == null)
        {
            return;
        }

        UpdateBoundingBox();
        // This is the inverse of the placement in MoveWithDelta: vertically the scroll grows as
        // the object rises, and horizontally as it moves left.
        m_Scroll = IsVertical ? ObjectPosition - TopOrLeftPosition : TopOrLeftPosition - ObjectPosition;
        // A zero delta clamps the scroll against the new MaxScroll and places the object
        // accordingly.
        MoveWithDelta(0f);
        UpdateClipingShader(m_ScrollingObject.transform, GetScrollViewTopOrLeft(), GetScrollViewBottomOrRight(), m_ClipShader, m_ClipTextShader);
    }

    /// <summary>
    /// Scrolls by delta world units; a positive delta moves on toward the bottom or right.
    /// </summary>
    public void MoveWithDelta(float delta)
    {
        if (m_ScrollingObject == null)
        {
            return;
        }

        // The clamp keeps the scroll in [0, MaxScroll], so a delta that would go past an end stops
        // the object at that end.
        m_Scroll = Mathf.Clamp(m_Scroll + delta, 0f, MaxScroll);
        Vector3 position = m_ScrollingObject.transform.position;

        if (IsVertical)
        {
            // Vertically the object rises to bring its lower part into view, and horizontally it
            // moves left to show its right part.
            position.y = TopOrLeftPosition + m_Scroll;
        }
        else
        {
            position.x = TopOrLeftPosition - m_Scroll;
        }

        m_ScrollingObject.transform.position = position;
    }

    public void SnapTopOrLeft()
    {
        m_Velocity = 0f;
        m_Scroll = 0f;
        MoveWithDelta(0f);
    }

    public float GetScrollingObjectTopOrLeft()
    {
        return ObjectPosition + m_ObjectTopOrLeftOffset;
    }

    public float GetScrollingObjectBottomOrRight()
    {
        return ObjectPosition + m_ObjectBottomOrRightOffset;
    }

    public float GetScrollViewTopOrLeft()
    {
        return m_ViewTopOrLeft;
    }

    public float GetScrollViewBottomOrRight()
    {
        return m_ViewBottomOrRight;
    }
    #endregion

    #region Protected Functions
    /// <summary>
    /// Measures the object's renderers, relative to the object, and the window.
    /// </summary>
    protected virtual void UpdateBoundingBox()
    {
        // Without a bounds collider the window is a point at this object, so both of its ends are
        // equal.
        Bounds window = m_ViewBounds != null ? m_ViewBounds.bounds : new Bounds(transform.position, Vector3.zero);
        // The top of a vertical window is its highest y, and the left of a horizontal one is its
        // lowest x.
        m_ViewTopOrLeft = IsVertical ? window.max.y : window.min.x;
        m_ViewBottomOrRight = IsVertical ? window.min.y : window.max.x;

        Renderer[] renderers = m_ScrollingObject.GetComponentsInChildren<Renderer>();

        // With no renderers, both offsets are zero, so the object counts as having no length and
        // MaxScroll is 0.
        if (renderers.Length == 0)
        {
            m_ObjectTopOrLeftOffset = 0f;
            m_ObjectBottomOrRightOffset = 0f;
            return;
        }

        Bounds content = renderers[0].bounds;

        for (int i = 1; i < renderers.Length; i++)
        {
            content.Encapsulate(renderers[i].bounds);
        }

        // The offsets are relative to the object's position, so they stay valid as it moves. For
        // example, content from y 4 to -6 on an object at y 1 gives offsets 3 and -7.
        m_ObjectTopOrLeftOffset = (IsVertical ? content.max.y : content.min.x) - ObjectPosition;
        m_ObjectBottomOrRightOffset = (IsVertical ? content.min.y : content.max.x) - ObjectPosition;
    }

    /// <summary>
    /// Gives the renderers under parent the clipping shaders (the text one for text meshes) and
    /// the window's ends.
    /// </summary>
    protected virtual void UpdateClipingShader(Transform parent, float clipPosTopOrLeft, float clipPosBottomOrRight, Shader clipShader, Shader clipTextShader)
    {
        foreach (Renderer renderer in parent.GetComponentsInChildren<Renderer>(true))
        {
            // Renderers with a TextMesh get the text shader. A null shader leaves the renderer's
            // own shader in place, but the clip ends are still set.
            Shader shader = renderer.GetComponent<TextMesh>() != null ? clipTextShader : clipShader;

            if (shader != null)
            {
                renderer.material.shader = shader;
            }

            // A horizontal view passes its left and right x through the same top and bottom
            // properties.
            renderer.material.SetFloat(SHADER_PROPERTY_TOP, clipPosTopOrLeft);
            renderer.material.SetFloat(SHADER_PROPERTY_BOTTOM, clipPosBottomOrRight);
        }
    }
    #endregion

    #region ITouchable implementation
    public bool OnTouchBegan(TouchEvent evt)
    {
        m_IsTouching = true;
        m_IsDragging = false;
        m_Velocity = 0f;
        m_TouchStart = evt.position;
        m_LastTouchPosition = TouchToWorld(evt.position);
        return true;
    }

    public void OnTouchMoved(TouchEvent evt)
    {
        if (!m_IsTouching)
        {
            return;
        }

        // The threshold is in screen pixels from where the touch began. Passing it cancels the
        // buttons under the object once per drag, so a drag does not end in a press.
        if (!m_IsDragging && (evt.position - m_TouchStart).magnitude >= m_DragThreshold)
        {
            m_IsDragging = true;

            foreach (UIButton button in m_ScrollingObject.GetComponentsInChildren<UIButton>())
            {
                button.CancelButton();
            }
        }

        Vector3 position = TouchToWorld(evt.position);
        // Upward motion counts positive vertically and leftward motion horizontally, matching
        // MoveWithDelta, so the object follows the finger.
        float delta = IsVertical ? position.y - m_LastTouchPosition.y : m_LastTouchPosition.x - position.x;
        m_LastTouchPosition = position;

        // Motion below the threshold still updates m_LastTouchPosition, so the drag starts from
        // the current point without a jump.
        if (m_IsDragging)
        {
            MoveWithDelta(delta);
            // The velocity comes from the last move alone, in world units per second; a zero frame
            // time gives 0.
            m_Velocity = Time.deltaTime > 0f ? delta / Time.deltaTime : 0f;
        }
    }

    public void OnTouchEnded(TouchEvent evt)
    {
        m_IsTouching = false;

        // A tap leaves no glide; a drag keeps its last velocity for Update to spend.
        if (!m_IsDragging)
        {
            m_Velocity = 0f;
        }
    }
    #endregion

    #region Private Functions
    private Vector3 TouchToWorld(Vector2 screenPosition)
    {
        Camera camera = TouchManager.GetCameraForLayer(gameObject.layer);
        // Without a camera for this layer, the raw screen pixels are used as world units.
        return camera != null ? camera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, 0f)) : new Vector3(screenPosition.x, screenPosition.y, 0f);
    }
    #endregion
}
