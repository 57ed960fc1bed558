using UnityEngine;

/// <summary>
/// The data of one scroller entry: its id and the visual (m_ToBeDisplayed) that an item container
/// shows while the entry is in view.
/// </summary>
public class ScrollDataItem : MonoBehaviour
{
    public string m_ItemId = string.Empty;

    public GameObject m_ToBeDisplayed;

    public string ItemId
    {
        get { return m_ItemId; }
        set { m_ItemId = value; }
    }
}
