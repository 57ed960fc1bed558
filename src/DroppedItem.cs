using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The holder of an item dropped into the scene (a sticker): it loads the item's prefab as its child
/// and keeps the item's id and saved parameters.
/// </summary>
public class DroppedItem : MonoBehaviour
{
    private const string ITEM_PREFAB_PATH = "Prefabs/Scenes/Stable/Decorations/{0}";

    private string m_ItemId = string.Empty;
    private Dictionary<string, string> m_Parameters = new Dictionary<string, string>();
    private GameObject m_Item;

    public string ItemId
    {
        get { return m_ItemId; }
    }

    public Dictionary<string, string> Parameters
    {
        get { return m_Parameters; }
    }

    /// <summary>
    /// Replaces the held item with a new one made from the item's prefab, at this holder's origin.
    /// </summary>
    public void LoadDropItem(string itemId)
    {
        if (m_Item != null)
        {
            Destroy(m_Item);
            m_Item = null;
        }

        m_ItemId = itemId;
        GameObject prefab = Resources.Load<GameObject>(string.Format(ITEM_PREFAB_PATH, itemId));

        if (prefab == null)
        {
            Debug.LogError("DroppedItem: no prefab for " + itemId);
            return;
        }

        m_Item = Instantiate(prefab, transform);
        m_Item.name = itemId;
        m_Item.transform.localPosition = Vector3.zero;
        m_Item.transform.localRotation = Quaternion.identity;
        m_Item.transform.localScale = Vector3.one;
    }
}
