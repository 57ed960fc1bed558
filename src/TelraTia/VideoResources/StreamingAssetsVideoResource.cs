using UnityEngine;

namespace TelraTia.VideoResources
{
    /// <summary>
    /// A video file in StreamingAssets, its length, and the flow action fired when it is skipped or
    /// played to the end.
    /// </summary>
    public class StreamingAssetsVideoResource : MonoBehaviour
    {
        [SerializeField]
        protected float m_Length = 1.5f;

        protected string m_OnSkipOrCompleteAction;

        public float Length
        {
            get { return m_Length; }
        }

        public string OnSkipOrCompleteAction
        {
            get { return m_OnSkipOrCompleteAction; }
        }
    }
}
