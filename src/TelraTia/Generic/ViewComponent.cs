using System.Collections.Generic;
using UnityEngine;

namespace TelraTia.Generic
{
    /// <summary>
    /// A part of a view's scene that hears the view's lifecycle: its View calls these as the view
    /// loads and gains focus.
    /// </summary>
    public class ViewComponent : MonoBehaviour
    {
        public virtual void OnViewLoaded(Dictionary<string, object> parameters)
        {
        }

        public virtual void OnFocusGain()
        {
        }
    }
}
