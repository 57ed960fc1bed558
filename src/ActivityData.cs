using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// What the player owns and has selected in one stable activity: item ids with the quantity owned, and
/// the ids selected by each character. StableDataManager keeps it in the save as JSON.
/// </summary>
public abstract class ActivityData
{
    #region Constants
    private const string PURCHASED_KEY = "Purchased";
    private const string SELECTED_KEY = "Selected";
    #endregion

    #region Variables
    protected readonly Dictionary<string, int> m_Purchased = new Dictionary<string, int>();
    protected readonly Dictionary<string, List<string>> m_Selected = new Dictionary<string, List<string>>();
    #endregion

    #region Methods
    public bool IsPurchased(string itemId)
    {
        return QuantityOwned(itemId) > 0;
    }

    /// <summary>
    /// Records a purchase; an item of this activity is owned once, whatever the quantity.
    /// </summary>
    public virtual void Purchase(string itemId, int quantity)
    {
        if (!string.IsNullOrEmpty(itemId) && quantity > 0)
        {
            m_Purchased[itemId] = 1;
        }
    }

    /// <summary>
    /// Takes the item back from the player, and off every character.
    /// </summary>
    public void LockItem(string itemId)
    {
        if (string.IsNullOrEmpty(itemId))
        {
            return;
        }

        m_Purchased.Remove(itemId);

        foreach (List<string> selection in m_Selected.Values)
        {
            selection.Remove(itemId);
        }
    }

    /// <summary>
    /// Forgets every purchase and selection.
    /// </summary>
    public void Clear()
    {
        m_Purchased.Clear();
        m_Selected.Clear();
    }

    public virtual void Select(string itemId, eCharacterId characterId)
    {
        List<string> selection = GetSelection(characterId);

        if (selection != null && !string.IsNullOrEmpty(itemId) && !selection.Contains(itemId))
        {
            selection.Add(itemId);
        }
    }

    public void Deselect(string itemId, eCharacterId characterId)
    {
        List<string> selection = GetSelection(characterId);

        if (selection != null)
        {
            selection.Remove(itemId);
        }
    }

    /// <summary>
    /// Subclasses add a typed overload; called with a string, C# picks that overload (through the id's
    /// string conversion), which comes back here.
    /// </summary>
    public bool IsSelected(string itemId, eCharacterId characterId)
    {
        List<string> selection = GetSelection(characterId);
        return selection != null && itemId != null && selection.Contains(itemId);
    }

    /// <summary>
    /// Clears the selections of every character; purchases are kept.
    /// </summary>
    public void RemoveSelection()
    {
        m_Selected.Clear();
    }

    public Hashtable Serialize()
    {
        Hashtable purchased = new Hashtable();
        foreach (KeyValuePair<string, int> item in m_Purchased)
        {
            purchased[item.Key] = item.Value;
        }

        Hashtable selected = new Hashtable();
        foreach (KeyValuePair<string, List<string>> selection in m_Selected)
        {
            selected[selection.Key] = new ArrayList(selection.Value);
        }

        Hashtable table = new Hashtable();
        table[PURCHASED_KEY] = purchased;
        table[SELECTED_KEY] = selected;
        return table;
    }

    /// <summary>
    /// Replaces the data with a table made by Serialize (as decoded from JSON).
    /// </summary>
    public void Deserialize(object data)
    {
        IDictionary table = data as IDictionary;

        if (table == null)
        {
            return;
        }

        Clear();

        IDictionary purchased = table[PURCHASED_KEY] as IDictionary;
        if (purchased != null)
        {
            foreach (DictionaryEntry item in purchased)
            {
                int quantity = Convert.ToInt32(item.Value);
                if (quantity > 0)
                {
                    m_Purchased[item.Key.ToString()] = quantity;
                }
            }
        }

        IDictionary selected = table[SELECTED_KEY] as IDictionary;
        if (selected != null)
        {
            foreach (DictionaryEntry selection in selected)
            {
                List<string> ids = new List<string>();
                IList list = selection.Value as IList;

                if (list != null)
                {
                    foreach (object id in list)
                    {
                        ids.Add(id.ToString());
                    }
                }

                m_Selected[selection.Key.ToString()] = ids;
            }
        }
    }

    protected int QuantityOwned(string itemId)
    {
        int quantity;
        return itemId != null && m_Purchased.TryGetValue(itemId, out quantity) ? quantity : 0;
    }

    /// <summary>
    /// The ids selected by the character (made on first use); null for no character.
    /// </summary>
    protected List<string> GetSelection(eCharacterId characterId)
    {
        if (characterId == null)
        {
            return null;
        }

        List<string> selection;
        if (!m_Selected.TryGetValue(characterId, out selection))
        {
            selection = new List<string>();
            m_Selected.Add(characterId, selection);
        }

        return selection;
    }
    #endregion
}
