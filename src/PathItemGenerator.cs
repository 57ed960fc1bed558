/*
 * Spawns, recycles and tracks PathItem instances keyed by name, keeping a stack of inactive items
 * and a list of active items for each key. FetchPathItem pops a pooled item, or when the stack is
 * empty has LoadItem build a new one by cloning an existing instance, a listed resource or a
 * Resources asset. Each new item is named after its key, parented under the anchor and registers
 * this generator as an observer. Items go back to the pool through ReleasePathItem, either
 * directly or when they notify "RepoolPathItem". Pooling and release both look items up by
 * GameObject name, so a spawned item that is renamed is no longer repooled.
 */
using System.Collections.Generic;
using TelraTia.Extensions;
using UnityEngine;
using UnityEngine.Events;
using Utilities;

public class PathItemGenerator : Observer
{
    /// <summary>
    /// Serializable pair so the inspector can edit entries that map a lane cell type to a list of
    /// path strings.
    /// </summary>
    [System.Serializable]
    public class TypeToPathsPair : Utilities.SerializableKeyValuePair<SegmentLaneCell.eType, List<string>>
    {
    }

    [System.Serializable]
    public class DictionaryOfTypeToPaths : Utilities.EditableSerializableDictionary<SegmentLaneCell.eType, List<string>, TypeToPathsPair>
    {
        /// <summary>
        /// Rebuilds the dictionary from the serialized pair list. A duplicate key among the first
        /// nbEnumValues entries is moved to the lowest unused key among the casts of indices 0 to
        /// nbEnumValues-1. For example, with three enum values and serialized keys [0, 0], the
        /// second entry becomes key 1. Later duplicates are reported and left out.
        /// </summary>
        public override void OnAfterDeserialize()
        {
            Clear();

            // The number of enum names limits how many distinct keys the loop below can reassign.
            int nbEnumValues = System.Enum.GetNames(typeof(SegmentLaneCell.eType)).Length;

            for (int i = 0; i < m_KeyValuePairList.Count; ++i)
            {
                if (!ContainsKey(m_KeyValuePairList[i].Key))
                {
                    Add(m_KeyValuePairList[i].Key, m_KeyValuePairList[i].Value);
                }
                else if (i < nbEnumValues)
                {
                    bool found = false;
                    for (int enumIndex = 0; enumIndex < nbEnumValues; ++enumIndex)
                    {
                        if (!ContainsKey((SegmentLaneCell.eType)enumIndex))
                        {
                            // The serialized entry itself is rewritten, so the list keeps the
                            // reassigned key along with the dictionary.
                            m_KeyValuePairList[i].Key = (SegmentLaneCell.eType)enumIndex;
                            Add(m_KeyValuePairList[i].Key, m_KeyValuePairList[i].Value);
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        Debug.LogError("Could not add " + m_KeyValuePairList[i] + ", entry already exists in DictionaryOfLockableCharacters.");
                    }
                }
                else
                {
                    // Reached for a duplicate key at a list position at or past the enum count;
                    // the entry stays in the list but is not added.
                    Debug.LogWarning("DictionaryOfLockableCharacters is full. It can only contain " + nbEnumValues + " entries.");
                }
            }
        }
    }

    /// <summary>
    /// Resources-relative folder that LoadItem puts in front of the item key.
    /// </summary>
    protected const string DEFAULT_LOADING_PATH = "Prefabs/Scenes/GameScene/PathItems/";

    [Header("Anchor")]
    [SerializeField]
    protected Transform m_ItemAnchor;

    /// <summary>
    /// Active items keyed by item name; Update walks every list each frame.
    /// </summary>
    protected Dictionary<string, List<PathItem>> m_InUse = new Dictionary<string, List<PathItem>>();

    /// <summary>
    /// Inactive items keyed by name; because these are stacks, the most recently released item is
    /// reused first.
    /// </summary>
    private Dictionary<string, Stack<PathItem>> m_Pool = new Dictionary<string, Stack<PathItem>>();

    [Header("Resource Loading")]
    [SerializeField]
    private string m_LoadingPath = DEFAULT_LOADING_PATH;

    [Header("Resource Loading Optimization")]
    [SerializeField]
    private List<PathItem> m_OtherResources = new List<PathItem>(); // (Script)Load from other available resources.

    public Dictionary<string, List<PathItem>> ItemsInUse { get { return m_InUse; } }

    public Transform ItemAnchor { get { return m_ItemAnchor; } }

    //////////////////////////////////////////////////////////////////////////
    // UNITY EVENTS ///////////////////////////////////////////////////////

    protected virtual void Update()
    {
        // While paused, repooling limits are not checked.
        if (PauseManager.Instance.IsPaused)
            return;

        {
            foreach (var inUseList in m_InUse.Values)
            {
                for (int i = 0; i < inUseList.Count; ++i)
                {
                    UpdatePathItem(inUseList[i]);
                }
            }
        }
    }

    //////////////////////////////////////////////////////////////////////////
    // PUBLIC METHODS ////////////////////////////////////////////////////////

    public override void OnNotify(ISubject aSubject, System.Object aArgs)
    {
        base.OnNotify(aSubject, aArgs);
        string action = string.Empty;

        // A non-string argument leaves action empty, which never matches the repool command.
        if (aArgs is string)
            action = (string)aArgs;

        if (aSubject is PathItem && action.CompareTo("RepoolPathItem") == 0)
        {
            DespawnPathItem(aSubject as PathItem);
        }
    }

    public virtual void Clean()
    {
        // Releases and destroys every item, then drops the extra resource list, so later loads go
        // only through existing instances or Resources.
        DestroyAllItems();
        m_OtherResources.Clear();
    }

    public virtual void DestroyAllItems()
    {
        // Releasing first moves active items into the pool, so the loop below destroys them too;
        // the m_InUse keys stay, with empty lists.
        ClearAllItems();

        foreach (var key in m_Pool.Keys)
        {
            foreach (var polledItem in m_Pool[key])
            {
                polledItem.Clean();
                Destroy(polledItem.gameObject);
            }
            m_Pool[key].Clear();
        }

        m_Pool.Clear();
    }

    public virtual void ClearAllItems()
    {
        // Copied into a separate list because ReleasePathItem removes items from the m_InUse lists
        // being gathered.
        List<PathItem> itemsToRelease = new List<PathItem>();
        m_InUse.Values.ForEach((list) =>
        {
            itemsToRelease.AddRange(list);
        });

        foreach (PathItem item in itemsToRelease)
        {
            ReleasePathItem(item);
        }
    }

    /// <summary>
    /// Overridable hook; the base version does nothing.
    /// </summary>
    public virtual void OnPathItemGenerationDone()
    {
    }

    /// <summary>
    /// Raises despawn events on active items without releasing them; they stay active and in
    /// m_InUse.
    /// </summary>
    public void ForceActiveItemDespawnEvents()
    {
        foreach (var inUseList in m_InUse.Values)
        {
            for (int i = 0; i < inUseList.Count; ++i)
            {
                inUseList[i].OnDespawnEvent();
            }
        }
    }

    //////////////////////////////////////////////////////////////////////////
    // PROTECTED METHODS /////////////////////////////////////////////////////

    protected void PrePool(string itemKey, int amount = 1)
    {
        // Loads only when a key has neither pooled nor active items; otherwise the call does
        // nothing, whatever amount is asked for. Each loaded item is pushed to the pool and
        // deactivated.
        if (!m_Pool.ContainsKey(itemKey) || m_Pool[itemKey].Count == 0)
        {
            if (!m_InUse.ContainsKey(itemKey) || m_InUse[itemKey].Count == 0)
            {
                PathItem item = null;
                for (int i = 0; i < amount; ++i)
                {
                    item = LoadItem(itemKey);
                    if (item != null)
                    {
                        Repool(item);
                        item.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    protected void PrePool(IList<string> itemKeys, int amount = 1)
    {
        foreach (var itemKey in itemKeys)
        {
            PrePool(itemKey, amount);
        }
    }

    protected float GetLaneOffset(float laneIndex)
    {
        // Lane 0 gives -2.6, lane 1 gives 0 and lane 2 gives 2.6.
        return (laneIndex - 1.0f) * 2.6f; // 3 lane system.
    }

    protected PathItem FetchPathItem(string itemKey)
    {
        if (!m_InUse.ContainsKey(itemKey))
        {
            m_InUse.Add(itemKey, new List<PathItem>());
        }

        // Null when no source exists for the key; nothing is then tracked and the caller gets
        // null.
        PathItem item = QueryPool(itemKey);

        if (item != null)
        {
            m_InUse[itemKey].Add(item);

            // The collider is re-enabled on every fetch before activation.
            item.EnableCollider(true);
            item.gameObject.SetActive(true);
        }

        return item;
    }

    protected void DespawnPathItem(PathItem item)
    {
        ReleasePathItem(item);
    }

    protected virtual void ReleasePathItem(PathItem item)
    {
        // The despawn event fires even for an item whose name is not a tracked key; such an item
        // is neither repooled nor deactivated.
        item.OnDespawnEvent();

        if (!m_InUse.ContainsKey(item.name))
        {
            return;
        }

        m_InUse[item.name].Remove(item);
        Repool(item);

        item.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sources are tried in order: a clone of a pooled or clonable active instance, which also
    /// becomes the Initialize reference, then m_OtherResources by name, then Resources at
    /// m_LoadingPath plus the key. Returns null if none is found.
    /// </summary>
    protected virtual PathItem LoadItem(string itemKey)
    {
        PathItem item = null;
        PathItem reference = null;
        FindReferenceInPool(itemKey, ref item, ref reference);

        if (item == null)
        {
            item = m_OtherResources.Find(x => x.transform.name.CompareTo(itemKey) == 0);
        }

        if (item == null)
        {
            item = Resources.Load<PathItem>(m_LoadingPath + itemKey);
        }

        if (item == null)
        {
            return null;
        }

        PathItem newItem = Instantiate(item);
        // The name is set to the key because pooling and release key on item.name; Instantiate
        // would otherwise add "(Clone)".
        newItem.name = itemKey;
        newItem.transform.parent = m_ItemAnchor;
        // Keeps the source's x and z but snaps y to the anchor's height.
        newItem.transform.position = new Vector3(newItem.transform.position.x, m_ItemAnchor.position.y, newItem.transform.position.z);

        // A clone of an existing instance initializes from it; a fresh load uses the default
        // initialization.
        if (reference != null)
        {
            newItem.Initialize(reference);
        }
        else
        {
            newItem.Initialize();
        }

        // This registration is what lets the item's "RepoolPathItem" notification reach OnNotify.
        newItem.RegisterObserver(this);

        return newItem;
    }

    //////////////////////////////////////////////////////////////////////////
    // PRIVATE METHODS ///////////////////////////////////////////////////////

    protected virtual void UpdatePathItem(PathItem pathItem)
    {
        if (pathItem != null)
        {
            // Runs for each active item from Update.
            pathItem.VerifyRepoolingLimit();
        }
    }

    private PathItem QueryPool(string itemKey)
    {
        PathItem item = null;

        // An empty or missing stack triggers a fresh load, so the pool grows on demand with no
        // cap.
        if (!m_Pool.ContainsKey(itemKey) || m_Pool[itemKey].Count == 0)
        {
            item = LoadItem(itemKey);
        }
        else
        {
            // A popped item is not initialized again; FetchPathItem only re-enables its collider
            // and GameObject.
            item = m_Pool[itemKey].Pop();
        }

        return item;
    }

    private void Repool(PathItem item)
    {
        if (!m_Pool.ContainsKey(item.name))
        {
            m_Pool.Add(item.name, new Stack<PathItem>());
        }

        m_Pool[item.name].Push(item);
    }

    protected void FindReferenceInPool(string itemKey, ref PathItem itemPrefab, ref PathItem copyReferencedItem)
    {
        // A pooled instance is preferred; otherwise the first active instance with CanBeCloned is
        // used. Both refs get the same object. When nothing is found, the refs are left as the
        // caller passed them.
        if (m_Pool.ContainsKey(itemKey) && m_Pool[itemKey].Count > 0)
        {
            itemPrefab = m_Pool[itemKey].Peek();
            copyReferencedItem = itemPrefab;
        }
        else if (m_InUse.ContainsKey(itemKey))
        {
            for (int i = 0; i < m_InUse[itemKey].Count; ++i)
            {
                if (m_InUse[itemKey][i].CanBeCloned)
                {
                    itemPrefab = m_InUse[itemKey][i];
                    copyReferencedItem = itemPrefab;
                    break;
                }
            }
        }
    }
}
