/*
 * Scrolls content like its base view while moving a background and a scroll bar according to how
 * far the content has moved, and gives renderers clipping copies of their materials.
 * UpdateBoundingBox caches the content length, the viewport start and the viewport length. Each
 * Update turns these into a ratio, 0 at the start and 1 at the end, that places both transforms
 * and raises the scrolling events. UpdateClipingShader records every material it touches in one
 * map, and OnDestroy uses that map to destroy only the copies it made. Until UpdateBoundingBox has
 * run, the cached lengths are zero, so Update moves nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Variant of the ScrollableView that supports a simple parallax effect by moving a background
/// object between two offsets.
/// Also moves a scroll bar.
/// </summary>
public class ExtendedScrollableView : ScrollableView
{
    //-------------------------------------------------------------------------//
    // CONSTANTS
    //-------------------------------------------------------------------------//
    private const string LAYER_TO_PRESERVE_SHADER = "PreserveShader";
    /// <summary>
    /// These are the float properties the clip bounds are written to; clipping copies always get
    /// them, and preserved materials get them only if their shader has them.
    /// </summary>
    private const string SHADER_PROPERTY_TOP = "_PositionTop";
    private const string SHADER_PROPERTY_BOTTOM = "_PositionBottom";


    //-------------------------------------------------------------------------//
    // EVENTS
    //-------------------------------------------------------------------------//
    public event Action OnScrollingStarted = null;
    /// <summary>
    /// Update raises this on the first frame the ratio stays the same after it has changed, whereas
    /// OnScrollingStarted is raised on every frame the ratio changes, not only the first.
    /// </summary>
    public event Action OnScrollingDone = null;


    //-------------------------------------------------------------------------//
    // SERIALIZED DATA MEMBRES
    //-------------------------------------------------------------------------//
    [Header("Background Parallax")]
    [SerializeField]
    private Transform m_Background = null;
    /// <summary>
    /// Background local position at ratio 0, with the content at its start; m_BGOffsetLower is its
    /// position at ratio 1.
    /// </summary>
    [SerializeField]
    private Vector3 m_BGOffsetUpper = Vector3.zero;
    [SerializeField]
    private Vector3 m_BGOffsetLower = Vector3.zero;
    [Header("Scroll Bar")]
    [SerializeField]
    private Transform m_ScrollBar = null;
    /// <summary>
    /// Scroll bar local positions at ratio 0 and 1, interpolated the same way as the background.
    /// </summary>
    [SerializeField]
    private Vector3 m_BarOffsetUpper = Vector3.zero;
    [SerializeField]
    private Vector3 m_BarOffsetLower = Vector3.zero;


    //-------------------------------------------------------------------------//
    // DATA MEMBERS
    //-------------------------------------------------------------------------//
    private float m_LengthOfObject;
    private float m_ScrollTopOrLeft;
    private float m_LengthOfScroll;
    /// <summary>
    /// Maps each material seen by UpdateClipingShader to the one renderers should use: an original
    /// maps to its clipping copy, the copy maps to itself, and a preserved material maps to itself.
    /// </summary>
    private Dictionary<Material, Material> m_OriginalMaterials = new Dictionary<Material, Material>();
    private bool m_WasScrolling = false;
    /// <summary>
    /// Ratio from the previous Update, compared with the current one to tell whether the content
    /// moved this frame.
    /// </summary>
    private float m_PreviousRatio = 0f;


    //-------------------------------------------------------------------------//
    // MONOBEHAVIOUR METHODS
    //-------------------------------------------------------------------------//
    protected override void Update()
    {
        // Listen for position updates
        base.Update();

        // Update parallax position
        float lengthDelta = m_LengthOfObject - m_LengthOfScroll;
        // Only content longer than the viewport can scroll; this check also guards the division
        // below and skips all work before the bounds are cached.
        if(lengthDelta > 0f)
        {
            // The distance moved from the viewport start is divided by the scrollable range. For
            // example, content 1000 and viewport 400 give a range of 600, so moving 300 gives 0.5
            // and puts the background halfway between its offsets. Abs makes movement from the
            // start positive in either direction.
            float animRatio = Mathf.Abs(GetScrollingObjectTopOrLeft() - m_ScrollTopOrLeft) / lengthDelta;
            if(m_Background != null)
            {
                // LerpUnclamped lets both transforms follow overscroll past the end (a ratio above
                // 1) instead of stopping at the lower offset.
                m_Background.localPosition = Vector3.LerpUnclamped(m_BGOffsetUpper, m_BGOffsetLower, animRatio);
            }
            if(m_ScrollBar != null)
            {
                m_ScrollBar.localPosition = Vector3.LerpUnclamped(m_BarOffsetUpper, m_BarOffsetLower, animRatio);
            }
            // Uses exact float comparison, so any change raises OnScrollingStarted again and
            // listeners see it on every moving frame.
            if(m_PreviousRatio != animRatio)
            {
                m_WasScrolling = true;
                if(OnScrollingStarted != null)
                {
                    OnScrollingStarted();
                }
            }
            else if(m_WasScrolling)
            {
                m_WasScrolling = false;
                if(OnScrollingDone != null)
                {
                    OnScrollingDone();
                }
            }
            m_PreviousRatio = animRatio;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Only clipping copies have a key that differs from their value. Each copy is destroyed
        // once, through its original's entry, while originals and preserved materials are left
        // alone.
        foreach (KeyValuePair<Material, Material> pair in m_OriginalMaterials)
        {
            if (pair.Key != pair.Value)
            {
                Destroy(pair.Value);
            }
        }
        m_OriginalMaterials.Clear();
    }

    //-------------------------------------------------------------------------//
    // PUBLIC INTERFACE
    //-------------------------------------------------------------------------//
    public void RefreshAndSnapToBegin()
    {
        Refresh();
        SnapTopOrLeft();
    }

    public void MoveByRatio(float ratio)
    {
        // Scales by the full content length, not the scrollable range: with content 1000, a ratio
        // of 0.1 moves by 100.
        MoveWithDelta(ratio * m_LengthOfObject);
    }

    //-------------------------------------------------------------------------//
    // BASE SCROLLABLEVIEW OVERRIDES
    //-------------------------------------------------------------------------//
    protected override void UpdateBoundingBox()
    {
        base.UpdateBoundingBox();

        // Update derives its ratio from the three values cached here, so they change only when the
        // bounding box is updated.
        m_LengthOfObject = Mathf.Abs(GetScrollingObjectTopOrLeft() - GetScrollingObjectBottomOrRight());

        m_ScrollTopOrLeft = GetScrollViewTopOrLeft();

        m_LengthOfScroll = Mathf.Abs(m_ScrollTopOrLeft - GetScrollViewBottomOrRight());
    }

    /// <summary>
    /// Recurses over parent and all its descendants, so one call handles a whole hierarchy; a
    /// renderer that also has a ParticleSystem is skipped, but its children are still visited.
    /// </summary>
    protected override void UpdateClipingShader(Transform parent, float clipPosTopOrLeft, float clipPosBottomOrRight, Shader clipShader, Shader clipTextShader)
    {
        Renderer rend = parent.GetComponent<Renderer>();
        if (rend != null && rend.GetComponent<ParticleSystem>() == null)
        {
            // Renderers on this layer keep their own shader and shared material.
            // LayerMask.NameToLayer returns -1 when no such layer exists, and then no object takes
            // this branch.
            if (parent.gameObject.layer == LayerMask.NameToLayer(LAYER_TO_PRESERVE_SHADER))
            {
                // Clip values are written only the first time the material is seen; registering it
                // to itself stops later calls from updating it and keeps OnDestroy from destroying
                // it.
                if (!m_OriginalMaterials.ContainsKey(rend.sharedMaterial))
                {
                    if (rend.sharedMaterial.HasProperty(SHADER_PROPERTY_TOP))
                    {
                        rend.sharedMaterial.SetFloat(SHADER_PROPERTY_TOP, clipPosTopOrLeft);
                    }
                    if (rend.sharedMaterial.HasProperty(SHADER_PROPERTY_BOTTOM))
                    {
                        rend.sharedMaterial.SetFloat(SHADER_PROPERTY_BOTTOM, clipPosBottomOrRight);
                    }
                    m_OriginalMaterials.Add(rend.sharedMaterial, rend.sharedMaterial);
                }
            }
            else
            {
                // Add new material if not exist
                if (!m_OriginalMaterials.ContainsKey(rend.sharedMaterial))
                {
                    // One copy is made per original shared material, so renderers that share a
                    // material also share its clipping copy.
                    Material m = new Material(rend.sharedMaterial);
                    // Text meshes take the text clip shader when one is given; other renderers
                    // take the general clip shader, and with neither given the copy keeps the
                    // original shader.
                    if (parent.GetComponent<TextMesh>() != null &&
                        clipTextShader != null)
                    {
                        m.shader = clipTextShader;
                    }
                    else if (clipShader != null)
                    {
                        m.shader = clipShader;
                    }
                    m.SetFloat(SHADER_PROPERTY_TOP, clipPosTopOrLeft);
                    m.SetFloat(SHADER_PROPERTY_BOTTOM, clipPosBottomOrRight);
                    m_OriginalMaterials.Add(rend.sharedMaterial, m);
                    // Keying the copy to itself lets a renderer that already uses it pass the
                    // lookup below on later calls.
                    m_OriginalMaterials.Add(m, m);
                }
                // Reassigns via the map; a clipping copy is also keyed to itself, so it is reused
                // and given the current clip values.
                rend.sharedMaterial = m_OriginalMaterials[rend.sharedMaterial];
                rend.sharedMaterial.SetFloat(SHADER_PROPERTY_TOP, clipPosTopOrLeft);
                rend.sharedMaterial.SetFloat(SHADER_PROPERTY_BOTTOM, clipPosBottomOrRight);
            }
        }

        foreach (Transform child in parent)
        {
            UpdateClipingShader(child, clipPosTopOrLeft, clipPosBottomOrRight, clipShader, clipTextShader);
        }
    }
}
