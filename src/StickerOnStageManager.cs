using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

/// <summary>
/// The stickers placed on the stage: adds them (from a tap, a drag or a save), removes them, hears the
/// touches on their transformable controllers, and saves them as XML. The newest sticker is first in
/// m_StickersOnStage.
/// </summary>
public class StickerOnStageManager : SubjectObserver
{
    private const string XML_ROOT = "Stickers";
    private const string XML_STICKER = "Sticker";
    private const string XML_PARAMETER = "Parameter";

    private static StickerOnStageManager m_Instance;

    /// <summary>
    /// Called with the item id of each sticker taken off the stage.
    /// </summary>
    public Action<string> m_OnStickerRemoved;

    /// <summary>
    /// Depth step between stickers, from the newest one.
    /// </summary>
    [SerializeField]
    protected float m_DropItemDepthOffset = -1f;

    protected List<GameObject> m_StickersOnStage = new List<GameObject>();

    private bool m_IsTouchEnabled = true;

    public static StickerOnStageManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<StickerOnStageManager>();
            }

            return m_Instance;
        }
    }

    public static bool IsInstanceNull
    {
        get { return m_Instance == null; }
    }

    protected override void Awake()
    {
        base.Awake();
        m_Instance = this;
    }

    protected override void OnDestroy()
    {
        if (m_Instance == this)
        {
            m_Instance = null;
        }

        base.OnDestroy();
    }

    /// <summary>
    /// Notifies observers with both arguments at once (an object[]).
    /// </summary>
    public void NotifyObservers(object arg0, object arg1)
    {
        NotifyObservers(new object[] { arg0, arg1 });
    }

    #region Adding and removing

    /// <summary>
    /// Places a sticker tapped in the tray, at this manager's position.
    /// </summary>
    public virtual DroppedItem AddStickerFromTap(string itemId)
    {
        return AddSticker(itemId, transform.position, Vector3.zero, Vector3.one);
    }

    /// <summary>
    /// Places a sticker dragged out of the tray where it was dropped.
    /// </summary>
    public virtual DroppedItem AddStickerDragged(ItemContainer itemContainer)
    {
        return AddSticker(itemContainer.m_ItemId, itemContainer.CurrentTouchedPosition, itemContainer.transform.eulerAngles, itemContainer.transform.lossyScale);
    }

    /// <summary>
    /// Makes a sticker holder at the given world position, rotation (euler angles) and world scale
    /// and loads the sticker in it; parameters are kept with it and saved.
    /// </summary>
    public virtual DroppedItem AddSticker(string stickerId, Vector3 position, Vector3 rotation, Vector3 scale, Dictionary<string, string> parameters = null, bool isLoading = false)
    {
        GameObject container = new GameObject(stickerId);
        container.layer = gameObject.layer;
        container.transform.SetParent(transform, false);
        container.transform.position = position;
        container.transform.eulerAngles = rotation;
        Vector3 parentScale = transform.lossyScale;
        container.transform.localScale = new Vector3(Ratio(scale.x, parentScale.x), Ratio(scale.y, parentScale.y), Ratio(scale.z, parentScale.z));

        DroppedItem droppedItem = container.AddComponent<DroppedItem>();
        droppedItem.LoadDropItem(stickerId);

        if (parameters != null)
        {
            foreach (KeyValuePair<string, string> parameter in parameters)
            {
                droppedItem.Parameters[parameter.Key] = parameter.Value;
            }
        }

        foreach (TransformableController controller in container.GetComponentsInChildren<TransformableController>(true))
        {
            controller.RegisterObserver(this);
            controller.EnableTouch(m_IsTouchEnabled);
        }

        m_StickersOnStage.Insert(0, container);
        return droppedItem;
    }

    /// <summary>
    /// Takes a sticker (its holder, or an object in it) off the stage.
    /// </summary>
    public virtual void RemoveSticker(GameObject stickerContainer)
    {
        GameObject container = GetStickerContainer(stickerContainer);

        if (container == null)
        {
            return;
        }

        m_StickersOnStage.Remove(container);
        DroppedItem droppedItem = container.GetComponent<DroppedItem>();
        Destroy(container);

        if (m_OnStickerRemoved != null && droppedItem != null)
        {
            m_OnStickerRemoved(droppedItem.ItemId);
        }
    }

    public void EnableAllStickersTouch()
    {
        SetStickersTouch(true);
    }

    public void DisableAllStickersTouch()
    {
        SetStickersTouch(false);
    }

    #endregion Adding and removing

    #region Touches

    public override void OnNotify(ISubject aSubject, object aArgs)
    {
        base.OnNotify(aSubject, aArgs);

        TransformableController controller = aSubject as TransformableController;
        if (controller == null || !(aArgs is TouchStates))
        {
            return;
        }

        switch ((TouchStates)aArgs)
        {
            case TouchStates.TouchBegan:
                OnStickerTouchBegin(controller.gameObject);
                break;
            case TouchStates.TouchMove:
                OnStickerTouchMove(controller.gameObject, controller.CurrentTouchedPosition);
                break;
            case TouchStates.TouchEnded:
                OnStickerTouchEnded(controller.gameObject, controller.CurrentTouchedPosition);
                break;
        }
    }

    /// <summary>
    /// A sticker is picked up: it becomes the newest one, on top of the others.
    /// </summary>
    protected virtual void OnStickerTouchBegin(GameObject stickerObj)
    {
        GameObject container = GetStickerContainer(stickerObj);

        if (container != null)
        {
            m_StickersOnStage.Remove(container);
            m_StickersOnStage.Insert(0, container);
        }

        StickerGameManager.Instance.BeginStickerDrag();
    }

    protected virtual void OnStickerTouchMove(GameObject stickerObj, Vector3 touchPosition)
    {
        StickerGameManager.Instance.StickerDrag(stickerObj, touchPosition);
    }

    /// <summary>
    /// A sticker let go over the deletion area leaves the stage; any other is put back in depth order.
    /// </summary>
    protected virtual void OnStickerTouchEnded(GameObject stickerObj, Vector3 touchPosition)
    {
        bool isDeleted = StickerGameManager.Instance.IsInDeletionArea(touchPosition);
        StickerGameManager.Instance.EndStickerDrag(stickerObj, touchPosition);

        if (isDeleted)
        {
            RemoveSticker(stickerObj);
        }
        else
        {
            ReorderStickerDepth();
        }
    }

    /// <summary>
    /// Puts the newest sticker in front, each older one a depth step further back.
    /// </summary>
    protected virtual void ReorderStickerDepth()
    {
        for (int i = 0; i < m_StickersOnStage.Count; i++)
        {
            Vector3 position = m_StickersOnStage[i].transform.position;
            m_StickersOnStage[i].transform.position = new Vector3(position.x, position.y, transform.position.z + i * m_DropItemDepthOffset);
        }
    }

    #endregion Touches

    #region Persistence

    /// <summary>
    /// The stickers on stage, oldest first, as XML: id, the sticker's world position, rotation and
    /// scale, and its parameters.
    /// </summary>
    protected string CreationToXML()
    {
        XmlDocument document = new XmlDocument();
        XmlElement root = document.CreateElement(XML_ROOT);
        document.AppendChild(root);

        for (int i = m_StickersOnStage.Count - 1; i >= 0; i--)
        {
            GameObject container = m_StickersOnStage[i];
            DroppedItem droppedItem = container.GetComponent<DroppedItem>();

            if (droppedItem == null)
            {
                continue;
            }

            // The sticker itself may have been dragged away from its holder.
            TransformableController controller = container.GetComponentInChildren<TransformableController>();
            Transform sticker = controller != null ? controller.transform : container.transform;

            XmlElement element = document.CreateElement(XML_STICKER);
            element.SetAttribute("id", droppedItem.ItemId);
            element.SetAttribute("position", VectorToText(sticker.position));
            element.SetAttribute("rotation", VectorToText(sticker.eulerAngles));
            element.SetAttribute("scale", VectorToText(sticker.lossyScale));

            foreach (KeyValuePair<string, string> parameter in droppedItem.Parameters)
            {
                XmlElement parameterElement = document.CreateElement(XML_PARAMETER);
                parameterElement.SetAttribute("key", parameter.Key);
                parameterElement.SetAttribute("value", parameter.Value);
                element.AppendChild(parameterElement);
            }

            root.AppendChild(element);
        }

        return document.OuterXml;
    }

    /// <summary>
    /// Places the stickers saved by CreationToXML.
    /// </summary>
    protected void XMLToCreation(string xml)
    {
        XmlDocument document = new XmlDocument();

        try
        {
            document.LoadXml(xml);
        }
        catch (XmlException exception)
        {
            Debug.LogError("StickerOnStageManager: unreadable stickers: " + exception.Message);
            return;
        }

        foreach (XmlNode node in document.DocumentElement.ChildNodes)
        {
            XmlElement element = node as XmlElement;

            if (element == null || element.Name != XML_STICKER)
            {
                continue;
            }

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            foreach (XmlNode parameterNode in element.ChildNodes)
            {
                XmlElement parameter = parameterNode as XmlElement;
                if (parameter != null && parameter.Name == XML_PARAMETER)
                {
                    parameters[parameter.GetAttribute("key")] = parameter.GetAttribute("value");
                }
            }

            AddSticker(element.GetAttribute("id"), TextToVector(element.GetAttribute("position")), TextToVector(element.GetAttribute("rotation")), TextToVector(element.GetAttribute("scale"), Vector3.one), parameters, true);
        }
    }

    #endregion Persistence

    private GameObject GetStickerContainer(GameObject stickerObj)
    {
        Transform current = stickerObj != null ? stickerObj.transform : null;

        while (current != null)
        {
            if (m_StickersOnStage.Contains(current.gameObject))
            {
                return current.gameObject;
            }

            current = current.parent;
        }

        return null;
    }

    private void SetStickersTouch(bool isEnabled)
    {
        m_IsTouchEnabled = isEnabled;

        foreach (GameObject container in m_StickersOnStage)
        {
            foreach (TransformableController controller in container.GetComponentsInChildren<TransformableController>(true))
            {
                controller.EnableTouch(isEnabled);
            }
        }
    }

    private static float Ratio(float value, float divisor)
    {
        return divisor != 0f ? value / divisor : value;
    }

    private static string VectorToText(Vector3 vector)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", vector.x, vector.y, vector.z);
    }

    private static Vector3 TextToVector(string text, Vector3 defaultValue = default(Vector3))
    {
        string[] parts = text.Split(',');
        float x, y, z;

        if (parts.Length == 3
            && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
            && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)
            && float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z))
        {
            return new Vector3(x, y, z);
        }

        return defaultValue;
    }
}
