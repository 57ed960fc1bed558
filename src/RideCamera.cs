/*
 * Drives the ride camera as a state machine of RideCameraState objects, and reacts to game events
 * with shakes, sounds and the respawn fade. Initialize enters the base state, UpdateCamera
 * forwards to the current state, and SetCurrentState passes values from the old state to the new
 * one. On a respawn request the camera switches to the slowdown state, which calls
 * FadeInBlackScreen. When that fade ends, StartRespawnSequence waits, fades out, moves the path to
 * the stored point and returns to the base state.
 */
using UnityEngine;
using JalriZa.Extensions;
using System.Collections;

public class RideCamera : Context
{
    private const float MIN_POINT_DEPTH = 0.1f;
    /// <summary>
    /// Shared key for the big-air loop, so play, stop and remove all act on the same looping sound.
    /// </summary>
    private const string AIR_SFX_TAG = "AIR_SFX_TAG";
    private const float BIG_AIR_LOW_PASS_AUDIO_VALUE = 2000f;

    private PlayerController m_Player;

    [Header("Camera")]
    [SerializeField] private Camera m_Camera;

    [Header("Camera Shake")]
    [SerializeField] private CameraShake m_ShakeEffect;

    [Header("DEBUGGING")]
    [SerializeField] private bool m_DrawLookAt = false;
    [SerializeField] private bool m_DrawForward = false;

    [Header("Respawn Transition")]
    [SerializeField] private Renderer m_BlackScreen;
    [SerializeField] private float m_FadeInTime = 1f;
    [SerializeField] private float m_PauseTime = 1f;
    [SerializeField] private float m_FadeOutTime = 1f;

    [Header("SFX")]
    [SerializeField] private AudioClip m_HeavyLandingSFX;
    [SerializeField] private AudioClip m_BigAirSFXStart;
    [SerializeField] private AudioClip m_BigAirSFXLoop;
    [SerializeField] private AudioClip m_BigAirSFXEnd;

    /// <summary>
    /// Respawn point on the path. OnRespawnRequired sets it and the slowdown state reads it through
    /// SlowDownPlayerPosition. It keeps its last value when a request carries no float depth.
    /// </summary>
    private Vector3 m_RespawnPathPoint = Vector3.zero;

    private bool m_IsInitialized;

    public bool DrawLookAt{ get { return m_DrawLookAt; } }
    public bool DrawForward{ get { return m_DrawForward; } }
    public Camera PerspectiveCamera { get { return m_Camera; } }
    public PlayerController Player { get { return m_Player; } }
    public Vector3 SlowDownPlayerPosition { get { return m_RespawnPathPoint; } }

    private RideCameraState CameraState { get { return m_CurrentState as RideCameraState; } }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        GameEvents.Unregister(GameEvent.OnDynamicObstacleTriggered, this);
        GameEvents.Unregister(GameEvent.OnObstacleHit, this);
        GameEvents.Unregister(GameEvent.OnRespawnRequired, this);
        GameEvents.Unregister(GameEvent.OnHeavyLanding, this);
        GameEvents.Unregister(GameEvent.OnCameraObstacleHit, this);

        StopBigAirSFX(true);
    }

    public void Initialize(PlayerController player)
    {
        m_Player = player;

        // Event registration runs only on the first call, so repeated Initialize calls do not
        // register twice. The black screen reset and the base state switch run on every call.
        if (!m_IsInitialized)
        {
            m_IsInitialized = true;
            m_Player = player;

            GameEvents.Register(GameEvent.OnDynamicObstacleTriggered, this);
            GameEvents.Register(GameEvent.OnObstacleHit, this);
            GameEvents.Register(GameEvent.OnRespawnRequired, this);
            GameEvents.Register(GameEvent.OnHeavyLanding, this);
            GameEvents.Register(GameEvent.OnCameraObstacleHit, this);
        }        

        m_BlackScreen.SetRendererAlpha(0f);
        m_BlackScreen.gameObject.SetActive(false);

        SetCurrentState(eCameraStateId.BASE_STATE);

        if (CameraState != null)
        {
            CameraState.SetInitialValues();
        }
    }

    public void UpdateCamera()
    {
        if (CameraState != null)
        {
            CameraState.UpdateCamera();
        }
    }
    
    public override void SetCurrentState(string stateId)
    {
        // Before the switch, the target state copies from the current one so camera values carry
        // across. On the first switch there is no current state, so nothing is copied.
        if (CameraState != null)
        {
            RideCameraState state = GetState(stateId) as RideCameraState;
            
            if (state != null)
            {
                state.CopyFrom(CameraState);
            }
        }

        base.SetCurrentState(stateId);
    }

    public void FadeInBlackScreen()
    {
        m_BlackScreen.gameObject.SetActive(true);

        // StartRespawnSequence is passed as the callback for the fade to alpha 1.
        StartCoroutine(m_BlackScreen.FadeRenderer(1f, m_FadeInTime, StartRespawnSequence));
    }

    public void ToggleSideCamera()
    {
        if (m_CurrentState is SideCameraState)
        {
            SetCurrentState(eCameraStateId.BASE_STATE);
        }
        else
        {
            SetCurrentState(eCameraStateId.SIDE_STATE);
        }
    }

    public void PlayBigAirSFX()
    {
        AudioManager.Instance.EnableInGameLowPassFilter(BIG_AIR_LOW_PASS_AUDIO_VALUE);
        // The loop starts only if it is not already playing, so repeated calls do not stack
        // sounds. The low-pass filter is still enabled on every call.
        if (!AudioManager.IsInstanceNull && !AudioManager.Instance.IsLoopingSFXPlaying(AIR_SFX_TAG))
        {
            AudioManager.Instance.PlayLoopingSFX(AIR_SFX_TAG, m_BigAirSFXStart, m_BigAirSFXLoop, m_BigAirSFXEnd);
        }
    }

    public void StopBigAirSFX(bool immediate = false)
    {
        if (!AudioManager.IsInstanceNull)
        {
            AudioManager.Instance.DisableLowPassFilter();
            if (AudioManager.Instance.IsLoopingSFXPlaying(AIR_SFX_TAG))
            {
                // OnDestroy passes true to remove the loop at once; the other callers use
                // StopLoopingSFX.
                if (immediate)
                {
                    AudioManager.Instance.RemoveLoopingSFX(AIR_SFX_TAG);
                }
                else
                {
                    AudioManager.Instance.StopLoopingSFX(AIR_SFX_TAG);
                }
            }
        }
    }

    private void StartRespawnSequence()
    {
        StartCoroutine(FadeOutBlackScreenCoroutine());
    }

    private IEnumerator FadeOutBlackScreenCoroutine()
    {
        float t = 0f;
        // Waits m_PauseTime in scaled time. Even with zero pause the loop yields once, since 0 <=
        // 0.
        while (t <= m_PauseTime)
        {
            yield return null;
            t += Time.deltaTime;
        }

        StartCoroutine(m_BlackScreen.FadeRenderer(0f, m_FadeOutTime, () =>
        {
            m_BlackScreen.gameObject.SetActive(false);
        }));

        // These lines run right after the fade-out starts, not after it ends, so the camera moves
        // to the respawn point while the screen is still nearly dark.
        FrameUpdateVariables.SetCurrentPathRatioToDepth(m_RespawnPathPoint);
        SetCurrentState(eCameraStateId.BASE_STATE);
        GameEvents.Fire(GameEvent.OnRespawned, this);
    }

    private void OnDynamicObstacleTriggered(object sender, params object[] args)
    {
        if (m_ShakeEffect != null)
        {
            m_ShakeEffect.StartShake();
        }
    }

    private void OnObstacleHit(object sender, params object[] args)
    {
        if (m_ShakeEffect != null)
        {
            m_ShakeEffect.StartShake();
        }
    }

    private void OnHeavyLanding(object sender, params object[] args)
    {
        if (m_ShakeEffect != null)
        {
            m_ShakeEffect.StartShake();
        }

        StopBigAirSFX();

        AudioManager.Instance.PlaySFX(m_HeavyLandingSFX);
    }

    private void OnRespawnRequired(object sender, params object[] args)
    {
        StopBigAirSFX();

        // Only a boxed float matches. A double or int argument leaves the previous respawn point
        // in place.
        if (args.Length > 0 && args[0] is float)
        {
            m_RespawnPathPoint = FrameUpdateVariables.FindPathPointAtDepth((float) args[0]);
        }

        SetCurrentState(eCameraStateId.SLOWDOWN_STATE);
    }

    private void OnCameraObstacleHit(object sender, params object[] args)
    {
        // Forwards the obstacle's camera state to the current state, whose override decides
        // whether to act on it.
        if (args.Length > 0 && args[0] is CameraTriggerObstacle && CameraState != null)
        {
            CameraState.CameraTrigger(((CameraTriggerObstacle) args[0]).CameraState);
        }
    }
}
