using UnityEngine;

/// <summary>
/// Lets items be dragged out of a scroller: the dragged container leaves the layout with the finger
/// and a copy of it takes its place, showing the entry from then on. The dragged one is destroyed after
/// the drop.
/// </summary>
public class DraggableItemContainerManager : MonoBehaviour
{
    public ItemContainer CloneForDrag(ItemContainer draggedContainer, ScrollItemController controller)
    {
        Transform draggedTransform = draggedContainer.transform;
        ItemContainer copy = Instantiate(draggedContainer, draggedTransform.parent);
        copy.transform.localPosition = draggedTransform.localPosition;
        copy.transform.localRotation = draggedTransform.localRotation;
        copy.transform.localScale = draggedTransform.localScale;
        copy.name = draggedContainer.name;
        copy.Controller = controller;

        ScrollDataItem dataItem = draggedContainer.ScrollDataItem;
        copy.ScrollDataItem = dataItem;

        // The entry's visual is now the copy's, so the scroller goes on showing it in the tray.
        GameObject draggedItem = draggedContainer.Item;
        if (draggedItem != null && draggedItem.transform.parent == draggedTransform)
        {
            copy.Item = copy.transform.GetChild(draggedItem.transform.GetSiblingIndex()).gameObject;
            if (dataItem != null)
            {
                dataItem.m_ToBeDisplayed = copy.Item;
            }
        }

        controller.ReplaceContainer(draggedContainer.gameObject, copy.gameObject);
        OnClone(draggedContainer, copy);
        return copy;
    }

    /// <summary>
    /// Removes the dragged container once it has been dropped.
    /// </summary>
    public void EndDrag(ItemContainer draggedContainer)
    {
        if (draggedContainer != null)
        {
            Destroy(draggedContainer.gameObject);
        }
    }

    /// <summary>
    /// Called after oldItemContainer (the one being dragged) was copied into newItemContainer (the one
    /// left in the scroller).
    /// </summary>
    protected virtual void OnClone(ItemContainer oldItemContainer, ItemContainer newItemContainer)
    {
    }
}
