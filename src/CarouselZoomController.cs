/*
 * Switches a set of three zoomable objects (the anchor, the fairy guide and the character camera)
 * between a normal and a zoomed state, either animated or snapped. A forward zoom records the
 * parent of every MainMenuCharacterBehaviour under the anchor, turns off its FollowAnchor and
 * moves it under the anchor's parent. A reverse zoom puts the characters back before the state
 * flips. Each path ends in OnZoomDone, which toggles m_IsZoomed, clears the busy flag and touch
 * blocker, then runs the caller's callback.
 */
using JalriZa.CarouselScrolling;
using TelraTia.Extensions;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CarouselZoomController : MonoBehaviour {
  [Header("Zoom Components")]
  [SerializeField] private ZoomableObject m_ZoomAnchor = null;
  [SerializeField] private ZoomableObject m_FairyGuide = null;
  [SerializeField] private ZoomableObject m_CharacterCamera = null;

  [Header("Touch Blocker")]
  [SerializeField] private GameObject m_TouchBlocker = null;

  //API - PRIVATE FIELDS
  private bool m_IsZoomed = false;
  /// <summary>
  /// Set in Zoom and cleared only in OnZoomDone, so a zoom that never reports completion leaves
  /// every later Zoom call ignored.
  /// </summary>
  private bool m_IsZooming = false;

  //PRIVATE FIELDS - CALLBACKS
  private Action m_OnZoomDone = null;

  [Header("Ideal Resolution")]
  [SerializeField] private float m_Resolution = 1f;
  public float IdealResolution { get { return m_Resolution; } }
  /// <summary>
  /// Filled on each forward zoom and read on the reverse zoom to restore each character's parent.
  /// </summary>
  private Dictionary<MainMenuCharacterBehaviour, Transform> m_OriginalCharacterAnchors = new Dictionary<MainMenuCharacterBehaviour, Transform>();

#region INITIALIZATION METHODS

  /// <summary>
  /// The blocker starts hidden and is shown only while an animated zoom runs.
  /// </summary>
  protected void Awake () {
    if (m_TouchBlocker != null) {
      m_TouchBlocker.SetActive(false);
    }
  }

#endregion INITIALIZATION METHODS
#region API - METHODS

#region ZOOM METHODS

  ///<summary>TO BE CALLED IN THE EDITOR. </summary>
  [ContextMenu("ZOOM")]
  public void Zoom () {
    Zoom(null, false);
  }

  public void Zoom (Action onDone, bool snap) {
    // A call made mid-zoom is dropped, and its onDone never runs.
    if (!m_IsZooming) {
      m_IsZooming = true;
      m_OnZoomDone = onDone;

      if (m_IsZoomed) {
        ReverseZoom(snap);
      }
      else {
        ForwardZoom(snap);
      }
    }
  }

#endregion ZOOM METHODS
#endregion API - METHODS

#region PRIVATE METHODS

  private void ForwardZoom (bool snap) {
    Transform newParent = m_ZoomAnchor.Parent;

    // Emptied first so characters stored by an earlier forward zoom don't make Add throw on a
    // duplicate key.
    m_OriginalCharacterAnchors.Clear();

    // Passing true includes inactive characters, so hidden ones are reparented too.
    foreach (MainMenuCharacterBehaviour b in m_ZoomAnchor.GameObject.GetComponentsInChildren<MainMenuCharacterBehaviour>(true)) {
      m_OriginalCharacterAnchors.Add(b, b.transform.parent);
      b.FollowAnchor = false;
      b.transform.parent = newParent;
    }

    if (snap) {
      SnapToZoom(true);
    }
    else {
      // m_IsZoomed is false on this path, so this always requests the forward direction.
      StartZooming(!m_IsZoomed, OnZoomDone);
    }
  }

  private void ReverseZoom (bool snap) {
    if (snap) {
      SnapToZoom(false);
    }
    else {
      // ResetCharacterAnchors runs as the completion callback and then calls OnZoomDone, so
      // parents are restored before the state flips.
      StartZooming(!m_IsZoomed, ResetCharacterAnchors);
    }
  }

  /// <summary>
  /// A snapped reverse zoom also calls ResetCharacterAnchors, so the characters return to their
  /// old parents with FollowAnchor on.
  /// </summary>
  private void SnapToZoom (bool isForwardZoom) {
    m_ZoomAnchor.SnapToZoomValues(isForwardZoom);
    m_FairyGuide.SnapToZoomValues(isForwardZoom);
    m_CharacterCamera.SnapToZoomValues(isForwardZoom);

    if (isForwardZoom) {
      OnZoomDone();
    }
    else {
      ResetCharacterAnchors();
    }
  }

  /// <summary>
  /// Only the animated path raises the touch blocker; snapping completes at once without it.
  /// </summary>
  private void StartZooming (bool isForwardZoom, Action onDone) {
    if (m_TouchBlocker != null) {
      m_TouchBlocker.SetActive(true);
    }

    // Only the anchor receives the completion callback, so the anchor's animation decides when the
    // whole zoom is done.
    m_ZoomAnchor.Zoom(isForwardZoom, onDone, this.gameObject);
    m_FairyGuide.Zoom(isForwardZoom, null, null);
    m_CharacterCamera.Zoom(isForwardZoom, null, null);
  }

  private void ResetCharacterAnchors () {
    foreach (KeyValuePair<MainMenuCharacterBehaviour, Transform> kvp in m_OriginalCharacterAnchors) {
      kvp.Key.transform.parent = kvp.Value;
      kvp.Key.FollowAnchor = true;
    }

    OnZoomDone();
  }

  /// <summary>
  /// The callback is cleared before it runs, so a callback that starts another Zoom keeps its own
  /// callback.
  /// </summary>
  private void OnZoomDone () {
    // NOTE: Flips the state.
    m_IsZoomed = !m_IsZoomed;
    m_IsZooming = false;

    if (m_TouchBlocker != null) {
      m_TouchBlocker.SetActive(false);
    }

    if (m_OnZoomDone != null) {
      Action onDone = m_OnZoomDone;
      m_OnZoomDone = null;
      onDone();
    }
  }

#endregion PRIVATE METHODS
}
