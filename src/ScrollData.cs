using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The entries of a scroller: the ScrollDataItem components under this object, in hierarchy order.
/// </summary>
public class ScrollData : MonoBehaviour
{
    public List<ScrollDataItem> m_ComponentList = new List<ScrollDataItem>();

    private bool m_IsInitialized;
    private bool m_IsFed;

    /// <summary>
    /// The entries, gathered on first use if Initialization has not run yet.
    /// </summary>
    public List<ScrollDataItem> ComponentList
    {
        get
        {
            if (!m_IsFed)
            {
                FeedComponentList();
            }

            return m_ComponentList;
        }
    }

    protected virtual void Awake()
    {
    }

    /// <summary>
    /// Gathers the entries; an initialized list is gathered again only when forced.
    /// </summary>
    public virtual void Initialization(bool forceInitialized = true)
    {
        if (m_IsInitialized && !forceInitialized)
        {
            return;
        }

        m_IsInitialized = true;
        FeedComponentList();
    }

    public virtual void FeedComponentList()
    {
        m_IsFed = true;
        m_ComponentList.Clear();
        m_ComponentList.AddRange(GetComponentsInChildren<ScrollDataItem>(true));
    }

    /// <summary>
    /// Shows or hides an entry's visual as it enters or leaves an item container.
    /// </summary>
    public virtual void SetComponentVisible(ScrollDataItem dataItem, bool visible)
    {
        if (dataItem != null && dataItem.m_ToBeDisplayed != null)
        {
            dataItem.m_ToBeDisplayed.SetActive(visible);
        }
    }

    /// <summary>
    /// The entry with this id, or null.
    /// </summary>
    public ScrollDataItem GetScrollDataItemItemByItemId(string itemId)
    {
        return ComponentList.Find(item => item != null && item.ItemId == itemId);
    }
}
