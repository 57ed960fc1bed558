using UnityEngine;
using System.Collections.Generic;
using TelraTia.Extensions;

public class OverlayController : MonoBehaviour
{

    /// <summary>
    /// Types missing from this map fall back to the DIM_BACKGROUND prefab in Show.
    /// </summary>
    private readonly Dictionary<eType, string> OVERLAY_PREFAB_PATH = new Dictionary<eType, string>
    {
        { eType.DIM_BACKGROUND, "Prefabs/Overlays/DimBackground" },
        { eType.FADE_TO_WHITE, "Prefabs/Overlays/FadeToWhite" },
        { eType.DIM_BACKGROUND_TOUCH_BLOCKER, "Prefabs/Overlays/DimBackgroundTouchBlocker" },
        { eType.FADE_TO_WHITE_TOUCH_BLOCKER, "Prefabs/Overlays/FadeToWhiteTouchBlocker" },
        { eType.DIM_BACKGROUND_LAYER_OVERLAY, "Prefabs/Overlays/DimBackgroundLayerOverlay" },
        { eType.TRUMPETS_BACKGROUND, "Prefabs/Overlays/TrumpetsBackground" },
    };

    public delegate void OnStateCompleted();

    public enum eState
    {
        FADING_IN,
        FADING_OUT
    }

    public enum eType
    {
        DIM_BACKGROUND,
        FADE_TO_WHITE,
        DIM_BACKGROUND_TOUCH_BLOCKER,
        FADE_TO_WHITE_TOUCH_BLOCKER,
        DIM_BACKGROUND_LAYER_OVERLAY,
        TRUMPETS_BACKGROUND,
    }

    public struct sLayerItem
    {
        public GameObject m_Item;
        public float m_OriginalDepth;
        public int m_OriginalLayer;

        public sLayerItem(GameObject layerItem, GameObject overlay, bool changeLayer = true)
        {
            m_Item = layerItem;
            m_OriginalDepth = m_Item.transform.position.z;
            m_OriginalLayer = m_Item.layer;

            if (changeLayer)
                m_Item.ChangeLayersRecursively(overlay.layer);

            // Assigns the overlay's Z plus OFFSET_FROM_OVERLAY as the item's Z. ResetValues
            // restores the stored depth.
            Vector3 itemPosition = m_Item.transform.position;
            itemPosition.z = overlay.transform.position.z + OFFSET_FROM_OVERLAY;
            m_Item.transform.position = itemPosition;

        }

        // Reset the item
        public void ResetValues()
        {
            if (m_Item != null)
            {
                // The layer change was applied recursively, so it is undone recursively too.
                m_Item.ChangeLayersRecursively(m_OriginalLayer);

                Vector3 itemPosition = m_Item.transform.position;
                itemPosition.z = m_OriginalDepth;
                m_Item.transform.position = itemPosition;
            }
        }
    }

    /// <summary>
    /// One controller per id across scenes. OnDestroy removes the entry so the next GetOverlay for
    /// that id builds a fresh one.
    /// </summary>
    private static Dictionary<string, OverlayController> m_Overlays = new Dictionary<string, OverlayController>();

    private const string DEFAULT_OVERLAY_ID = "default";
    private const float TIME_FADE_IN = 0.5f;
    private const float TIME_FADE_OUT = 1.0f;

    private const float OFFSET_FROM_OVERLAY = -5f;

    private OnStateCompleted m_OnFadeCompleted = null;
    private InterpolationAnimation.EaseInOutType m_EaseType = InterpolationAnimation.EaseInOutType.Linear;
    private float m_FadeTime = TIME_FADE_IN;
    private eState? m_State = null; // Null state means no state, therefore it needs to be visible first
    private float m_Timer = 0;
    private Renderer m_OverlayAsset = null;
    private List<sLayerItem> m_LayerItems = new List<sLayerItem>();

    private string Id { get; set; }

    /// <summary>
    /// Gets an Overlay for a given ID. Can be used like an observer pattern to find and manage same Overlays between different objects and classes.
    /// </summary>
    /// <remarks>If the id is null this will return the default overlay.</remarks>
    /// <param name="overlayId">OverlayController Id.</param>
    public static OverlayController GetOverlay(string overlayId = DEFAULT_OVERLAY_ID)
    {
        OverlayController overlayController = null;

        // This creates a new overlay controller if one with the specified id doesn't exist
        if (m_Overlays.ContainsKey(overlayId))
        {
            overlayController = m_Overlays[overlayId];
        }
        else
        {
            // An existing object with the matching name is reused, so a controller that was
            // created before is adopted rather than duplicated.
            GameObject obj = GameObject.Find("OverlayController_" + overlayId);

            if (obj == null)
            {
                obj = new GameObject("OverlayController_" + overlayId);
            }

            overlayController = obj.GetComponent<OverlayController>();

            if (overlayController == null)
            {
                overlayController = obj.AddComponent<OverlayController>();
            }

            overlayController.Id = overlayId;
            m_Overlays.Add(overlayController.Id, overlayController);
        }

        return overlayController;
    }

    public static bool IsOverlayNull(string overlayId = DEFAULT_OVERLAY_ID)
    {
        return !m_Overlays.ContainsKey(overlayId);
    }

    void Awake()
    {
        // Kept across scene loads. The object is only removed when a fade-out completes, which
        // destroys it.
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        // While paused the timer is frozen, so the fades pause with the game.
        if (PauseManager.Instance.IsPaused)
            return;

        if (m_State.HasValue)
        {
            if (m_Timer > 0.0f)
            {
                m_Timer -= Time.deltaTime;

                if (m_Timer <= 0.0f)
                {
                    // The timer is decremented once per frame and the fade finishes on the frame
                    // it reaches zero, so the final alpha is set by OnFadeCompleted and not by
                    // interpolation.
                    OnFadeCompleted();
                }
                else
                {
                    float currentValue = InterpolationAnimation.GetInterpolationRatio(0.0f, m_FadeTime, (m_FadeTime - m_Timer), m_EaseType);

                    switch (m_State)
                    {
                        case eState.FADING_IN:
                            {
                                SetAlpha(currentValue);
                            }
                            break;

                        case eState.FADING_OUT:
                            {
                                SetAlpha(1 - currentValue);
                            }
                            break;
                    }
                }
            }
        }
    }

    void OnDestroy()
    {
        m_Overlays.Remove(Id);

        m_State = null;
        m_OnFadeCompleted = null;
        m_OverlayAsset = null;
    }

    // This can be used when overlay effect should become visible between some objects
    public void Show(List<GameObject> objectsInFrontOfOverlay, eType type, float? overlayDepth = null, int? overlayLayer = null, InterpolationAnimation.EaseInOutType easeType = InterpolationAnimation.EaseInOutType.Linear, OnStateCompleted onFadedIn = null, float fadeInTime = TIME_FADE_IN)
    {
        Show(type, overlayDepth, overlayLayer, easeType, onFadedIn, fadeInTime);

        // If the prefab failed to load, no items are moved in front of the overlay.
        if (m_OverlayAsset == null)
            return;

        foreach (GameObject gameObject in objectsInFrontOfOverlay)
        {
            AddLayerItem(gameObject, overlayLayer);
        }
    }

    public void Show(eType type, float? overlayDepth = null, int? overlayLayer = null, InterpolationAnimation.EaseInOutType easeType = InterpolationAnimation.EaseInOutType.Linear, OnStateCompleted onFadedIn = null, float fadeInTime = TIME_FADE_IN)
    {
        m_State = eState.FADING_IN;
        m_FadeTime = fadeInTime;
        m_Timer = m_FadeTime;
        m_EaseType = easeType;
        m_OnFadeCompleted = onFadedIn;

        GameObject prefab = null;
        GameObject overlayObject = null;

        // OVERLAY CREATING
        if (OVERLAY_PREFAB_PATH.ContainsKey(type))
        {
            prefab = Resources.Load(OVERLAY_PREFAB_PATH[type]) as GameObject;
        }
        else
        {
            // Default in case the design changes
            prefab = Resources.Load(OVERLAY_PREFAB_PATH[eType.DIM_BACKGROUND]) as GameObject;
        }

        if (prefab != null)
        {
            overlayObject = GameObject.Instantiate(prefab);
        }

        // Failing to load or instantiate leaves the state set to FADING_IN with no asset, so
        // Update still completes the fade and runs the callback.
        if (prefab == null || overlayObject == null)
            return;

        // Attach the Overlay to OverlayController so we don't have to script separately for powerful GameObject destroying
        overlayObject.transform.parent = transform;

        // If overlayLayer is set, assigns layer of the Overlay to it
        if (overlayLayer != null)
            overlayObject.ChangeLayersRecursively(overlayLayer.Value);

        // This takes the Position properties and adds depth, so it's like perspective view emulation with camera z-axis
        if (overlayDepth != null)
        {
            Vector3 localPosition = overlayObject.transform.position;
            localPosition.z = overlayDepth.Value;

            overlayObject.transform.position = localPosition;
        }

        // TouchBlocker priority handling
        TouchBlocker collider = overlayObject.GetComponent<TouchBlocker>();

        if (collider != null && overlayLayer != null)
        {
            // UI and GUI layers get High touch priority. Every other layer gets Urgent.
            TouchHandler.Priority priority = (overlayLayer == LayerMask.NameToLayer("UI") || overlayLayer == LayerMask.NameToLayer("GUI")) ? TouchHandler.Priority.High : TouchHandler.Priority.Urgent;

            if (collider.blockingComponent != null)
            {
                collider.blockingComponent.getTouchHandler().priority = priority;
            }
            else
            {
                collider.m_Priority = priority;
            }
        }

        m_OverlayAsset = overlayObject.GetComponentInChildren<Renderer>();

        if (m_FadeTime <= 0.0f)
        {
            SetAlpha(1.0f);
            // A zero fade time shows the overlay at once. The timer becomes Epsilon, so the next
            // unpaused Update calls OnFadeCompleted, and onFadedIn does not run here.
            m_FadeTime = Mathf.Epsilon; // If below zero, OutQuad badly underflows
            m_Timer = m_FadeTime;
        }
        else
        {
            SetAlpha(0.0f);
        }
    }

    public void AddLayerItem(GameObject gameObject, int? overlayLayer = null)
    {
        // Requires an overlay asset from an earlier Show. The item's layer is only changed when
        // overlayLayer is given.
        m_LayerItems.Add(new sLayerItem(gameObject, m_OverlayAsset.gameObject, overlayLayer != null));
    }

    public void Hide(InterpolationAnimation.EaseInOutType easeType = InterpolationAnimation.EaseInOutType.Linear, OnStateCompleted onFadedOut = null, float fadeOutTime = TIME_FADE_OUT)
    {
        // Hiding an overlay that was never shown completes at once: the callback runs and the
        // object is destroyed.
        if (m_State == null)
        {
            m_State = eState.FADING_OUT;
            m_OnFadeCompleted = onFadedOut;
            OnFadeCompleted();
            return;
        }

        m_State = eState.FADING_OUT;

        if (fadeOutTime <= 0.0f)
        {
            SetAlpha(0.0f);
            // With a zero fade time, the timer becomes Epsilon, so the next unpaused Update
            // completes the fade-out and destroys the object.
            fadeOutTime = Mathf.Epsilon; // If below zero, OutQuad badly underflows
        }

        m_FadeTime = fadeOutTime;
        m_Timer = m_FadeTime;
        m_EaseType = easeType;
        m_OnFadeCompleted = onFadedOut;
    }

    private void SetAlpha(float alpha)
    {
        if (m_OverlayAsset != null && m_OverlayAsset.material != null && m_OverlayAsset.material.HasProperty("_Color"))
        {
            Color color = m_OverlayAsset.material.color;
            color.a = alpha;
            m_OverlayAsset.material.color = color;
        }
    }

    private void OnFadeCompleted()
    {
        OnStateCompleted onFadeCompleted = m_OnFadeCompleted;
        m_OnFadeCompleted = null;

        m_Timer = 0.0f;

        switch (m_State)
        {
            case eState.FADING_IN:
                {
                    SetAlpha(1.0f);
                }
                break;

            case eState.FADING_OUT:
                {
                    SetAlpha(0.0f);

                    // Let's reset the values
                    foreach (sLayerItem item in m_LayerItems)
                    {
                        item.ResetValues();
                    }

                    // Destroying the object triggers OnDestroy, which removes this id from the
                    // registry.
                    Destroy(gameObject);
                }
                break;
        }

        if (onFadeCompleted != null)
        {
            // The callback is cleared before it runs, so it fires at most once per fade.
            onFadeCompleted();
        }
    }
}
