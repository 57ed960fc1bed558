using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tray items of one stable activity for the stable's character. Trays with an item template
/// (armour, decorations) are built for the character: one copy of the template per item, set up by its
/// tray item builder.
/// </summary>
public class StableScrollData : ScrollData
{
    #region Inspector Variables
    [SerializeField]
    protected ActivityScrollableObject.eActivity m_Activity = ActivityScrollableObject.eActivity.NONE;

    [SerializeField]
    protected StableBaseTrayItem m_ItemTemplate;
    #endregion

    #region Member Variables
    private readonly List<GameObject> m_BuiltItems = new List<GameObject>();
    private eCharacterId m_Character;
    #endregion

    #region Properties

    /// <summary>
    /// The character whose items the tray shows; set before Initialization.
    /// </summary>
    public eCharacterId Character
    {
        get { return m_Character; }
        set { m_Character = value; }
    }

    private IEnumerable<StableBaseTrayItem> TrayItems
    {
        get
        {
            foreach (ScrollDataItem item in ComponentList)
            {
                StableBaseTrayItem trayItem = item as StableBaseTrayItem;
                if (trayItem != null)
                {
                    yield return trayItem;
                }
            }
        }
    }
    #endregion

    #region Public Functions
    /// <summary>
    /// Builds the character's items (for a tray with a template), gathers them and sets each up for the
    /// activity and character.
    /// </summary>
    public override void Initialization(bool forceInitialized = true)
    {
        if (m_ItemTemplate != null && m_Character != null && (forceInitialized || m_BuiltItems.Count == 0))
        {
            BuildItems();
        }

        base.Initialization(forceInitialized);

        if (m_Character == null)
        {
            return;
        }

        foreach (ScrollDataItem item in m_ComponentList)
        {
            StableBaseTrayItem trayItem = item as StableBaseTrayItem;
            if (trayItem != null)
            {
                trayItem.Initialize(m_Activity, m_Character);
            }
        }
    }

    public override void FeedComponentList()
    {
        base.FeedComponentList();

        // The template only serves to make the items.
        if (m_ItemTemplate != null)
        {
            m_ComponentList.Remove(m_ItemTemplate);
        }
    }

    /// <summary>
    /// Shows each item's current purchase state (after a purchase).
    /// </summary>
    public void Refresh()
    {
        foreach (StableBaseTrayItem trayItem in TrayItems)
        {
            trayItem.RefreshItem();
        }
    }

    /// <summary>
    /// Shows each item's saved selection.
    /// </summary>
    public void UpdateSelectionStates()
    {
        foreach (StableBaseTrayItem trayItem in TrayItems)
        {
            trayItem.CheckSelectionState();
        }
    }

    /// <summary>
    /// Whether the player's embers buy one of the locked items.
    /// </summary>
    public bool CanPurchaseAnItem()
    {
        int embers = EmberManager.Instance.CurrentEmbers;

        foreach (StableBaseTrayItem trayItem in TrayItems)
        {
            if (!trayItem.Purchased && trayItem.Price <= embers)
            {
                return true;
            }
        }

        return false;
    }
    #endregion

    #region Private Functions
    private void BuildItems()
    {
        foreach (GameObject builtItem in m_BuiltItems)
        {
            if (builtItem != null)
            {
                // Taken out at once, so the list gathered next does not see it.
                builtItem.transform.SetParent(null, false);
                Destroy(builtItem);
            }
        }

        m_BuiltItems.Clear();

        // A template placed in the tray stays hidden; its copies are shown.
        if (m_ItemTemplate.transform.IsChildOf(transform))
        {
            m_ItemTemplate.gameObject.SetActive(false);
        }

        switch (m_Activity)
        {
            case ActivityScrollableObject.eActivity.ARMOR:
                foreach (eArmourId armour in eArmourId.GetCharacterArmours(m_Character))
                {
                    StableBaseTrayItem item = BuildItem(armour);
                    ArmourTrayItemBuilder builder = item.GetComponent<ArmourTrayItemBuilder>();
                    if (builder != null)
                    {
                        builder.SetupItem(m_Character, armour, eArmourId.GetArmourEnhancement(armour).ToString());
                    }
                }
                break;
            case ActivityScrollableObject.eActivity.DECOR:
                List<eDecorationId> decorations = eDecorationId.GetCharacterDecorations(m_Character);
                for (int i = 0; i < decorations.Count; i++)
                {
                    StableBaseTrayItem item = BuildItem(decorations[i]);
                    DecorationTrayItemBuilder builder = item.GetComponent<DecorationTrayItemBuilder>();
                    if (builder != null)
                    {
                        builder.SetupItem(m_Character, decorations[i], i);
                    }
                }
                break;
        }
    }

    private StableBaseTrayItem BuildItem(string itemId)
    {
        StableBaseTrayItem item = Instantiate(m_ItemTemplate, transform);
        item.name = itemId;
        item.ItemId = itemId;
        item.gameObject.SetActive(true);
        m_BuiltItems.Add(item.gameObject);
        return item;
    }
    #endregion
}
