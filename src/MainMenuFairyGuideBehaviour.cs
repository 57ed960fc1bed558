/*
 * Drives a fairy guide on the main menu through a small state machine that reacts to view and
 * carousel-scroller notifications. While the user drags the carousel, Update calls ScrollUpdate,
 * which shifts the fairy by the selected item's per-frame movement and clamps it near the screen
 * edge. When scrolling snaps or a view opens, the fairy flies to a centre or top anchor on
 * whichever side it is on. Trophy-button pointing blocks all notification handling until another
 * move sets a different state. A repeating idle timer makes the fairy giggle only while it rests.
 */
#region Using Directives

using UnityEngine;
using System;
using TelraTia.Extensions;

#endregion

/// <summary>
/// Main menu Fairy Guide Behaviour.
/// Handles the main menu fairy guide behaviour
/// </summary>
public class MainMenuFairyGuideBehaviour : FairyGuideBehaviour
{
    /// <summary>
    /// Current activity of the fairy; OnNotify, MoveToIdle and OnIdleTimerDone each check it before
    /// acting.
    /// </summary>
    public enum eState
    {
        IDLE,               // The fairy guide is idle and not moving the transform
        MOVE_TO_IDLE,       // The fairy guide is moving to it's idle anchor
        IDLE_LOOK_AT,       // The fairy guide is moving to look at a character
        /// <summary>
        /// Following the selected carousel item while the user drags; only this state makes Update
        /// call ScrollUpdate.
        /// </summary>
        SCROLLING_ON_SCREEN,
        /// <summary>
        /// Clamped at the screen edge; ScrollUpdate stops running until OnScrollerStart sets
        /// SCROLLING_ON_SCREEN again.
        /// </summary>
        SCROLLING_OFF_SCREEN,
        MOVE_TO_TRANSITION, // The guide is moving offscreen for a view transition
        TROPHY_BUTTON_POINT, // the guide is moving to point at the trophy button
    }

    private static readonly Vector3 FAIRY_GUIDE_SCALE = new Vector3(175, 175, 175);

    /// <summary>
    /// Normal flight speed, set in Initialize and restored after LoopAroundStable's temporary
    /// speed.
    /// </summary>
    private const float FAIRY_GUIDE_SPEED = 450f;

    // How far the fairy can get off screen when the character is wide.
    private const float SCREEN_EDGE_BUFFER = 100;

    /// <summary>
    /// Duration given to the idle timer each time OnIdleTimerDone restarts it.
    /// </summary>
    private const float IDLE_TIME = 8f;

    [SerializeField] private CarouselScrollItemController m_ScrollItemController;

    [Header("Positions")]
    [SerializeField] private Transform m_OffscreenAnchor;

    [SerializeField] private Transform m_CenterRightAnchor;

    [SerializeField] private Transform m_CenterLeftAnchor;

    [SerializeField] private Transform m_TopRightAnchor;

    [SerializeField] private Transform m_TopLeftAnchor;

    [SerializeField] private Transform m_TrophyAnchor;

    [SerializeField] private Transform m_TrophyAnchorFromOffScreenTrophy;

    [SerializeField] private Transform m_OffScreenTrophyAnchor;

    [Header("Paths")]
    [SerializeField] protected BezierPath m_LoopAroundStable;

    [Header("Look At")]
    [SerializeField] private Transform m_FlyingLookAt;

    [Header("Pulse Hint")]
    [SerializeField] private Transform m_PulseHintTransform;

    [SerializeField] private PulseTapHint m_PulseHint;

    /// <summary>
    /// Repeats for the whole lifetime of the behaviour: OnIdleTimerDone restarts it each time, and
    /// only LoopAroundStable pauses it.
    /// </summary>
    private Timer m_IdleTimer = new Timer( 0f );

    /// <summary>
    /// Transform of the carousel item being followed; null means ScrollUpdate does nothing.
    /// </summary>
    private Transform m_SelectedItemContainer;

    /// <summary>
    /// Item position seen on the previous frame, so ScrollUpdate moves the fairy by the per-frame
    /// delta rather than the total drag.
    /// </summary>
    private Vector3 m_LastSelectedItemPosition;

    private bool m_IsFTUX = false;
    private eState m_State;

	// MonoBehaviour ==========================================================
	
	private void Update()
	{
        // Returning before the timer update also freezes the idle countdown while paused.
        if( PauseManager.Instance.IsPaused )
        {
            return;
        }

        switch( m_State )
        {
            case eState.SCROLLING_ON_SCREEN:
                ScrollUpdate();
                break;
            case eState.IDLE:
            case eState.MOVE_TO_IDLE:
                // Clears the look-at target set by OnScrollerStart, every frame, so the fairy
                // stops facing the scroll target once it heads back to rest.
                m_FairyGuide.RemoveLookAt();
                break;
        }

        m_IdleTimer.Update();
	}


    public override void OnNotify( ISubject aSubject, object aArgs )
    {
        base.OnNotify(aSubject, aArgs);

        // While pointing at the trophy button every view and scroller notification is ignored;
        // MoveAwayFromTrophyAnchor or arrival at the offscreen trophy anchor lifts this.
        if( m_State != eState.TROPHY_BUTTON_POINT )
        {
            if( aArgs is View.eStateId )
            {
                if( (View.eStateId)aArgs == View.eStateId.OPENED )
                {
                    // Forced, so the fairy returns to rest from any state, including offscreen
                    // transitions.
                    MoveToIdle( true );
                }
            }
            else if( aArgs is CarouselItemManager.eScrollerNotification )
            {
                if( (CarouselItemManager.eScrollerNotification)aArgs == CarouselItemManager.eScrollerNotification.SCROLL_STARTED )
                {
                    OnScrollerStart();
                }
                else if( (CarouselItemManager.eScrollerNotification)aArgs == CarouselItemManager.eScrollerNotification.SCROLL_TOUCH_MOVE )
                {
                    OnScrollerMove();
                }
                else if( (CarouselItemManager.eScrollerNotification)aArgs == CarouselItemManager.eScrollerNotification.SCROLL_TOUCH_END )
                {
                    // Dropping the container stops ScrollUpdate from following; the next
                    // SCROLL_TOUCH_MOVE will pick the selected item again through OnScrollerMove.
                    m_SelectedItemContainer = null;
                }
                else if( (CarouselItemManager.eScrollerNotification)aArgs == CarouselItemManager.eScrollerNotification.SNAPPED )
                {
                    m_SelectedItemContainer = null;

                    // Not forced: the fairy only moves if it was scrolling or looking at
                    // something.
                    MoveToIdle();
                }
            }
        }
    }

    public override void Initialize()
    {
        base.Initialize();

        // First-time experience is assumed while no achievement reward has been earned; it decides
        // between the centre and top rest anchors.
        m_IsFTUX = AchievementManager.Instance.GetNbRewardsEarned() == 0;

        m_FairyGuide.ResizeFairyGuide(FAIRY_GUIDE_SCALE);
        m_FairyGuide.FlightSpeed = FAIRY_GUIDE_SPEED;
        // The fairy starts parked at the offscreen anchor and enters when a view opens.
        m_FairyGuide.IdleAt(m_OffscreenAnchor.transform.position, true);
        m_FairyGuide.gameObject.ChangeLayersRecursively("UI");

        m_IdleTimer.m_OnDone = OnIdleTimerDone;
        m_IdleTimer.Start( IDLE_TIME );
    }

    public void MoveOffscreen(Action onDone=null)
    {
        m_State = eState.MOVE_TO_TRANSITION;
        m_FairyGuide.MoveToPosition(m_OffscreenAnchor.position, eFairyGuideStateId.IDLE_STATE, onDone, Space.World);
    }

    public void MoveToTrophyAnchor(Space pathSpace = Space.World, bool offScreenForStore = false, Action onDone=null )
    {
        Vector3 point = offScreenForStore ? m_TrophyAnchorFromOffScreenTrophy.position : m_TrophyAnchor.position;

        m_FairyGuide.PointDirection = FairyGuideContext.ePointDirection.RIGHT;
		m_FairyGuide.MoveToPosition(point, eFairyGuideStateId.TAP_ME_STATE, onDone, pathSpace );
        // Set after the move starts; the caller's onDone fires on arrival but the state stays here
        // until another move replaces it.
        m_State = eState.TROPHY_BUTTON_POINT;
    }
    
    public void MoveAwayFromTrophyAnchor()
    {
        // Setting a non-trophy state first re-enables OnNotify handling, and OnIdleReached later
        // turns it into IDLE.
        m_State = eState.MOVE_TO_IDLE;

        StopPulseHint();

        MoveToTop();
    }

    public void LoopAroundStable( float flightSpeed, Action onDone=null )
    {
        // Without a path nothing happens and onDone is never invoked.
        if( m_LoopAroundStable != null )
        {
            m_LoopAroundStable.PreCalculatePoints();

            Action onDoneAction = ()=>
            {
                // Completion undoes the temporary changes: the idle timer resumes and the normal
                // speed returns.
                m_IdleTimer.Start();
                m_FairyGuide.FlightSpeed = FAIRY_GUIDE_SPEED;

                if( onDone != null )
                {
                    onDone();
                }
            };

            m_FairyGuide.FlightSpeed = flightSpeed;

            // Pausing the timer keeps the fairy from giggling mid-loop; cancelling movement and
            // clearing callbacks drops any pending OnIdleReached from an earlier move.
            m_IdleTimer.Stop();
            m_FairyGuide.CancelMovement();
            m_FairyGuide.ClearCallbacks();

            m_FairyGuide.FollowPath( m_LoopAroundStable, eFairyGuideStateId.IDLE_STATE, onDoneAction );
        }
    }

    public void AdjustForStorePopup( bool trophyFtux = false )
    {
        if( trophyFtux )
        {
            MoveTrophyOffScreen();
        }
        else
        {
            MoveOffscreen();
        }
    }

    public void PlayPulseHint()
    {
        m_PulseHint.transform.position = m_PulseHintTransform.position;
        
        m_PulseHint.gameObject.SetActive( true );
        // Restarting on done makes the hint loop until StopPulseHint clears this delegate.
        m_PulseHint.OnDoneDelegate = m_PulseHint.StartHint;
        m_PulseHint.StartHint();
    }

    public void StopPulseHint()
    {
        // Cleared before stopping so the hint is not started again when it ends.
        m_PulseHint.OnDoneDelegate = null;
        m_PulseHint.StopHint();

        m_PulseHint.gameObject.SetActive( false );
        m_PulseHint.transform.position = Vector3.zero;
    }

    public void MoveToIdle( bool force = false )
    {
        // Unforced calls are ignored while resting, already returning, moving offscreen or
        // pointing at the trophy.
        if( m_State == eState.IDLE_LOOK_AT || m_State == eState.SCROLLING_ON_SCREEN || m_State == eState.SCROLLING_OFF_SCREEN || force )
        {
            m_State = eState.MOVE_TO_IDLE;

            if( m_IsFTUX )
            {
                MoveToCenter();
            }
            else
            {
                MoveToTop(Space.World);
            }
        }
    }
    
    private void ScrollUpdate()
    {
        if( m_SelectedItemContainer != null )
        {
            Vector3 updatedPos = m_FairyGuide.FairyGuide.transform.position;
            
            float difference = m_SelectedItemContainer.position.x - m_LastSelectedItemPosition.x;
            
            updatedPos.x += difference;
            
            // Bound is half the screen width plus the buffer; for a 1080-pixel-wide screen that is
            // 640, so a fairy at x 600 whose item moved +60 lands at 660 and is clamped to 640.
            float halfWidth = Screen.width / 2f + SCREEN_EDGE_BUFFER;
            
            if( updatedPos.x > halfWidth )
            {
                // Leaving SCROLLING_ON_SCREEN stops further ScrollUpdate calls; the container
                // stays set, so OnScrollerMove will not restart following until a touch end clears
                // it.
                m_State = eState.SCROLLING_OFF_SCREEN;
                
                updatedPos.x = halfWidth;
            }
            else if( updatedPos.x < -halfWidth )
            {
                m_State = eState.SCROLLING_OFF_SCREEN;
                
                updatedPos.x = -halfWidth;
            }
            
            m_FairyGuide.FairyGuide.transform.position = updatedPos;
            
            // Stored after moving so the next frame's difference covers only that frame.
            m_LastSelectedItemPosition = m_SelectedItemContainer.position;
        }
    }
    
    private void MoveToCenter()
    {
        // Side is chosen by the sign of the fairy's x; exactly 0 counts as left, and the pointing
        // direction below follows the same rule.
        Vector3 destination = m_FairyGuide.FairyGuide.transform.position.x > 0 ? m_CenterRightAnchor.position : m_CenterLeftAnchor.position;
        
        m_FairyGuide.PointDirection = m_FairyGuide.FairyGuide.transform.position.x > 0 ? FairyGuideContext.ePointDirection.RIGHT : FairyGuideContext.ePointDirection.LEFT;
        // OnIdleReached sets IDLE on arrival, which allows the idle giggle.
        m_FairyGuide.MoveToPosition(destination, eFairyGuideStateId.TAP_ME_STATE, OnIdleReached, Space.World );
    }
    
    private void MoveToTop( Space pathSpace = Space.World )
    {
        Vector3 destination = m_FairyGuide.FairyGuide.transform.position.x > 0 ? m_TopRightAnchor.position : m_TopLeftAnchor.position;
        
        m_FairyGuide.PointDirection = m_FairyGuide.FairyGuide.transform.position.x > 0 ? FairyGuideContext.ePointDirection.RIGHT : FairyGuideContext.ePointDirection.LEFT;
		m_FairyGuide.MoveToPosition(destination, eFairyGuideStateId.TAP_ME_STATE, OnIdleReached, pathSpace );
    }

    private void MoveTrophyOffScreen( Space pathSpace = Space.World )
    {
        StopPulseHint();
        // Keeps OnNotify blocked during the flight; OnIdleReached on arrival sets IDLE and
        // unblocks it.
        m_State = eState.TROPHY_BUTTON_POINT;

        Vector3 destination = m_OffScreenTrophyAnchor.position;

        m_FairyGuide.MoveToPosition(destination, eFairyGuideStateId.IDLE_STATE, OnIdleReached, pathSpace );
    }
    
    private void OnScrollerStart()
    {
        // Finds the container whose item id matches the carousel's selected component; List.Find
        // gives null when none matches, and then nothing changes.
        GameObject selectedContainer = m_ScrollItemController.ItemContainers.Find( delegate( GameObject contatiner )
                                                                              {
            return contatiner.GetComponent< ItemContainer >().m_ItemId == m_ScrollItemController.GetSelectedComponent().ItemId;
        } );
        m_SelectedItemContainer = selectedContainer != null ? selectedContainer.transform : null;
        
        if( m_SelectedItemContainer != null )
        {
            m_LastSelectedItemPosition = m_SelectedItemContainer.position;
            
            m_State = eState.SCROLLING_ON_SCREEN;
            
            // Moves the look-at target to the fairy's height, keeping only its own x and z.
            m_FlyingLookAt.position = new Vector3( m_FlyingLookAt.position.x, m_FairyGuide.FairyGuide.transform.position.y, m_FlyingLookAt.position.z );
            
            // Cancelling and clearing callbacks stops a pending OnIdleReached from setting IDLE in
            // the middle of the scroll.
            m_FairyGuide.CancelMovement();
            m_FairyGuide.ClearCallbacks();
            
            m_FairyGuide.SetIdleState();
            m_FairyGuide.SetLookAt( m_FlyingLookAt );
            m_FairyGuide.SetLookAtState( false );
            m_FairyGuide.FairyGuide.IsHovering = false;
            
        }
    }
    
    private void OnScrollerMove()
    {
        if( m_SelectedItemContainer == null )
        {
            // Picks up the selected item again after a touch end cleared it, so following resumes
            // on the next drag.
            OnScrollerStart();
        }
    }

    private void OnIdleReached()
    {
        m_State = eState.IDLE;
    }
    
    private void OnIdleTimerDone()
    {
        // Giggles only at rest; the timer is restarted either way so the check repeats.
        if( m_State == eState.IDLE || m_State == eState.IDLE_LOOK_AT )
        {
            m_FairyGuide.SetGigglingState( eFairyGuideStateId.TAP_ME_STATE, null );
        }
        m_IdleTimer.Start( IDLE_TIME );
    }
}
