using System.Collections;
using UnityEngine;

namespace Scroller.Rotation
{
    /// <summary>
    /// An element of a rotation scroller: shown on the anchor that holds it, hidden and taken back
    /// when it leaves the visible arc. As an IEnumerator it keeps a waiting coroutine going while it loads.
    /// </summary>
    public class ScrollableObject : MonoBehaviour, IEnumerator
    {
        [SerializeField]
        protected string m_ID = string.Empty;

        private bool m_IsVisible;

        public string ID
        {
            get { return m_ID; }
        }

        public bool IsVisible
        {
            get { return m_IsVisible; }
        }

        /// <summary>
        /// True while the element's content is still loading.
        /// </summary>
        public virtual bool IsLoading
        {
            get { return false; }
        }

        protected virtual void Awake()
        {
        }

        public virtual void Show()
        {
            m_IsVisible = true;
            gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            m_IsVisible = false;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Moves the element under its new parent (an anchor or the items' storage), at its origin.
        /// </summary>
        public virtual void OnChangedParent(Transform parent)
        {
            transform.SetParent(parent, false);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// Called when the element becomes (or stops being) the one closest to the scroller's base angle.
        /// </summary>
        public virtual void OnFocusChanged(bool isFocused)
        {
        }

        bool IEnumerator.MoveNext()
        {
            return IsLoading;
        }

        void IEnumerator.Reset()
        {
        }

        object IEnumerator.Current
        {
            get { return null; }
        }
    }
}
