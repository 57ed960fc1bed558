using System;
using System.Collections;
using UnityEngine;

namespace Scroller.Rotation
{
	/// <summary>
	/// Object that server as placeholders for every scrollable item.
	/// The actual scrollable item that containst customized visuals are stored as children.
	/// </summary>
	public class RotationScrollItemContainer : MonoBehaviour, IEnumerator
	{
		/// <summary>The elements that the pane displays</summary>
		protected ScrollableObject m_ScrollableObject;

		/// <summary>
		/// Index of the element in the scrolling list
		/// </summary>
		public int ScrollIndex {
			get; set;
		}

		/// <summary>
		/// The 'RotationScroller' that stores this element,  ands determines the state visibility
		/// when it rotates in and out of the visible range
		/// </summary>
		public RotationScroller ParentScroller {
			get; set;
		}

		/// <summary>Flags when the ScrollableObject is visible or not.</summary>
		[ReadOnly]
		[SerializeField]
		private bool m_Isvisible;

		/// <summary>
		/// Flags when the ScrollableObject is visible or not.
		/// </summary>
		public bool IsVisible {
			get {
				return m_Isvisible;
			}
			set {
				m_Isvisible = value;
			}
		}

		/// <summary>Flag that makes this container stays visible even if its visibility calculatoni says otherwise.</summary>
		private bool m_KeepVisible;

		/// <summary>
		/// Flag that makes this container stays visible even if its visibility calculatoni says otherwise.
		/// </summary>
		public bool KeepVisible {
			get {
				return m_KeepVisible;
			}
			set {
				m_KeepVisible = value;
			}
		}

		/// <summary>
		/// The specific <see cref="ScrollableObject"/> that is managed by this <see cref="RotationScrollItemContainer"/>
		/// This can be null because <see cref="RotationScrollItemContainer"/> can't be disabled, so this reference is the
		/// only way to know if the current scroller is initialized or not, ie. if it has an assigned ScrollableObject or
		/// not.
		/// </summary>
		public ScrollableObject ScrollableObject => m_ScrollableObject;

		private void OnDrawGizmosSelected() {
		}

		public void UpdateVisibility() {
			if (!PauseManager.IsInstanceNull && PauseManager.Instance.IsPaused) {
				return;
			}

			// Do not recalculate visivility if it's marked as must stay visible or needs to stay visible ...
			if (!KeepVisible || !IsVisible) {

				// ... else just update the visibility
				if (CalculateVisiablity()) {
					// If this is new and thus affects visibility
					if (!m_Isvisible) {
						OnItemBecameVisible();
					}

				} else {
					// If this is new and thus affects visibility
					if (m_Isvisible) {
						OnItemBecameInvisible();
					}
				}
			}
		}

		public bool CalculateVisiablity() {
			if (ParentScroller != null) {
				// Calculate absolute angle and normalize it so it is between 0-360
				// Adding 450 keeps -90 at -90 instead of mapping it to 270, which would be a false positive
				float angle = (transform.eulerAngles.z + 450.0f) % 360.0f;
				if (angle < 0.0f)
					angle = (angle + 360.0f) % 360.0f;
				if (angle >= 270 && angle < 360)
					angle -= 360.0f;

				// Do the angle calculations
				float angleDifference = Mathf.Abs(angle - ParentScroller.BaseAngle);
				// A strict half-angle test: with VisibleAngle 90 and BaseAngle 0, only angles
				// strictly between -45 and 45 are visible.
				if (angleDifference < ParentScroller.VisibleAngle / 2f) {
					return true;
				}
			}

			return false;
		}

		public void OnItemBecameVisible() {
			if (!m_Isvisible) {
				OnItemBecameVisible(GetScrollableObject());
			}
		}

		// Callback function to display the item in question in the pane
		public virtual void OnItemBecameVisible(ScrollableObject target) {
			if (!m_Isvisible) {
				m_ScrollableObject = target;

				// Notify the parent scroller
				ParentScroller.OnElementVisibiltyChanged(m_ScrollableObject, true);

				if (null != m_ScrollableObject) {
					// Enable Scrollable Object
					m_ScrollableObject.Show();

					// Reparent element to this. This does sliding and stuff
					m_ScrollableObject.OnChangedParent(transform);

					IsVisible = true;
				}
			}
		}

		public virtual void OnItemBecameInvisible() {
			if (m_Isvisible) {
				// Take back element from the pane
				if (null != m_ScrollableObject) {
					// Teardown order: notify the scroller, return the object to the pool, then
					// hide it and drop the reference.
					ParentScroller.OnElementVisibiltyChanged(m_ScrollableObject, false);

					// Give up the item to the parent scroller so that it cn be reused
					TakeBackScrollableObject(m_ScrollableObject);

					// Disable scrollable object.
					m_ScrollableObject.Hide();

					// Release reference to the scrollable object
					m_ScrollableObject = null;
				}

				// Cleared even when no object was held, so the state always goes back to
				// invisible.
				IsVisible = false;
			}
		}

		protected virtual ScrollableObject GetScrollableObject() {
			return ParentScroller.GetScrollableObject();
		}

		protected virtual void TakeBackScrollableObject(ScrollableObject scrollableObject) {
			ParentScroller.TakeBackScrollableObject(scrollableObject);
		}

		#region IEnumerator
		/// <summary>
		/// Forwards one step to the held object's own enumerator; with nothing assigned,
		/// enumeration ends at once.
		/// </summary>
		public virtual bool MoveNext() {
			// At initialization time the scrollable object might not be set, so we leave if it's null
			if (null == m_ScrollableObject) {
				return false;
			}

			IEnumerator iVisual = m_ScrollableObject;
			return iVisual.MoveNext();
		}

		void IEnumerator.Reset() {

		}

		object IEnumerator.Current {
			get {
				return null;
			}
		}
		#endregion
	}
}
