using System;
using UnityEngine;

/// <summary>
/// A transition that either fades in an overlay or slides an overlay panel down,
/// while moving the cameras from the start height to the target height.
/// </summary>
public class TrophyTransitionController : BaseTransitionController
{
    //---------------------------------------------------------------------------//
    // CONSTANTS
    //---------------------------------------------------------------------------//
    // Y coordinates (local space) of the main transition panel for different states
    private const float PANEL_POSITION_UP = 405f;
    /// <summary>
    /// Panel stays on screen here between the slide-down and the slide-out; the up path lerps from
    /// 405 to this over TIME_FADE_IN.
    /// </summary>
    private const float PANEL_POSITION_DOWN_VISIBLE = 130f;
    private const float PANEL_POSITION_DOWN = -205f;
    // Transition timings
    private const float TIME_CAMERA_MOVE = 0.8f;
    private const float TIME_FADE_IN = 0.3f;
    /// <summary>
    /// Hide timings run against the sped-up clock once the camera move ends, so wall time is
    /// shorter than the constant suggests.
    /// </summary>
    private const float TIME_PANEL_HIDE_UP = 2.4f;
    private const float TIME_PANEL_SHOW_DOWN = 0.3f;
    private const float TIME_PANEL_HIDE_DOWN= 1.8f;
    /// <summary>
    /// Multiplier applied to the clock once the camera arrives, so the remaining panel animation
    /// finishes faster.
    /// </summary>
    private const float TIME_SPEED_UP = 5f;


    //-------------------------------------------------------------------------//
    // REFERENCES
    //-------------------------------------------------------------------------//
    [Header("Overlay Panels"),SerializeField]
    private Transform m_TransitionPanel = null;
    [SerializeField]
    private Renderer m_TransitionRenderer = null;


    //-------------------------------------------------------------------------//
    // DATA MEMBERS AND PROPERTIES
    //-------------------------------------------------------------------------//
    private float m_CurrentTime = 0f;
    private float m_CameraStartHeight = 0f;
    private Color m_RendererColor = Color.white;
    private float m_Speed = 1f;
    private Vector3 m_PanelPosition = Vector3.zero;
    private Vector3 m_CameraPosition = Vector3.zero;
    private event Action m_OnUpdate = null;

    //---------------------------------------------------------------------------//
    // MONOBEHAVIOUR METHODS
    //---------------------------------------------------------------------------//
    private new void Update()
    {
        if(SceneIsLoaded)
        {
            // Every running step reads this one shared clock, so steps added together stay in sync
            // and restarting it restarts them all.
            m_CurrentTime += Time.deltaTime * m_Speed;
            if(m_OnUpdate != null)
            {
                m_OnUpdate();
                // The chain is finished only when the last step unsubscribes itself, leaving the
                // delegate null.
                if(m_OnUpdate == null)
                {
                    OnTransitionDone();
                }
            }
        }
    }

    //---------------------------------------------------------------------------//
    // PUBLIC INTERFACE
    //---------------------------------------------------------------------------//
    public override void Initialize(eTransitionDirection direction, Action onMoveToTarget, Action onDone)
    {
        base.Initialize(direction, onMoveToTarget, onDone);

        // Position the overlay renderers
        float heightDifference = m_StartTransform.position.y - m_TargetTransform.position.y;
        // Centres the overlay halfway between the start and target heights, e.g. start 20 and
        // target 0 place it at y = 10.
        transform.position = new Vector3(0f, heightDifference * 0.5f, 0f);

        // Toggle screenshot renderers
        if(m_Direction == eTransitionDirection.UP)
        {
            m_UpwardScreenshotRenderer.enabled = false;
            m_DownwardScreenshotRenderer.enabled = true;
        }
        else
        {
            m_UpwardScreenshotRenderer.enabled = true;
            m_DownwardScreenshotRenderer.enabled = false;
        }

        // Remember initial positions for animations
        if(m_TransitionPanel != null)
        {
            m_PanelPosition = m_TransitionPanel.localPosition;
        }

        // Set up initial alpha value (for down direction) and position (for both directions)
        if(m_Direction == eTransitionDirection.DOWN)
        {
            m_RendererColor.a = 0f;
            if(m_TransitionRenderer != null)
            {
                // Alpha starts at 0 so the fade-in begins fully transparent.
                m_TransitionRenderer.material.color = m_RendererColor;
            }
        }    
        else
        {
            // The up direction starts the panel above view at 405, ready to slide down.
            m_PanelPosition.y = PANEL_POSITION_UP;
            UpdatePanelPosition();
        }    
    }    

    public override void StartTransition()
    {
        // Move camera to start position
        UpdateCameraPosition(m_StartTransform.position.y);
        // The camera move interpolates from the raw start height; each camera's scale and offset
        // are applied when positioning.
        if(m_Cameras.Count > 0)
        {
            m_CameraStartHeight = m_StartTransform.position.y;
        }

        // Set initial animation timer to 0 and update delegate
        m_CurrentTime = 0f;
        m_Speed = 1f;
        if(m_Direction == eTransitionDirection.DOWN)
        {
            m_OnUpdate += FadeTransitionIn;
        }
        else
        {
            m_OnUpdate += ShowTransitionPanelDown;
        }    
    }    

    //---------------------------------------------------------------------------//
    // PRIVATE INTERFACE
    //---------------------------------------------------------------------------//
    private void FadeTransitionIn()
    {
        // Increase color alpha
        float animAmount = m_CurrentTime / TIME_FADE_IN;
        if (animAmount >= 1f)
        {
            // Resetting the clock gives the following steps a shared zero; both start in the same
            // frame.
            m_CurrentTime = 0f;
            animAmount = 1f;

            m_OnUpdate -= FadeTransitionIn;
            m_OnUpdate += MoveCameraToTarget;
            m_OnUpdate += HideTransitionPanelUp;
            if(m_OnMoveToTarget != null)
            {
                // Cleared after the call so the callback fires once even if this branch runs
                // again.
                m_OnMoveToTarget();
                m_OnMoveToTarget = null;
            }
        }
        m_RendererColor.a = animAmount;
        if(m_TransitionRenderer != null)
        {
            m_TransitionRenderer.material.color = m_RendererColor;
        }
    }

    private void MoveCameraToTarget()
    {
        // Interpolate camera's Y position between start and target height
        float animAmount = m_CurrentTime / TIME_CAMERA_MOVE;
        if(animAmount >= 1f)
        {
            animAmount = 1f;
            // Once the camera arrives, any panel animation still running plays at five times
            // speed.
            m_Speed = TIME_SPEED_UP;
            m_OnUpdate -= MoveCameraToTarget;
        }
        // Hands a raw height to a method that applies each camera's scale and offset.
        UpdateCameraPosition(Mathf.LerpUnclamped(m_CameraStartHeight, m_TargetTransform.position.y, animAmount));
    }

    private void HideTransitionPanelUp()
    {
        // Move label UP
        float animAmount = m_CurrentTime / TIME_PANEL_HIDE_UP;
        if (animAmount >= 1f)
        {
            animAmount = 1f;
            m_OnUpdate -= HideTransitionPanelUp;
        }
        // Slides the panel from 0 up to 405, not from where it was left.
        m_PanelPosition.y = PANEL_POSITION_UP * animAmount;
        UpdatePanelPosition();
    }

    private void ShowTransitionPanelDown()
    {
        // Move label DOWN
        float animAmount = m_CurrentTime / TIME_FADE_IN;
        if (animAmount >= 1f)
        {
            m_CurrentTime = 0f;
            animAmount = 1f;
            m_OnUpdate -= ShowTransitionPanelDown;
            m_OnUpdate += MoveCameraToTarget;
            m_OnUpdate += HideTransitionPanelDown;
            if(m_OnMoveToTarget != null)
            {
                m_OnMoveToTarget();
                m_OnMoveToTarget = null;
            }
        }
        m_PanelPosition.y = Mathf.LerpUnclamped(PANEL_POSITION_UP, PANEL_POSITION_DOWN_VISIBLE, animAmount);
        UpdatePanelPosition();
    }

    private void HideTransitionPanelDown()
    {
        // Move label DOWN
        float animAmount = m_CurrentTime / TIME_PANEL_HIDE_DOWN;
        if (animAmount >= 1f)
        {
            animAmount = 1f;
            m_OnUpdate -= HideTransitionPanelDown;
        }
        // Slides from the visible spot at 130 down to -205, below view.
        m_PanelPosition.y = Mathf.LerpUnclamped(PANEL_POSITION_DOWN_VISIBLE, PANEL_POSITION_DOWN, animAmount);
        UpdatePanelPosition();
    }

    private void OnTransitionDone()
    {
        // Release screenshot texture
        Destroy(m_ScreenshotTexture);
        m_ScreenshotTexture = null;
        if(m_OnTransitionComplete != null)
        {
            m_OnTransitionComplete();
            m_OnTransitionComplete = null;
        }
    }
    private void UpdateCameraPosition(float cameraHeight)
    {
        foreach(sCameraInfo info in m_Cameras)
        {
            // Apply height to each camera, using its scale and offset
            if(info.Camera != null)
            {
                m_CameraPosition.x = info.Camera.transform.position.x;
                // Each camera maps the shared height through its own scale and offset, e.g. height
                // 10, scale 0.5, offset 2 give y = 7.
                m_CameraPosition.y = cameraHeight * info.Scale + info.Offset.y;
                m_CameraPosition.z = info.Camera.transform.position.z;
                info.Camera.transform.position = m_CameraPosition;
            }
        }
    }

    private void UpdatePanelPosition()
    {
        if(m_TransitionPanel != null)
        {
            m_TransitionPanel.localPosition = m_PanelPosition;
        }
    }
}
