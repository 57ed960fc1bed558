using UnityEngine;
using System.Collections.Generic;
using TelraTia.Extensions;
using TelraTia.Events;
using JalriZa.Extensions;

/// <summary>
/// Shows the fairy as a UI hint: fades it in, plays a swipe path or tap bounce, and fades it out.
/// </summary>
public class HintFairyGuideBehaviour : FairyGuideBehaviour {
  
  protected const float FAIRY_FADE_TIME = 0.2f;

  [SerializeField]
  protected Vector3 m_FairyGuideScale = new Vector3(250.0f, 250.0f, 250.0f);
  [SerializeField]
  protected float m_FairySpeed = 800.0f;

  [Header("Positions")]
  [SerializeField]
  private FairyGuideContext.ePointDirection m_PointDirection = FairyGuideContext.ePointDirection.LEFT;

  protected System.Action m_OnHintDone;

  private Transform m_IdleTransform;

  protected List<Renderer> m_FairyRenderers = new List<Renderer>();

  #region Initialize

  public override void Initialize() {
    base.Initialize();

    // Init fairy guide
    m_FairyGuide.ResizeFairyGuide(m_FairyGuideScale);
    m_FairyGuide.FlightSpeed = m_FairySpeed;
    m_FairyGuide.PointDirection = m_PointDirection;
    m_FairyGuide.IsHandlingPauseManager = false;
    // The fairy is moved to the UI layer so the UI camera renders it.
    gameObject.ChangeLayersRecursively("UI");

    m_FairyRenderers = new List<Renderer>(m_FairyGuide.GetComponentsInChildren<Renderer>(true));
    // Starts invisible; every hint fades it in from alpha 0.
    m_FairyRenderers.SetRendererAlpha(0);
  }
  
	#endregion
  
  #region Hints Management
  /// <summary>
  /// Plays the swipe hint: run along the path, then fade out after reaching the goal
  /// </summary>
  public void PlaySwipeHint(BezierPath path, Vector3 startPosition, Transform orientationTransform = null, System.Action onDone = null) {
    // The path only starts after the fade-in completes, so the fairy is never seen moving before
    // it is visible.
    System.Action startFade = () => {
      m_OnHintDone = onDone;
      
      m_FairyGuide.SetOrientationTransform(orientationTransform);
      m_FairyGuide.FollowPath(path, eFairyGuideStateId.IDLE_STATE, OnFollowPathDone);
    };
    
    // Fade in
    m_FairyGuide.FairyGuide.transform.position = startPosition;
    this.StartStoppableCoroutine(m_FairyRenderers.FadeRenderer(1.0f, FAIRY_FADE_TIME, startFade));
  }
  
  /// <summary>
  /// Plays the tap hint: fly to a position and bounce there until this is stopped
  /// </summary>
  public void PlayTapMeHint() {
    // Does nothing until SetIdlePosition has supplied a target.
    if(m_IdleTransform != null) {
      // Cancels any swipe hint in progress so its completion callback cannot fire over the tap
      // hint.
      m_OnHintDone = null;
      m_FairyGuide.ClearCallbacks();
      iTween.Stop(m_FairyGuide.FairyGuide.gameObject);
      m_FairyGuide.ClearOrientation();
      // Force Particles to reach target
      m_FairyGuide.FairyGuide.ForceParticles = true;
      m_FairyGuide.TapMeAt(m_IdleTransform.position, true, m_PointDirection);
      // Fade in
      this.StartStoppableCoroutine(m_FairyRenderers.FadeRenderer(1.0f, FAIRY_FADE_TIME));
    }
  }
  
  /// <summary>
  /// Stops the hint and fades the fairy out
  /// </summary>
  public virtual void StopHint(System.Action onFadeDone = null, bool immediate = false) {
    // Stops running fades before the fade-out so a late fade-in cannot override it.
    StopAllCoroutines();
    
    this.StartStoppableCoroutine(m_FairyRenderers.FadeRenderer(0.0f, immediate ? 0.0f : FAIRY_FADE_TIME, onFadeDone));
    m_OnHintDone = null;
    m_FairyGuide.ClearCallbacks();
    iTween.Stop(m_FairyGuide.FairyGuide.gameObject);
  }
  
  public void SetIdlePosition(Transform idleTransform) {
    m_IdleTransform = idleTransform;
  }
  
  #endregion

  public void SetFairyAtTransform(Transform idleTransform) {
    m_FairyGuide.IdleAt(idleTransform.position, true);
  }
  
  #region Callbacks
  /// <summary>
  /// Callback for PlaySwipeHint() - Receives the fairy guide on the IDLE_STATE and fades it out
  /// </summary>
  private void OnFollowPathDone() {
    m_FairyGuide.ClearOrientation(false);

    this.StartStoppableCoroutine(m_FairyRenderers.FadeRenderer(0.0f, FAIRY_FADE_TIME));
    
    // Cleared after invoking so a hint callback runs at most once.
    if(m_OnHintDone != null) {
      m_OnHintDone();
      m_OnHintDone = null;
    }
  }
  #endregion
}
