using System;
using UnityEngine;

namespace Scroller.Rotation
{
	/// <summary>
	/// A rotation scroller that can be dragged in X or Y axis.
	/// First it does some momentum and then snaps to nearest element
	/// </summary>
	public class DraggedRotationScroller : RotationScroller, ITouchable
	{
		// This is a magic number that is used to snap to visible elements
		// When an element stops in the middle of a visible angle and this value is below the velocity 
		// of the rotation, it will snap to the element in the center
		protected const float SNAPPING_SPEED = 50;

		protected const int DEFAULT_LAYER = 0;
		protected const int UI_LAYER = 5;    // References to Unity "User Interface" Layer
		protected const int GUI_LAYER = 8;

		/// <summary>An action that is called at the beginning of a touch</summary>
		public Action OnTouchBeginAction;
		/// <summary>An action that is called when a touch is moved</summary>
		public Action OnTouchMovedAction;
		/// <summary>An action that is called when a touch is ended</summary>
		public Action OnTouchEndedAction;
		/// <summary>An action that is called when a new item is selected</summary>
		public Action<ScrollableObject> OnItemSelected;

		/// <summary>Flag that is TRUE when the the scroller is being touched</summary>
		protected bool m_IsTouching;
		/// <summary>Flag that is TRUE when the scroller is rotating</summary>
		protected bool m_IsRotating;
		/// <summary>Flag that is TRUE when the scroller snaps to visible elements</summary>
		[SerializeField]
		protected bool m_SnapToItem = false;

		/// <summary>The camera in which context to map the touches. When the scroller is in a GUI layer, this is set to GUI camera</summary>
		protected Camera m_ReferenceCamera;
		/// <summary>Used to check if the layer to which the scrollerr belongs to is changed</summary>
		protected int m_GameObjectLayer;

		/// <summary>Priority of this scroller's touch compared to others</summary>
		[Header("Touch Management")]
		[SerializeField]
		protected TouchHandler.Priority m_TouchPriority = TouchHandler.Priority.Lowest;
		/// <summary>
		/// Flag that determines if this obejct should swallow any touches it comes across.
		/// "Swallow" means disable other components that are hit by the touch.
		/// </summary>
		[SerializeField]
		protected bool m_SwallowsTouches = true;

		/// <summary>Flag that determines if this object should handle multiple touches</summary>
		[SerializeField]
		protected bool m_HandleMultipleTouch = true;

		/// <summary>Flag that determines if this obejct should cancel previous touches</summary>
		[Tooltip("Functionality only available when HandleMultipleTouch is TRUE.")]
		[SerializeField]
		protected bool m_CancelPreviousTouches = true;

		protected string m_LastItemSelected = string.Empty;

		/// <summary>The speed with which to snap to the nearest element</summary>
		[SerializeField]
		protected float m_SnapSpeed = SNAPPING_SPEED;

		protected override void Awake() {
			base.Awake();

			// Camera needs to assigned before the touch component
			m_ReferenceCamera = CameraManager.Instance.MainCamera;
		}

		protected override void Update() {
			base.Update();

			// Check if the reference camera has changed (eg. this object has changed a layer)
			UpdateReferenceCamera();

			// Base class has checks for this already, but we can't cache a coroutine outside a class inherited from MonoBehaviour
			if ((!PauseManager.IsInstanceNull && PauseManager.Instance.IsPaused) || null != m_SnapToItemCoroutine) {
				return;
			}

			// ElementIndex is passed through the looped indexer, so an empty element list yields
			// null here instead of throwing.
			ScrollableObject element = this[ElementIndex];
			// Auto-scroll only reports newly reached items and never triggers a snap; the snap
			// logic below runs only for manual rotation.
			if (m_IsAutoScrolling) {
				if (null != element && m_LastItemSelected != element.ID) {
					m_LastItemSelected = element.ID;
					if (null != OnItemSelected) {
						OnItemSelected(element);
					}
				}

			} else {
				// While touched, or once the wheel counts as stopped, the current item is reported
				// and the snap flag is cleared so the next stop can snap again.
				if (!m_IsRotating || m_IsTouching) {
					if (null != element && m_LastItemSelected != element.ID) {
						m_LastItemSelected = element.ID;
						if (null != OnItemSelected) {
							OnItemSelected(element);
						}
					}

					m_IsSnappedToItem = false;

				} else {
					// Elements gets selected as soon as they appear
					if (m_IsRotating && null != element && m_LastItemSelected != element.ID) {
						m_LastItemSelected = element.ID;
						if (null != OnItemSelected) {
							OnItemSelected(element);
						}

					} else if (!IsTurningTo && m_SnapToItem && !m_IsSnappedToItem && null != element && element.ID == m_LastItemSelected) {
						Recenter(m_SnapSpeed, OnItemCentered);
						m_IsSnappedToItem = true;
					}
				}

				// Despite its name, m_IsRotating is true when momentum is about zero, so the snap
				// branch above runs on the frame after the wheel stops.
				m_IsRotating = Mathf.Approximately(m_Momentum, 0.0f);
			}
		}

		// Use this for initialization
		protected override void Start() {
			// Create a touchable component
			if (null == m_TouchableComponent) {
				m_TouchableComponent = new TouchableComponent(this, m_SwallowsTouches);
				m_TouchableComponent.RegisterTouchComponent(m_TouchPriority);

				// Assign parameters of touch handler
				m_TouchableComponent.getTouchHandler().m_HandleMultipleTouch = m_HandleMultipleTouch;
				m_TouchableComponent.getTouchHandler().m_CancelPreviousTouches = m_CancelPreviousTouches;
			}

			base.Start();
		}

		protected override void OnDestroy() {
			base.OnDestroy();

			if (null != m_TouchableComponent) {
				// Unregister this object with the touch listener
				m_TouchableComponent.UnregisterTouchComponent();
			}
		}

		/// <summary>
		/// Disable or Enable the scrolling
		/// </summary>
		public void DisableScrolling() {
			m_ScrollingEnabled = false;
		}

		public void EnableScrolling() {
			m_ScrollingEnabled = true;
		}

		/// <summary>
		/// Toggles the touch drag.
		/// </summary>
		public virtual void EnableTouch(bool isEnabled) {
			m_TouchableComponent.getTouchHandler().m_IsEnabled = isEnabled;
		}

		#region Touch Controls
		/// <summary>
		/// Raises the touch began event.
		/// </summary>
		public virtual bool OnTouchBegan(TouchEvent evt) {
			if (!m_ScrollingEnabled) {
				return false;
			}

			// If auto scrolling snap to a snapping item
			if (m_IsAutoScrolling) {
				// Recenter runs before the flag is cleared so auto-scroll is left aligned to an
				// item rather than mid-step.
				Recenter();
				m_IsAutoScrolling = false;
			}

			m_IsTouching = true;
			// Cleared first so a drag that starts while coasting does not keep applying the old
			// momentum.
			IsUnderMomentum = false;

			// Record initial touch positions
			m_CurrentMousePosition = evt.position;

			// Reset momentum
			m_Momentum = 0.0f;

			// Prevents other scrollers including the base ones from dragging around
			IsUnderMomentum = true;
			// Propagate states
			ApplyMomentumToParallaxedScrollers();
			// Reset after propagation so momentum stays off for the whole touch.
			IsUnderMomentum = false;

			// Custom callbacks
			if (null != OnTouchBeginAction) {
				OnTouchBeginAction();
			}

			// Stop any turnTo in progress
			if (IsTurningTo) {
				// Any turn-to in progress is stopped because the finger now controls the rotation.
				EndTurnTo();
			}

			// Allow touch input to continue
			return true;
		}

		/// <summary>
		/// Raises the touch moved event.
		/// </summary>
		public virtual void OnTouchMoved(TouchEvent evt) {
			// Get differernt points for calculations
			Vector3 currentMousePositionWorld = m_ReferenceCamera.ScreenToWorldPoint(evt.position);
			// m_CurrentMousePosition still holds the previous event's position here; it is
			// overwritten only after both angles are taken.
			Vector3 originalMousePosationWorld = m_ReferenceCamera.ScreenToWorldPoint(m_CurrentMousePosition);

			// Angle is calculated from the center of the scrolller to origial.
			// The 'natural' rotation is different from the 'momentum' rotation, which does weird 
			// things if done between a delta calculation from a current position to the momentum position.
			float originalRotation = Mathf.Rad2Deg * Mathf.Atan2(currentMousePositionWorld.y - m_CenterPoint.position.y, currentMousePositionWorld.x - m_CenterPoint.position.x);
			// The names are swapped: this is the angle of the previous touch. For example, 30
			// degrees now and 25 before give a delta of +5 degrees.
			float currentRotation = Mathf.Rad2Deg * Mathf.Atan2(originalMousePosationWorld.y - m_CenterPoint.position.y, originalMousePosationWorld.x - m_CenterPoint.position.x);

			// The Delta angle by which the object has been dragged
			float deltaRotation = Mathf.DeltaAngle(currentRotation, originalRotation);

			// Update scrolling momentum.  Limit momentum to maximun allowable
			m_Momentum = Mathf.Sign(deltaRotation) * Mathf.Clamp(Mathf.Abs(deltaRotation), 0, m_MaxAbsMomentum);

			// Store current touch position as old position
			m_CurrentMousePosition = evt.position;

			// Rotate on Touch
			RotateOnTouch();

			// Prevents other scrollers including the base ones from dragging around
			IsUnderMomentum = true;
			// Propagate momentum to paralleled scrollers
			ApplyMomentumToParallaxedScrollers();
			IsUnderMomentum = false;

			// Custom callbacks
			if (null != OnTouchMovedAction) {
				OnTouchMovedAction();
			}
		}

		/// <summary>
		/// Raises the touch ended event.
		/// </summary>
		public virtual void OnTouchEnded(TouchEvent evt) {
			// Momentum stays at the last drag delta; whether it keeps turning the wheel after
			// release depends on m_CarriesMomentum.
			m_IsTouching = false;

			// Unless we are using a damping function, continue from same momentum
			m_IsUnderMomentum = m_CarriesMomentum;

			// Custom callbacks
			if (null != OnTouchEndedAction) {
				OnTouchEndedAction();
			}
		}

		/// <summary>
		/// Update the camera we use to transfer touches around
		/// </summary>
		protected virtual void UpdateReferenceCamera() {
			// Compares with the cached layer, so the camera lookup happens only when the layer
			// changes; the cache starts at 0, so a Default-layer object keeps the camera set in
			// Awake.
			if (gameObject.layer != m_GameObjectLayer) {
				m_GameObjectLayer = gameObject.layer;

				switch (m_GameObjectLayer) {
				// UI and GUI layers map touches through the GUI camera; every other layer uses the
				// main camera.
				case UI_LAYER:
				case GUI_LAYER:
					m_ReferenceCamera = CameraManager.Instance.GUICamera;
					break;

				case DEFAULT_LAYER:
				default:
					m_ReferenceCamera = CameraManager.Instance.MainCamera;
					break;
				}
			}
		}

		/// <summary>
		/// Rotate on Touch
		/// </summary>
		protected virtual void RotateOnTouch() {
			// Rotate all elements around the center pivot, pass momentum to apply rotation
			RotateAround(m_Momentum);
		}

		/// <summary>
		/// Calles when an item is snalped to and centered
		/// Invokes the OnItemSelected event.  Triggers any gameplay functionality tied to that event.
		/// </summary>
		/// <param name="centeredObject">Scrollable object that is centered.</param>
		protected virtual void OnItemCentered(ScrollableObject centeredObject) {
			// Called by Recenter when the snap finishes. m_LastItemSelected is left unchanged, so
			// the centred item may be reported a second time.
			if (null != OnItemSelected) {
				OnItemSelected(centeredObject);
			}
		}
		#endregion
	}
}
