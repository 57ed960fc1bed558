using UnityEngine;

/// <summary>
/// A scroller entry that can be dragged out of its container (a tray item dropped into the scene).
/// </summary>
public class DraggableScrollDataItem : ScrollDataItem
{
    [SerializeField]
    protected bool m_IsDraggable = true;

    public bool IsDraggable
    {
        get { return m_IsDraggable; }
    }
}
