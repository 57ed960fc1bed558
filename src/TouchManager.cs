using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Reads the touches each frame and hands them to the registered touch handlers. A touch that
/// begins goes to the touch handlers whose owners it lands on, by priority and then front first,
/// until one that takes it swallows touches; touches nobody swallowed also go to the other
/// registered ITouchHandlers, and a touch that begins and ends on an ITappable taps it. The
/// handlers that took a touch hear its moves and its end.
/// </summary>
public class TouchManager : SingletonComponent<TouchManager>
{
    #region Constants
    private static readonly string[] INTERFACE_LAYERS = { "UI", "GUI" };
    #endregion

    #region Private Classes
    private class ActiveTouch
    {
        public TouchEvent Event;
        public readonly List<ITouchHandler> Handlers = new List<ITouchHandler>();
        public GameObject TapTarget;
    }
    #endregion

    #region Private Variables
    private readonly List<ITouchHandler> m_Handlers = new List<ITouchHandler>();
    private readonly Dictionary<int, ActiveTouch> m_Touches = new Dictionary<int, ActiveTouch>();
    #endregion

    #region Properties
    /// <summary>
    /// While false, touches are ignored and those in progress are cancelled.
    /// </summary>
    public bool IsHandlingTouches { get; set; } = true;
    #endregion

    #region Public Methods
    public void RegisterTouchHandler(ITouchHandler handler)
    {
        if (handler != null && !m_Handlers.Contains(handler))
        {
            m_Handlers.Add(handler);
        }
    }

    public void UnregisterTouchHandler(ITouchHandler handler)
    {
        m_Handlers.Remove(handler);

        foreach (ActiveTouch touch in m_Touches.Values)
        {
            touch.Handlers.Remove(handler);
        }
    }

    /// <summary>
    /// Cancels every touch in progress: their handlers hear FingerCancel and no end.
    /// </summary>
    public void CancelAllTouches()
    {
        foreach (ActiveTouch touch in m_Touches.Values.ToArray())
        {
            foreach (ITouchHandler handler in touch.Handlers.ToArray())
            {
                handler.FingerCancel(touch.Event);
            }
        }

        m_Touches.Clear();
    }

    /// <summary>
    /// Cancels the touches the handler holds; the handler hears no more of them.
    /// </summary>
    public void CancelTouches(ITouchHandler handler)
    {
        foreach (ActiveTouch touch in m_Touches.Values.ToArray())
        {
            if (touch.Handlers.Remove(handler))
            {
                handler.FingerCancel(touch.Event);
            }
        }
    }

    /// <summary>
    /// The camera that shows objects of the layer: the GUI camera for the UI and GUI layers, the
    /// main camera for the others.
    /// </summary>
    public static Camera GetCameraForLayer(int layer)
    {
        return (InterfaceLayerMask() & (1 << layer)) != 0 ? CameraManager.Instance.GUICamera : CameraManager.Instance.MainCamera;
    }

    /// <summary>
    /// The colliders under a screen point, front first: those the GUI camera shows, then those the
    /// main camera shows.
    /// </summary>
    public List<Component> Raycast(Vector2 screenPosition)
    {
        int interfaceLayers = InterfaceLayerMask();
        List<Component> hits = new List<Component>();
        AddHits(CameraManager.Instance.GUICamera, screenPosition, interfaceLayers, hits);
        AddHits(CameraManager.Instance.MainCamera, screenPosition, ~interfaceLayers, hits);
        return hits;
    }

    /// <summary>
    /// The touch handlers that would hear a touch beginning at the screen point, in the order
    /// they would hear it (before any of them takes it).
    /// </summary>
    public List<ITouchHandler> GetHandlersAt(Vector2 screenPosition)
    {
        TouchEvent evt = new TouchEvent(new Touch { position = screenPosition, phase = TouchPhase.Began }, Raycast(screenPosition));
        List<ITouchHandler> handlers = new List<ITouchHandler>(GetTargetedHandlers(evt));
        handlers.AddRange(m_Handlers.Where(handler => !(handler is TouchHandler)));
        return handlers;
    }
    #endregion

    #region Unity Methods
    private void Update()
    {
        Touch[] touches = Input.touches;

        if (!IsHandlingTouches)
        {
            if (m_Touches.Count > 0)
            {
                CancelAllTouches();
            }

            return;
        }

        foreach (Touch touch in touches)
        {
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    BeginTouch(touch);
                    break;
                case TouchPhase.Moved:
                    MoveTouch(touch);
                    break;
                case TouchPhase.Ended:
                    EndTouch(touch, false);
                    break;
                case TouchPhase.Canceled:
                    EndTouch(touch, true);
                    break;
            }
        }
    }
    #endregion

    #region Private Methods
    private void BeginTouch(Touch touch)
    {
        ActiveTouch active = new ActiveTouch();
        active.Event = new TouchEvent(touch, Raycast(touch.position));
        m_Touches[touch.fingerId] = active;
        bool swallowed = false;

        foreach (TouchHandler handler in GetTargetedHandlers(active.Event))
        {
            if (handler.m_CancelPreviousTouches)
            {
                CancelTouches(handler);
            }
            else if (!handler.m_HandleMultipleTouch && IsHolding(handler))
            {
                continue;
            }

            if (handler.FingerBegin(active.Event))
            {
                active.Handlers.Add(handler);

                if (handler.m_swallowsTouches)
                {
                    swallowed = true;
                    break;
                }
            }
        }

        if (swallowed)
        {
            return;
        }

        foreach (ITouchHandler handler in m_Handlers.Where(handler => !(handler is TouchHandler)).ToArray())
        {
            if (m_Handlers.Contains(handler) && handler.FingerBegin(active.Event))
            {
                active.Handlers.Add(handler);
            }
        }

        active.TapTarget = FindTappable(active.Event);
    }

    private void MoveTouch(Touch touch)
    {
        ActiveTouch active;

        if (m_Touches.TryGetValue(touch.fingerId, out active))
        {
            active.Event.Set(touch, Raycast(touch.position));

            foreach (ITouchHandler handler in active.Handlers.ToArray())
            {
                if (active.Handlers.Contains(handler))
                {
                    handler.FingerMove(active.Event);
                }
            }
        }
    }

    private void EndTouch(Touch touch, bool isCancelled)
    {
        ActiveTouch active;

        if (!m_Touches.TryGetValue(touch.fingerId, out active))
        {
            return;
        }

        m_Touches.Remove(touch.fingerId);
        active.Event.Set(touch, Raycast(touch.position));

        foreach (ITouchHandler handler in active.Handlers.ToArray())
        {
            if (isCancelled)
            {
                handler.FingerCancel(active.Event);
            }
            else
            {
                handler.FingerEnd(active.Event);
            }
        }

        if (!isCancelled && active.TapTarget != null && active.Event.IsOver(active.TapTarget))
        {
            foreach (ITappable tappable in active.TapTarget.GetComponents<ITappable>())
            {
                tappable.OnTapped(active.Event);
            }
        }
    }

    /// <summary>
    /// The touch handlers that can take the touch, in the order they hear it: higher priority
    /// first, then the ones whose owner is hit nearer the front, then the full-screen ones.
    /// </summary>
    private List<TouchHandler> GetTargetedHandlers(TouchEvent evt)
    {
        m_Handlers.RemoveAll(handler => handler is TouchHandler && (handler as TouchHandler).Owner == null);

        List<KeyValuePair<TouchHandler, int>> candidates = new List<KeyValuePair<TouchHandler, int>>();

        foreach (ITouchHandler handler in m_Handlers)
        {
            TouchHandler touchHandler = handler as TouchHandler;

            if (touchHandler != null && touchHandler.IsListening)
            {
                int hitIndex = touchHandler.m_IsFullScreen ? int.MaxValue : evt.HitIndex(touchHandler.Owner);

                if (hitIndex >= 0)
                {
                    candidates.Add(new KeyValuePair<TouchHandler, int>(touchHandler, hitIndex));
                }
            }
        }

        return candidates.OrderByDescending(pair => pair.Key.priority).ThenBy(pair => pair.Value).Select(pair => pair.Key).ToList();
    }

    private bool IsHolding(ITouchHandler handler)
    {
        return m_Touches.Values.Any(touch => touch.Handlers.Contains(handler));
    }

    private static GameObject FindTappable(TouchEvent evt)
    {
        foreach (Component hit in evt.Hits)
        {
            for (Transform current = hit.transform; current != null; current = current.parent)
            {
                if (current.GetComponent<ITappable>() != null)
                {
                    return current.gameObject;
                }
            }
        }

        return null;
    }

    private static int InterfaceLayerMask()
    {
        return LayerMask.GetMask(INTERFACE_LAYERS);
    }

    private static void AddHits(Camera camera, Vector2 screenPosition, int layerMask, List<Component> hits)
    {
        if (camera == null || !camera.isActiveAndEnabled)
        {
            return;
        }

        Ray ray = camera.ScreenPointToRay(new Vector3(screenPosition.x, screenPosition.y, 0f));
        List<KeyValuePair<Component, float>> found = new List<KeyValuePair<Component, float>>();

        foreach (RaycastHit hit in Physics.RaycastAll(ray, camera.farClipPlane, layerMask))
        {
            found.Add(new KeyValuePair<Component, float>(hit.collider, hit.distance));
        }

        // 2D colliders are flat boxes facing the camera.
        foreach (Collider2D collider in FindObjectsOfType<Collider2D>())
        {
            Bounds bounds = collider.bounds;
            bounds.Expand(new Vector3(0f, 0f, 0.01f));
            float distance;

            if (collider.isActiveAndEnabled && (layerMask & (1 << collider.gameObject.layer)) != 0 && bounds.IntersectRay(ray, out distance) && distance >= 0f)
            {
                found.Add(new KeyValuePair<Component, float>(collider, distance));
            }
        }

        hits.AddRange(found.OrderBy(pair => pair.Value).Select(pair => pair.Key));
    }
    #endregion
}
