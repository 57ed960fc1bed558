/*
 * Drives a radial scroller by rotating a center transform about its z axis. At initialization it
 * builds a ring of evenly spaced anchor containers parented to that center, and the anchor whose
 * angle is closest to the base angle decides which element has focus. Init or InitializeWithFocus
 * computes the radius and spacing, then creates, places and indexes the anchors. After that,
 * Update applies momentum and auto-scroll each frame and pulls anchors back onto the circle,
 * TurnTo lerps the rotation to an element through an update callback, and JumpTo resets the
 * rotation and refills the anchors around a target. Each rotation path ends in UpdateAnchors, and
 * momentum is passed on, scaled, to the parallax scrollers.
 */
using TelraTia.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Scroller.Rotation
{
    /// <summary>
    /// An instance of a RotationScroller defines a radial object, where elements can circle around a center point 
    /// </summary>
    public class RotationScroller : SubjectObserver, IEnumerator
    {
        #region Delegates
        /// <summary>
        /// Raised through OnElementVisibiltyChanged with the element and whether it has just become
        /// visible.
        /// </summary>
        public delegate void VisabilityStateChangedDelegate(ScrollableObject target, bool becameVisiable);
        /// <summary>
        /// Invoked from ChangeFocus with the element that has just taken focus.
        /// </summary>
        public delegate void FocusChangedDelegate(ScrollableObject newFocus);

        /// <summary>
        /// Run by WaitForJumpToElementsToLoad after it has yielded once for each anchor that holds
        /// an element.
        /// </summary>
        public delegate void OnJumpToComplete();

        /// <summary>
        /// Receives the element in focus when a lerped turn finishes, or the requested target when
        /// StartTurn finds there is no time left to turn.
        /// </summary>
        public delegate void OnTurnCompleteDelegate(ScrollableObject turnTarget);
        #endregion

        /// <summary>
        /// A struct that defines which parrallax scrollers and who much influence they will receive
        /// </summary>
        [Serializable]
        public struct ParallaxRotationScroller
        {
            /// <summary>
            /// Multiplies this scroller's momentum before it is handed to Scroller, so 0.5 with
            /// momentum 10 passes 5.
            /// </summary>
            public float Influence;

            public RotationScroller Scroller;
        }

        #region events
        /// <summary>
        /// Handlers are stored in the private delegate and called only from
        /// OnElementVisibiltyChanged.
        /// </summary>
        public event VisabilityStateChangedDelegate OnElementVisiableStateChanged
        {
            add { m_OnElementVisiableStateChanged += value; }
            remove { m_OnElementVisiableStateChanged -= value; }
        }

        /// <summary>
        /// The backing delegate is protected, so subclasses can invoke it directly as well as
        /// through ChangeFocus.
        /// </summary>
        public event FocusChangedDelegate OnFocusChanged
        {
            add { m_OnFocusChanged += value; }
            remove { m_OnFocusChanged -= value; }
        }

        #endregion

        #region constants
        /// <summary>
        /// The Momentum setter and ApplyMomentum treat any momentum at or below this magnitude as
        /// zero.
        /// </summary>
        public const float SMALL_EPSILON = 0.05f;

        public const float EPSILON = 0.5f;

        protected const int STARTING_ANCHOR_INDEX = 0;

		/// <summary>
		/// In StartTurn, an angular remainder within this many degrees of a full spacing is treated
		/// as already aligned.
		/// </summary>
		protected const float MINIMUM_TURN_TO_ANGLE_DIFFERENCE = 0.01f;

		/// <summary>
		/// Degrees per second used by the TurnTo overloads that take no speed, because turn time is
		/// angle divided by speed; 60 degrees takes 2 seconds.
		/// </summary>
		protected const float DEFAULT_TURN_SPEED = 30f;

		/// <summary>
		/// These are the step signs added to anchor and element indexes when walking the ring.
		/// </summary>
		protected const int CLOCKWISE = 1;
		protected const int COUNTER_CLOCKWISE = -1;
        #endregion

        #region public properties
        /// <summary>
        /// When false, nothing is initialized until the caller runs Init or InitializeWithFocus.
        /// </summary>
        [Space(20)]
        [SerializeField]
        protected bool m_InitOnAwake = true;
        [Header("ScrollingMechanics")]
        [SerializeField]
        protected bool m_CarriesMomentum;

        /// <summary>
        /// Amount per second by which momentum is moved toward zero. With 5 and a deltaTime of
        /// 0.02, momentum 1 becomes 0.9.
        /// </summary>
        [SerializeField]
        protected float m_MomentumDeceleration = 5;

        /// <summary>
        /// Its distance from the center sets m_Radius, and its z becomes the z of every anchor
        /// placed by SetPosition.
        /// </summary>
        [SerializeField]
        protected Transform m_ScrolledObjectTransform;

        /// <summary>
        /// This is the transform that is actually rotated; anchors are parented to it so they
        /// follow it.
        /// </summary>
        [Tooltip("Not required if you specified a valid CenterTag.Will prioritise this over the centerTag")]
        [SerializeField]
        protected Transform m_CenterPoint;

        /// <summary>
        /// Parent handed back to elements in TakeBackScrollableObject; when unset, it defaults to
        /// the first element's parent.
        /// </summary>
        [SerializeField]
        protected Transform m_ScrollableItemsAnchor;

        /// <summary>
        /// Looked up only when m_CenterPoint is null at CalculateRadius.
        /// </summary>
        [SerializeField]
        protected string m_CenterTag = "MM_SLICE_CENTER";

        /// <summary>
        /// While under momentum, the magnitude of momentum is clamped to this value before each
        /// frame's rotation.
        /// </summary>
        [SerializeField]
        protected float m_MaxAbsMomentum = 60;

        /// <summary>
        /// Replaced by CalculateRadius; the default only holds before that call.
        /// </summary>
        [ReadOnly]
        [SerializeField]
        protected float m_Radius = 10;

        /// <summary>
        /// When true, m_ForcedAngle replaces the computed spacing, though it is still rounded so
        /// the anchors divide 360.
        /// </summary>
        [Header("ScrollingObjects")]
        [SerializeField]
        protected bool m_ForceAngleBetweenElements;

        /// <summary>
        /// A value of 15 gives 24 anchors exactly 15 degrees apart; a value of 50 becomes 8 anchors
        /// at 45 degrees.
        /// </summary>
        [SerializeField]
        protected float m_ForcedAngle = 15;

        /// <summary>
        /// Degrees per second added to the rotation every frame, even without momentum, because
        /// ApplyMomentum multiplies it by deltaTime.
        /// </summary>
        [SerializeField]
        protected float m_AutoScrollSpeed = 0;

        protected TouchableComponent m_TouchableComponent;

        /// <summary>
        /// Each entry receives this scroller's decaying momentum, multiplied by its Influence,
        /// while momentum runs.
        /// </summary>
        [Header("Parallax Scrollers")]
        [SerializeField]
        protected List<ParallaxRotationScroller> m_ParallaxRotationScrollers = new List<ParallaxRotationScroller>();

        private VisabilityStateChangedDelegate m_OnElementVisiableStateChanged = null;
        /// <summary>
        /// Gates momentum in ApplyMomentum; StopMomentum and DoJumpTo clear it.
        /// </summary>
        protected bool m_IsUnderMomentum = false;

        /// <summary>
        /// Degrees applied to the center each frame, not per second, because RotateAround receives
        /// it without a deltaTime factor.
        /// </summary>
        protected float m_Momentum = 0;

        /// <summary>
        /// After CalculateAngleBetweenElements, this is always 360 divided by m_AnchorCount.
        /// </summary>
        protected float m_AngleBetweenElements;

        protected int m_AnchorCount;

        /// <summary>
        /// Width of the arc centered on BaseAngle; it feeds the spacing and the Min and Max visible
        /// limits.
        /// </summary>
        [Space(20)]
        [SerializeField]
        protected float m_VisibleAngleRange = 90f;

        /// <summary>
        /// Holds the inspector value until Awake, then the same value shifted by 270; the BaseAngle
        /// property reverses that shift.
        /// </summary>
        [SerializeField, Range(0, 360)]
        protected float m_BaseAngle = 45f;

        /// <summary>
        /// Together with the element count, caps how many gaps the visible arc is split into.
        /// </summary>
        [FormerlySerializedAs("m_NbVisibleItems")]
        [SerializeField]
        protected int m_VisibleItemsCount = 5;

        [SerializeField]
        protected ScrollableList m_ScrollableItems = new ScrollableList();
        #endregion

        #region private variables
        /// <summary>
        /// When false, ApplyMomentum neither rotates, decays momentum nor forwards it to parallax
        /// scrollers.
        /// </summary>
        protected bool m_ScrollingEnabled = true;

        /// <summary>
        /// While true, Update skips momentum and radius enforcement; DoJumpTo clears it.
        /// </summary>
        protected bool m_IsAutoScrolling;

        protected bool m_IsSnappedToItem = false;

        protected ScrollableObject m_ItemToAutoScrollTo;

        protected int m_IndexToAutoScrollTo;

        protected float m_ScrollToAngle;

        /// <summary>
        /// Added to momentum in GetScrollableObject only to choose the search direction.
        /// </summary>
        protected float m_ScrollToSpeed;

        protected Action m_OnScrollToCompleted;

        protected Action m_OnSnapToCompleted;

        /// <summary>
        /// Set by CalculateRadius; Update does not call EnforceRadius before it is set.
        /// </summary>
        protected bool m_RadiusInitialized = false;

        protected float m_AngleBetweenItemToScrollToAndBase;

        protected StoppableCoroutine m_AutoScrollCoroutine;

        protected StoppableCoroutine m_SnapToItemCoroutine;

        protected StoppableCoroutine m_ScrollToIndexCoroutine;

        /// <summary>
        /// Anchor containers in creation order; anchor i has ScrollIndex i and was rotated i
        /// spacings away from anchor 0.
        /// </summary>
        protected LoopedList<RotationScrollItemContainer> m_Anchors = new LoopedList<RotationScrollItemContainer>();

        protected Vector2 m_CurrentMousePosition = Vector2.zero;

        /// <summary>
        /// Stays -1 until CalculateIndexes first runs over at least one anchor.
        /// </summary>
        private int m_AnchorIndex = -1;

        /// <summary>
        /// Index in m_ScrollableItems of the element held by the anchor closest to BaseAngle.
        /// </summary>
        private int m_ElementIndex = -1;

        /// <summary>
        /// The second-closest anchor and its element, found in the same pass as the closest.
        /// </summary>
        private int m_NextAnchorIndex = -1;

        private int m_NextElementIndex = -1;

        /// <summary>
        /// True while TurnUpdate is registered. OnDisable keeps it set so that OnEnable can
        /// register TurnUpdate again.
        /// </summary>
        private bool m_IsTurningTo;

        /// <summary>
        /// Length of the current turn in seconds; StartTurn only sets it when it is at least
        /// Mathf.Epsilon, so TurnUpdate never divides by zero.
        /// </summary>
        private float m_TotalLerpTime;

        private float m_CurrentLerpTime;

        /// <summary>
        /// Raw z angles of the lerp; the target is the start plus whole spacings and may fall
        /// outside 0 to 360.
        /// </summary>
        protected float m_StartingTurnToAngle;

        protected float m_TargetTurnToAngle;

        /// <summary>
        /// Callbacks are added with +=, so callbacks from a turn replaced by a new StartTurn still
        /// fire when the new turn ends; the delegate is cleared after it fires.
        /// </summary>
        private OnTurnCompleteDelegate m_OnTurnComplete;

        protected FocusChangedDelegate m_OnFocusChanged;
        #endregion


        #region Properties
        public int AnchorIndex
        {
            get { return m_AnchorIndex; }
        }

        public int ElementIndex
        {
            get { return m_ElementIndex; }
        }

        public int NextAnchorIndex
        {
            get { return m_NextAnchorIndex; }
        }

        public int NextElementIndex
        {
            get { return m_NextElementIndex; }
        }

		public int ElementCount
		{
			get { return m_ScrollableItems.Count; }
		}

        public virtual float Momentum
        {
            get { return m_Momentum; }
            // Small values are stored as zero: 0.04 becomes 0, while -0.06 is kept.
            set { m_Momentum = Mathf.Abs(value) > SMALL_EPSILON ? value : 0; }
        }

        public virtual float MaxAbsMomentum
        {
            get { return m_MaxAbsMomentum; }
            set { m_MaxAbsMomentum = value; }
        }

        public virtual bool IsUnderMomentum
        {
            get { return m_IsUnderMomentum; }
            set { m_IsUnderMomentum = value; }
        }

        public float AngleBetweenElements
        {
            get { return m_AngleBetweenElements; }
        }

        /// <summary>
        /// returns the angle that the middle of the slice is facing in [0->360[
        /// </summary>
        public float BaseAngle
        {
            // The angle is measured from +x toward +y, so 90 lies directly above the center. The
            // getter adds back the 90 that Awake subtracted; before Awake runs it returns the
            // inspector value plus 90.
            get { return (m_BaseAngle + 90) % 360; }
            set { m_BaseAngle = (value + 270) % 360; }
        }

        public float VisibleAngle
        {
            get { return m_VisibleAngleRange; }
        }

        public float CurrentRotation
        {
            get { return m_CenterPoint.eulerAngles.z; }
        }

        public float MinVisibleAngleLimit
        {
            // For example, with base 45 and range 90 this gives 0 and the max gives 90. With base
            // 10 they give 325 and 55, so the min can be larger than the max.
            get { return ((360 + BaseAngle - m_VisibleAngleRange * 0.5f) % 360); }
        }

        public float MaxVisibleAngleLimit
        {
            get { return ((360 + BaseAngle + m_VisibleAngleRange * 0.5f) % 360); }
        }

        public Transform CenterPoint
        {
            get { return m_CenterPoint; }
        }

        public float Radius
        {
            get { return m_Radius; }
        }

        public IReadOnlyList<RotationScrollItemContainer> Anchors
        {
            get { return m_Anchors; }
        }

        public bool IsAutoScrolling
        {
            get { return m_IsAutoScrolling; }
        }

        public IReadOnlyList<ScrollableObject> Elements => m_ScrollableItems;

        public bool IsScrollingEnabled => m_ScrollingEnabled;

        public bool IsTurningTo
        {
            get
            {
                return m_IsTurningTo;
            }
        }

        /// <summary>
        /// Gets the scrollable object at the specified index in m_ScrollableItems
        /// </summary>
        /// <param name="index">index of m_ScrollableItems list</param>
        public ScrollableObject this[int index]
        {
            get { return m_ScrollableItems[index]; }
        }
        #endregion

        #region Unity_Methods
        protected virtual void Awake()
        {
            // Converts the inspector angle into the anchors' own rotation frame, where 0 means an
            // anchor still points straight up. This must run exactly once, before Init reads
            // BaseAngle.
            m_BaseAngle = (m_BaseAngle + 270) % 360;
            if (m_InitOnAwake)
            {
                Init();
            }
        }

        protected void OnEnable()
        {
            // A turn stopped by OnDisable goes on from where it was.
            if (m_IsTurningTo)
            {
                UpdateRunner.UpdateCallback += TurnUpdate;
            }
        }

        protected void OnDisable()
        {
            // TurnUpdate is detached, but the lerp state is kept, so the turn resumes from the
            // same fraction when the object is enabled again.
            UpdateRunner.UpdateCallback -= TurnUpdate;
        }

        protected override void Start()
        {
            base.Start();
            // Start recomputes the radius after every Awake has run, even when Init already did so
            // in Awake.
            CalculateRadius();
        }

		protected void OnDrawGizmosSelected()
		{
			Gizmos.color = Color.yellow;
			// The center marker is scaled to 5% of the radius. The modulo joins the last anchor to
			// the first so the ring is closed.
			Gizmos.DrawSphere(m_CenterPoint.position, (0.05f) * m_Radius);
			Gizmos.color = Color.cyan;
			for (int i = 0; i < m_Anchors.Count; i++)
			{
				Vector3 point = m_Anchors[i].transform.position;
				Vector3 nextPoint = m_Anchors[((i + 1) % m_Anchors.Count)].transform.position;
				Gizmos.DrawLine(point, nextPoint);
			}
			Gizmos.color = Color.white;
		}

		protected virtual void Update()
        {
            // With no PauseManager instance, the scroller runs as if it were not paused.
            if (!PauseManager.IsInstanceNull && PauseManager.Instance.IsPaused)
            {
                return;
            }

            if (m_IsAutoScrolling)
            {
                return;
            }

            ApplyMomentum();

            if (m_RadiusInitialized)
            {
                EnforceRadius();
            }
        }
        #endregion

        #region Debug Methods
        /// <summary>
        /// The Conditional attribute removes calls to this method from builds without UNITY_EDITOR.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR"), ContextMenu("Jump To Random")]
        public void JumpToRandom()
        {
            ScrollableObject target = GetClosestElement();
            int targetIndex = m_ScrollableItems.IndexOf(target);
            // The integer Random.Range excludes its maximum, so the offset from the focused index
            // runs from 0 to Count-2.
            int randomTarget = targetIndex + UnityEngine.Random.Range(0, m_ScrollableItems.Count - 1);
            JumpTo(randomTarget);
        }

        [ContextMenu("Turn To Random")]
        public void TurnToRandom()
        {
            int randomTarget = UnityEngine.Random.Range(0, m_ScrollableItems.Count);
            TurnTo(randomTarget);
        }

        [ContextMenu("Turn to previous")]
        public void TurnToPrevious()
        {
            TurnTo(ElementIndex - 1);
        }

        [ContextMenu("Turn to next")]
        public void TurnToNext()
        {
            TurnTo(ElementIndex + 1);
        }
        #endregion

        #region initialization functions
        /// <summary>
        /// Runs the same setup as Init but throws on an empty list and finishes with JumpTo instead
        /// of the visibility setup. Like Init, each call appends a new set of anchors to m_Anchors.
        /// </summary>
        public virtual void InitializeWithFocus(ScrollableObject target)
        {
            if (m_ScrollableItems.Count == 0)
            {
                throw new InvalidOperationException("No scrollable items have been defined in this rotation scroller");
            }

            // Order matters here. The radius is needed by SetPosition, the spacing sets
            // m_AnchorCount for InstantiateAnchors, and the anchors must be placed before
            // CalculateIndexes reads their angles.
            CalculateRadius();
            CalculateAngleBetweenElements();
            InstantiateAnchors();
            PositionAnchors();

            if (m_ScrollableItemsAnchor == null)
            {
                m_ScrollableItemsAnchor = m_ScrollableItems[0].transform.parent;
            }
            CalculateIndexes();
            JumpTo(target);
        }

        public void InitializeWithFocus(int index)
        {
            // Only 0 to Count-1 are accepted. An empty list fails here with a range message before
            // the overload's own check is reached.
            if (index < 0 || index >= m_ScrollableItems.Count)
            {
                string indexErrorMessage = string.Format("Rotation Scroller was initialized with an index of {0} which is out of range. Valid indexes are 0 -> {1}",
                    index, m_ScrollableItems.Count - 1);
                throw new IndexOutOfRangeException(indexErrorMessage);
            }

            ScrollableObject target = m_ScrollableItems[index];

            InitializeWithFocus(target);
        }

        public virtual void Init()
        {
            if (m_ScrollableItems.Count > 0)
            {
                CalculateRadius();
                CalculateAngleBetweenElements();
                InstantiateAnchors();
                PositionAnchors();

                if (m_ScrollableItemsAnchor == null)
                {
                    m_ScrollableItemsAnchor = m_ScrollableItems[0].transform.parent;
                }
                CalculateIndexes();
                // Hides every item, then lets each anchor update its own visibility; Init assigns
                // no element to any anchor itself.
                InitializationComplete();
            }
            else
            {
                Debug.LogError("No Items in ScrollableItems for :" + gameObject.name + ", cannot Initialize");
            }
        }
        #endregion

        #region public interface functions

        /// <summary>
        /// Notifiies the current element in focus that the player is interacting with the dock. 
        /// Should only be used when the player regains focus un-expectantly (for example he closed a sub-menu or popup)
        /// </summary>
        public virtual void OnFocusGained()
        {
            if (m_ScrollableItems.Count > 0)
            {
                m_ScrollableItems[m_ElementIndex].OnFocusChanged(true);
            }
        }

        /// <summary>
        /// Gets the first ScrollableObject from m_ScrollableItems that is not visible to the player.
        /// </summary>
        /// <returns>A ScrollableObject that is not visible. Null Otherwise</returns>
        public virtual ScrollableObject GetScrollableObject()
        {
            // During a turn the direction comes from the start and target angles. Otherwise it
            // comes from the sign of momentum plus m_ScrollToSpeed, and a sum of zero counts as
            // COUNTER_CLOCKWISE.
            if (m_ScrollableItems.Count > 0)
            {
                int delta = 0;
                if (m_IsTurningTo)
                {
                    delta = m_StartingTurnToAngle > m_TargetTurnToAngle ? COUNTER_CLOCKWISE : CLOCKWISE;
                }
                else
                {
                    delta = m_Momentum + m_ScrollToSpeed > 0 ? CLOCKWISE : COUNTER_CLOCKWISE;
                }

                // Walks up to Count-1 steps from the focused element; with focus 3 and a clockwise
                // delta it checks 4, 5 and so on, and returns the first hidden one.
                for (int i = 1; i < ElementCount; i++)
                {
                    int index = ElementIndex + (i * delta);
                    ScrollableObject element = m_ScrollableItems[index];
                    if (!element.IsVisible)
                    {
                        return element;
                    }
                }
            }

            return null;
        }

        public virtual void AddElement(ScrollableObject element)
        {
            // Duplicates are ignored. A new element starts hidden, and the spacing and anchors are
            // not recomputed here.
            if (!m_ScrollableItems.Contains(element))
            {
                m_ScrollableItems.Add(element);
                element.Hide();
            }
        }

        public virtual void TakeBackScrollableObject(ScrollableObject scrollableObject)
        {
            scrollableObject.OnChangedParent(m_ScrollableItemsAnchor);
        }

        /// <summary>
        /// Gets the idx element from the anchor that it is currently closest to the bottom of the rotation.
        /// just a sugar-coated method to get the anchor and find the element.
        /// </summary>
        public ScrollableObject GetClosestElement()
        {
            // Reflects the most recent CalculateIndexes, which runs on every rotation and jump.
            return this[ElementIndex];
        }

        public ScrollableObject GetNextClosestElement()
        {
            return this[NextElementIndex];
        }

        [ContextMenu("Recenter")]
        public void Recenter()
        {
            // With a delta of zero, StartTurn only removes the remainder. With spacing 24 and
            // rotation 30, it turns back to 24 over 0.2 seconds at the default speed.
            TurnTo(ElementIndex);
        }

        /// <summary>
        /// Recenters the scroller by rotating towards the element in focus
        /// </summary>
        public void Recenter(float rotationSpeed)
        {
            TurnTo(ElementIndex, rotationSpeed);
        }

        public void Recenter(OnTurnCompleteDelegate onComplete)
        {
            TurnTo(ElementIndex, onComplete);
        }

        public void Recenter(float rotationSpeed, OnTurnCompleteDelegate onComplete)
        {
            TurnTo(ElementIndex, onComplete, rotationSpeed);
        }

        /// <summary>
        /// Every TurnTo overload ends in StartTurn; the object overloads first resolve the index
        /// with IndexOf.
        /// </summary>
        public void TurnTo(int index)
        {
            StartTurn(index, null, DEFAULT_TURN_SPEED);
        }

        public void TurnTo(ScrollableObject target)
        {
            int index = GetIndexOf(target);
            StartTurn(index, null, DEFAULT_TURN_SPEED);
        }

        public void TurnTo(int index, float rotationSpeed)
        {
            StartTurn(index, null, rotationSpeed);
        }

        public void TurnTo(ScrollableObject target, float rotationSpeed)
        {
            int index = GetIndexOf(target);
            StartTurn(index, null, rotationSpeed);
        }

        public void TurnTo(int index, OnTurnCompleteDelegate onTurnComplete)
        {
            StartTurn(index, onTurnComplete, DEFAULT_TURN_SPEED);
        }

        public void TurnTo(ScrollableObject target, OnTurnCompleteDelegate onTurnComplete)
        {
            int index = GetIndexOf(target);
            StartTurn(index, onTurnComplete, DEFAULT_TURN_SPEED);
        }

        public void TurnTo(int index, OnTurnCompleteDelegate onTurnComplete, float rotationSpeed)
        {
            StartTurn(index, onTurnComplete, rotationSpeed);
        }

        public void TurnTo(ScrollableObject target, OnTurnCompleteDelegate onTurnComplete, float rotationSpeed)
        {
            int index = GetIndexOf(target);
            StartTurn(index, onTurnComplete, rotationSpeed);
        }

        /// <summary>
        /// The index overloads resolve the element through the indexer, and every overload ends in
        /// DoJumpTo.
        /// </summary>
        public void JumpTo(int index)
        {
            DoJumpTo(this[index], null);
        }

        public void JumpTo(int index, OnJumpToComplete onComplete)
        {
            DoJumpTo(this[index], onComplete);
        }

        public virtual void JumpTo(ScrollableObject target)
        {
            DoJumpTo(target, null);
        }

        public void JumpTo(ScrollableObject target, OnJumpToComplete onComplete)
        {
            DoJumpTo(target, onComplete);
        }
        /// <summary>
        /// Returns the first element whose ID equals itemId, or -1 when none does.
        /// </summary>
        public int GetIndexByID(string itemId)
        {
            for (int i = 0; i < m_ScrollableItems.Count; i++)
            {
                if (m_ScrollableItems[i].ID == itemId)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// The loop does not stop at a match, so repeated IDs return the last one; with no match it
        /// returns null.
        /// </summary>
        public ScrollableObject GetScrollableObjectByID(string itemId)
        {
            ScrollableObject scrollableObject = null;
            for (int i = 0; i < m_ScrollableItems.Count; i++)
            {
                if (m_ScrollableItems[i].ID == itemId)
                {
                    scrollableObject = m_ScrollableItems[i];
                }
            }

            return scrollableObject;
        }

        /// <summary>
        /// Only stores the momentum, through the setter that drops tiny values. The receiving
        /// scroller rotates with it only while its own IsUnderMomentum is set.
        /// </summary>
        public virtual void ApplyParallaxMomentum(bool isUnderMomentum, float influencedMomentum)
        {
            Momentum = influencedMomentum;
        }

        public void OnElementVisibiltyChanged(ScrollableObject target, bool becameVisiable)
        {
            if (m_OnElementVisiableStateChanged != null)
            {
                m_OnElementVisiableStateChanged(target, becameVisiable);
            }
        }

        #endregion

        #region protected helper methods
        /// <summary>
        /// The anchor's z comes from the scrolled object, and x and y from GetNewPosition.
        /// </summary>
        protected virtual void SetPosition(Transform elementTransform)
        {
            Vector2 newPosition = GetNewPosition(elementTransform);
            elementTransform.position = new Vector3(newPosition.x, newPosition.y, m_ScrolledObjectTransform.position.z);
        }

        protected virtual Vector2 GetNewPosition(Transform elementTransform)
        {
            // The base version ignores its argument and always returns the point one radius above
            // the center; PositionAnchors then rotates each anchor from there.
            Vector3 centerPoint = m_CenterPoint.position + (Vector3.up * m_Radius);
            return new Vector2(centerPoint.x, centerPoint.y);
        }

        protected int GetIndexOf(ScrollableObject target)
        {
            return m_ScrollableItems.IndexOf(target);
        }

        /// <summary>
        /// Instantiates the anchors and add them to its Transform
        /// Every anchor is then addedto a list so it's easier to access
        /// later .
        /// </summary>
        protected virtual void InstantiateAnchors()
        {
            // Each anchor is parented to the center, so rotating the center carries the whole
            // ring.
            for (int i = 0; i < m_AnchorCount; i++)
            {
                RotationScrollItemContainer anchor = CreateAnchor();
                anchor.ParentScroller = this;
                anchor.ScrollIndex = i;
                anchor.name = "Anchor" + i;
                anchor.transform.parent = m_CenterPoint.transform;
                m_Anchors.Add(anchor);
            }
        }

        /// <summary>
        /// Override point for custom anchor types. The base version creates an empty GameObject,
        /// which is later parented to the center.
        /// </summary>
        protected virtual RotationScrollItemContainer CreateAnchor()
        {
            GameObject go = new GameObject();
            return go.AddComponent<RotationScrollItemContainer>();
        }

        protected virtual void InitializationComplete()
        {
            InitializationVisibilitySetup();
        }

        protected virtual float GetStartAngle()
        {
            // Gives back the stored m_BaseAngle: inspector 45 makes BaseAngle 45 and the start
            // angle 315.
            return (270 + BaseAngle) % 360; ;
        }

        protected virtual void CalculateRadius()
        {
            if (m_CenterPoint == null)
            {
                // FindGameObjectWithTag is used only as a fallback when no center was assigned.
                m_CenterPoint = GameObject.FindGameObjectWithTag(m_CenterTag).transform;
            }

            // Moves the scrolled object to the center's depth so the radius is a purely planar
            // distance.
            Vector3 position = m_ScrolledObjectTransform.position;
            position.z = m_CenterPoint.transform.position.z;
            m_ScrolledObjectTransform.position = position;
            m_Radius = Vector2.Distance(m_ScrolledObjectTransform.position, m_CenterPoint.position);

            m_RadiusInitialized = true;
        }

        protected virtual void CalculateAngleBetweenElements()
        {
            // Spacing spreads the visible arc over at most one fewer than the item count, and over
            // at least one gap, so 90 degrees with 5 visible and 10 items gives 18 degrees. With
            // forced spacing the designer angle is used unchanged.
            m_AngleBetweenElements = m_ForceAngleBetweenElements ? m_ForcedAngle : (m_VisibleAngleRange / Mathf.Max(1, Mathf.Min(m_VisibleItemsCount, m_ScrollableItems.Count - 1)));
            // Rounding up keeps the final spacing at or below the first value: 18 degrees gives 20
            // anchors, and 50 gives 7.2, rounded up to 8 anchors at 45 degrees.
            m_AnchorCount = Mathf.CeilToInt((360 / m_AngleBetweenElements));
            // This recomputes the spacing so that the anchors divide 360 exactly: 15 anchors give
            // 24 degrees, and 7 anchors give about 51.43.
            m_AngleBetweenElements = 360f / m_AnchorCount;
        }

        /// <summary>
        /// Make all items in the list invisible
        /// </summary>
        protected virtual void MakeAllItemsInvisible()
        {
            for (int i = m_ScrollableItems.Count - 1; i >= 0; i--)
            {
                m_ScrollableItems[i].Hide();
            }
        }

        /// <summary>
        /// Rotate all the anchors using the angle difference between each anchor.
        /// if the number of items is larger than the number of anchors the rotation angle
        /// set by the designer will take priority over the angle which in returns will cause some
        /// anchors to be out of the visible angle range
        /// </summary>
        protected virtual void PositionAnchors()
        {
            // RotateAround turns both the position and the rotation, so each anchor's z angle
            // records where it sits. Anchor 0, rotated by a full turn plus the start angle, ends
            // with z 315 for base 45, and 315 plus 90 matches BaseAngle, so anchor 0 starts in
            // focus.
            float startToAngle = GetStartAngle();
            int anchorsCount = m_Anchors.Count;
            for (int i = 0; i < m_Anchors.Count; i++)
            {
                SetPosition(m_Anchors[i].transform);
                m_Anchors[i].transform.RotateAround(m_CenterPoint.position, Vector3.forward, (anchorsCount - i) * m_AngleBetweenElements + startToAngle);
            }
        }

        /// <summary>
        /// Called only from TurnUpdate, with the degrees the center moved that frame; RotateAround
        /// does not call it.
        /// </summary>
        protected virtual void OnRotated(float rotationDelta)
        {

        }

        /// <summary>
        /// Forwarded only while this scroller is under momentum and scrolling is enabled.
        /// </summary>
        protected virtual void ApplyMomentumToParallaxedScrollers()
        {
            if (IsUnderMomentum && m_ScrollingEnabled)
            {
                for (int i = 0; i < m_ParallaxRotationScrollers.Count; i++)
                {
                    float influencedMomentum = Momentum * m_ParallaxRotationScrollers[i].Influence;
                    m_ParallaxRotationScrollers[i].Scroller.ApplyParallaxMomentum(IsUnderMomentum, influencedMomentum);
                }
            }
        }
        /// <summary>
        /// Reduces the momentum by the slope factor specified
        /// </summary>
        protected virtual void ApplyMomentum()
        {
            // Zero momentum counts as positive.
            float momentumSign = (m_Momentum) >= 0 ? 1 : -1;
            // The clamp is skipped for magnitudes at or below SMALL_EPSILON, which are cleared
            // further down.
            if (IsUnderMomentum && Momentum * momentumSign > SMALL_EPSILON)
            {
                Momentum = momentumSign * Mathf.Clamp((momentumSign * Momentum), 0, m_MaxAbsMomentum);
            }

            // Auto-scroll alone is enough to rotate, even when there is no momentum.
            if ((IsUnderMomentum || m_AutoScrollSpeed != 0))
            {
                if (m_ScrollingEnabled)
                {
                    RotateAround(m_Momentum + m_AutoScrollSpeed * Time.deltaTime);
                    if (IsUnderMomentum)
                    {
                        // Once momentum has decayed to about zero, this scroller stops and marks
                        // each parallax scroller as no longer under momentum.
                        if (Mathf.Abs(m_Momentum) <= SMALL_EPSILON && IsUnderMomentum)
                        {
                            StopMomentum();
                            for (int i = 0; i < m_ParallaxRotationScrollers.Count; i++)
                            {
                                m_ParallaxRotationScrollers[i].Scroller.IsUnderMomentum = IsUnderMomentum;
                            }
                        }
                        else
                        {
                            // Steps momentum toward zero and clamps it at zero, so it never
                            // changes sign. With 0.1, a deceleration of 5 and a deltaTime of 0.02,
                            // it reaches 0 and the next frame stops.
                            bool needsDeceleration = Momentum >= 0 ? true : false;
                            float decelerated = Momentum;
                            decelerated -= (decelerated <= 0 ? -1 : 1) * m_MomentumDeceleration * Time.deltaTime;
                            if ((needsDeceleration && decelerated < 0) || (!needsDeceleration && decelerated > 0))
                            {
                                decelerated = 0;
                            }

                            Momentum = decelerated;
                            ApplyMomentumToParallaxedScrollers();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns the center by angle degrees about its z axis and refreshes focus and visibility,
        /// but it does not call OnRotated.
        /// </summary>
        public virtual void RotateAround(float angle)
        {
            m_CenterPoint.transform.Rotate(new Vector3(0, 0, angle));
            UpdateAnchors();
        }

        protected void UpdateAnchors()
        {
            // Indexes are refreshed first, so the anchors update their visibility against the
            // current focus.
            CalculateIndexes();
            for (int i = 0; i < m_Anchors.Count; i++)
            {
                m_Anchors[i].UpdateVisibility();
            }
        }

        protected void CalculateIndexes()
        {
            // Tracks the two smallest distances in one pass. With anchors at 40, 58 and 22 against
            // base 45, the distances are 5, 13 and 23, so anchor 0 takes focus and anchor 1 is
            // next.
            float min1 = float.MaxValue;
            float min2 = float.MaxValue;
            int lastFocusedIdx = m_ElementIndex;
            bool changedElement = false;
            for (int i = 0; i < m_Anchors.Count; i++)
            {
                // Anchor z is shifted by 90 to match the BaseAngle convention. The distance wraps
                // around, so 359 versus 1 counts as 2 apart.
                float dist = Mathf.Abs(Mathf.DeltaAngle(m_Anchors[i].transform.eulerAngles.z + 90, BaseAngle));

                // Strict comparison lets the earlier anchor win a tie. On a new minimum, the
                // previous best moves to next. With two or more anchors, any carry-over from the
                // last call is replaced within the pass.
                if (dist < min1)
                {
                    min2 = min1;
                    m_NextElementIndex = m_ElementIndex;
                    m_NextAnchorIndex = m_AnchorIndex;
                    min1 = dist;
                    m_AnchorIndex = i;
                    m_ElementIndex = GetIndexOf(m_Anchors[i].ScrollableObject);

                    // Recomputed at each new minimum, so it compares only the final winner with
                    // the focus from before the call.
                    changedElement = !(lastFocusedIdx == m_ElementIndex);
                }
                else
                {
                    if (dist < min2)
                    {
                        min2 = dist;
                        m_NextAnchorIndex = i;
                        m_NextElementIndex = GetIndexOf(m_Anchors[i].ScrollableObject);
                    }
                }
            }

            if (changedElement)
            {
                ChangeFocus(lastFocusedIdx, m_ElementIndex);
            }
        }

        /// <summary>
        /// The old element loses focus before the new one gains it; only then are listeners
        /// notified.
        /// </summary>
        protected virtual void ChangeFocus(int lastIndex, int currentIndex)
        {
            m_ScrollableItems[lastIndex].OnFocusChanged(false);
            m_ScrollableItems[currentIndex].OnFocusChanged(true);

            if (m_OnFocusChanged != null)
            {
                m_OnFocusChanged(m_ScrollableItems[currentIndex]);
            }
        }

        /// <summary>
        /// Clears KeepVisible on every anchor, then refreshes the anchors so those no longer in
        /// view can hide; it runs at the end of each turn.
        /// </summary>
        protected void ResetVisability()
        {
            for (int i = 0; i < m_Anchors.Count; i++)
            {
                m_Anchors[i].KeepVisible = false;
            }

            UpdateAnchors();
        }
        /// <summary>
        /// StartCoroutine runs this at once up to the first yield, so with no assigned anchors the
        /// callback fires inside DoJumpTo.
        /// </summary>
        protected IEnumerator WaitForJumpToElementsToLoad(OnJumpToComplete onElementsLoaded)
        {
            int i;
            for (i = 0; i < m_Anchors.Count; i++)
            {
                if (m_Anchors[i].ScrollableObject != null)
                {
                    yield return m_Anchors[i].ScrollableObject;
                }
            }

            if (onElementsLoaded != null)
            {
                onElementsLoaded();
            }
        }

        /// <summary>
        /// Jump to the target element that we want to see
        /// </summary>
        protected virtual void DoJumpTo(ScrollableObject target, OnJumpToComplete onComplete)
        {
            int targetIdx = GetIndexOf(target);
            // Puts the center back at almost no rotation, restoring the PositionAnchors layout
            // with anchor 0 at BaseAngle.
            m_CenterPoint.transform.eulerAngles = new Vector3(0, 0, 0.0001f);

            // Every anchor is emptied first, so each element is free to be placed again around the
            // target.
            for (int i = 0; i < m_Anchors.Count; i++)
            {
                if (m_Anchors[i].IsVisible)
                {
                    m_Anchors[i].OnItemBecameInvisible();
                }
            }

            // The target goes into anchor 0, which is in focus at this rotation; its neighbours
            // then fill outward in both directions.
            m_Anchors[0].OnItemBecameVisible(target);

            AssignNeighboursInView(0, targetIdx, CLOCKWISE);
            AssignNeighboursInView(0, targetIdx, COUNTER_CLOCKWISE);
            // Momentum and auto-scroll stop here, but a turn already in progress is not stopped.
            m_Momentum = 0;
            m_IsUnderMomentum = false;
            m_IsAutoScrolling = false;
            StartCoroutine(WaitForJumpToElementsToLoad(onComplete));
        }

        protected virtual void StartTurn(int index, OnTurnCompleteDelegate onTurnComplete, float rotationSpeed)
        {
            // Negative speeds trigger a warning and are made positive, because the direction comes
            // from the sign of the delta.
            if (rotationSpeed < Mathf.Epsilon)
            {
                Debug.LogWarning("You asked to rotate to a point but put a negetive or zero speed. Only positive values are supported direction is chosen based on the shortest path");
                rotationSpeed = Mathf.Abs(rotationSpeed);
            }

            if (onTurnComplete != null)
            {
                m_OnTurnComplete += onTurnComplete;
            }

            // The delta is the signed number of element steps from the focused element to the
            // target, as ScrollableList reports it.
            ScrollableObject closest = m_ScrollableItems[ElementIndex];
            ScrollableObject target = m_ScrollableItems[index];
            int delta = GetDelta(closest, target);

            if (delta < 0)
            {
                rotationSpeed = -rotationSpeed;
            }

			float startAngle, targetAngle, rotationTime;

			float angleToRotate = (m_AngleBetweenElements * delta);

            startAngle = m_CenterPoint.eulerAngles.z;
            targetAngle = startAngle + angleToRotate;

			// C# remainder keeps the sign of the dividend. With spacing 24, start 30 and delta 2,
			// the target is 78 and the remainder 6, so the target becomes 72. A target of -40
			// gives -16, which becomes 8, so the target becomes -48.
			float remainder = targetAngle % m_AngleBetweenElements;

            // For example, a remainder of 23.995 with spacing 24 counts as aligned and is set to
            // 0.
            if (m_AngleBetweenElements - Mathf.Abs(remainder) < MINIMUM_TURN_TO_ANGLE_DIFFERENCE)
            {
                remainder = 0;
            }
            else if (remainder > m_AngleBetweenElements / 2)
            {
                remainder -= m_AngleBetweenElements;
            }
            else if (remainder < -m_AngleBetweenElements / 2)
            {
                remainder += m_AngleBetweenElements;
            }

            targetAngle -= remainder;


            // The time covers only the angle actually turned, after the remainder is removed: 48
            // minus 6 at speed 30 takes 1.4 seconds.
            rotationTime = Mathf.Abs((angleToRotate - remainder) / (rotationSpeed));

            if (rotationTime < Mathf.Epsilon)
            {
                // With nothing left to turn, the callbacks fire at once with the requested target,
                // and no update is registered.
                if (m_OnTurnComplete != null)
                {
                    m_OnTurnComplete(m_ScrollableItems[index]);
                    m_OnTurnComplete = null;
                }
            }
            else
            {
                // A new turn started during an existing one restarts the lerp from the current
                // angle. The callback is registered only once, so TurnUpdate never runs twice per
                // frame.
                m_CurrentLerpTime = 0;
                m_TotalLerpTime = rotationTime;
                m_StartingTurnToAngle = startAngle;
                m_TargetTurnToAngle = targetAngle;
                m_CurrentLerpTime = 0;
                if (!m_IsTurningTo)
                {
                    UpdateRunner.UpdateCallback += TurnUpdate;
                    m_IsTurningTo = true;
                }
            }
        }

        protected virtual int GetDelta(ScrollableObject closest, ScrollableObject target)
        {
            return m_ScrollableItems.GetDeltaIndexBetweenElements(closest, target);
        }

        /// <summary>
        /// Detaches the turn without firing callbacks or resetting visibility; TurnUpdate uses it
        /// when the center no longer exists.
        /// </summary>
        protected void EndTurnTo()
        {
            UpdateRunner.UpdateCallback -= TurnUpdate;
            m_IsTurningTo = false;
        }

        protected void TurnUpdate()
        {
            if (m_CenterPoint == null)
            {
                EndTurnTo();
                return;
            }

            Vector3 currentEulerAngles = m_CenterPoint.eulerAngles;
            // Mathf.Lerp clamps its fraction to 1, so the last frame lands exactly on the target.
            // The time advances only after this step, so the first frame applies a fraction of 0.
            currentEulerAngles.z = Mathf.Lerp(m_StartingTurnToAngle, m_TargetTurnToAngle, m_CurrentLerpTime / m_TotalLerpTime);

            var rotationDelta = currentEulerAngles.z - m_CenterPoint.eulerAngles.z;
            m_CenterPoint.eulerAngles = currentEulerAngles;
            OnRotated(rotationDelta);
            UpdateAnchors();

            if (m_CurrentLerpTime >= m_TotalLerpTime)
            {
                if (m_OnTurnComplete != null)
                {
                    // The callbacks receive the element in focus after the final UpdateAnchors,
                    // which can differ from the index that was requested.
                    m_OnTurnComplete(m_ScrollableItems[ElementIndex]);
                    m_OnTurnComplete = null;
                }
                UpdateRunner.UpdateCallback -= TurnUpdate;
                m_IsTurningTo = false;
                // Clears KeepVisible only after the callbacks, so the anchors are still held
                // visible while those callbacks run.
                ResetVisability();
            }
            m_CurrentLerpTime += Time.deltaTime;
        }

        /// <summary>
        /// Repeats DoJumpTo's target placement as an overridable step.
        /// </summary>
        protected virtual void OnJumpToTargetLoadRequested(ScrollableObject target)
        {
            m_Anchors[0].OnItemBecameVisible(target);
        }

        /// <summary>
        /// Repeats DoJumpTo's neighbour fill as an overridable step.
        /// </summary>
        protected virtual void OnJumpToNeighboursLoadRequested(int itemIndex)
        {
            AssignNeighboursInView(0, itemIndex, CLOCKWISE);
            AssignNeighboursInView(0, itemIndex, COUNTER_CLOCKWISE);
        }

        protected void AssignNeighboursInView(int anchorIndex, int itemIndex, int direction)
        {
            // Any positive direction becomes a step of +1, and anything else a step of -1.
            direction = direction > 0 ? CLOCKWISE : COUNTER_CLOCKWISE;
            RotationScrollItemContainer anchor = null;
            ScrollableObject currentScrollable = null;
            for (int i = 0; i < m_Anchors.Count; i++)
            {

                // Both indexes move before use, so the starting anchor and item are left alone.
                // From anchor 0 and item 5 going clockwise, item 6 goes to anchor 1, item 7 to
                // anchor 2, and so on.
                anchorIndex += direction;
                itemIndex += direction;
                anchor = m_Anchors[anchorIndex];
                currentScrollable = m_ScrollableItems[itemIndex];
                // The walk stops at the first anchor outside the view, or at an item that is
                // already shown, such as the target reached again after going round.
                if (anchor.CalculateVisiablity())
                {
                    if (!currentScrollable.IsVisible)
                    {
                        anchor.OnItemBecameVisible(currentScrollable);
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
        }

        protected virtual void InitializationVisibilitySetup()
        {
            // Every item is hidden first, so only what the anchors then make visible is shown.
            MakeAllItemsInvisible();
            for (int i = 0; i < m_Anchors.Count; i++)
            {
                m_Anchors[i].UpdateVisibility();
            }
        }

        protected void EnforceRadius()
        {
            Vector3 tempVector = Vector3.zero;
            Vector3 centerPosition = m_CenterPoint.position;
            for (int i = 0; i < m_Anchors.Count; i++)
            {
                // Each anchor is pushed back onto the circle of radius m_Radius around the center,
                // whatever momentum did to it.
                tempVector = m_Anchors[i].transform.position - centerPosition;
                Vector3 nTempVector = tempVector.normalized;
                tempVector = tempVector.normalized * m_Radius;
                m_Anchors[i].transform.position = centerPosition + tempVector;
                float lookAt = Mathf.Atan2(nTempVector.y, nTempVector.x) * Mathf.Rad2Deg;
                // Subtracting 90 keeps the anchor's up axis pointing away from the center. An
                // anchor directly to the right gets z -90, which CalculateIndexes reads as 0 after
                // adding 90.
                m_Anchors[i].transform.rotation = Quaternion.Euler(new Vector3(0, 0, lookAt - 90));
            }
        }

        protected virtual void StopMomentum()
        {
            // The order does not matter here, because both values are simple fields.
            IsUnderMomentum = false;
            Momentum = 0;
        }
        #endregion

        #region IEnumerator implementation
        bool IEnumerator.MoveNext()
        {
            // Returns true while any assigned anchor's element is still loading, so a coroutine
            // that yields this scroller waits until none is loading.
            for (int i = 0; i < m_Anchors.Count; i++)
            {
                if (m_Anchors[i].ScrollableObject != null)
                {
                    if (m_Anchors[i].ScrollableObject.IsLoading)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Does nothing; there is no position to reset.
        /// </summary>
        void IEnumerator.Reset()
        {
        }

        object IEnumerator.Current
        {
            // Always null, because only MoveNext carries meaning.
            get { return null; }
        }

        #endregion
    }
}
