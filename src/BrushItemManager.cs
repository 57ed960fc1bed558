/*
 * Routes brush tray events to the BrushGameController. Tapping an unlocked brush swaps it in, or
 * puts it away if it is already held. A first drag of a purchased brush hides its container,
 * equips it and begins a touch. Later drags and drops are forwarded as touch moves and ends,
 * converted from GUI-camera world space to screen space. A purchase equips the bought brush at
 * once, and a "RemoveGameItems" string from a StableScrollItemController sends the held brush back
 * to the tray.
 */
using System;
using UnityEngine;

/// <summary>
/// Manages the items of the brush item type
/// </summary>
public class BrushItemManager: StableItemManager
{
	[SerializeField]
	protected Transform m_BrushLocation = null;
	
	[SerializeField]
	protected BrushGameController m_BrushGameController = null;
	
	public override void OnNotify(ISubject aSubject, object aArgs) 
	{
		if ( aSubject is StableScrollItemController && aArgs is string )
		{
			string action = aArgs as string;
			if ( action.CompareTo("RemoveGameItems") == 0 )
			{
				m_BrushGameController.ReturnToTray();
			}
		}
		
		base.OnNotify(aSubject, aArgs);
	}
	
	protected override void OnUnlockedItemTouchTap(ItemContainer itemContainer)
	{
		base.OnUnlockedItemTouchTap( itemContainer );
		BrushTrayDataItem trayData = (BrushTrayDataItem)itemContainer.ScrollDataItem;
        StableItem stableItem = itemContainer.GetComponentInChildren<StableItem>();

        if( trayData != null )
		{
			// Tapping the brush already held acts as a toggle: it is put away and the controller
			// is told there is no current item.
			if( string.Compare( m_BrushGameController.CurrentItemId, trayData.ItemId ) != 0 )
			{
				m_BrushGameController.ReturnToTray();
                m_BrushGameController.NewItem( stableItem.Item, trayData, false, true );
			}
			else
			{
				m_BrushGameController.ReturnToTray();
				m_BrushGameController.NotifyNoCurrentItem();
			}
		}
	}
	
	protected override void OnItemTouchDrag(ItemContainer itemContainer)
	{
        // Moves are forwarded only while the controller holds an item.
        if ( m_BrushGameController != null && m_BrushGameController.HasItem == true )
        {
            m_BrushGameController.OnItemTouchMoved(CameraManager.Instance.GUICamera.WorldToScreenPoint( itemContainer.CurrentTouchedPosition ) );
        }

		base.OnItemTouchDrag(itemContainer);
	}

	protected override void OnFirstDrag(ItemContainer itemContainer)
	{
		base.OnFirstDrag(itemContainer);

		StableBaseTrayItem trayItem = (StableBaseTrayItem)itemContainer.ScrollDataItem;

        if ( trayItem != null && m_BrushGameController != null )
        {
            // An unpurchased brush dragged out only clears whatever the controller holds.
            if( trayItem.Purchased == false )
            {
                m_BrushGameController.ReturnToTray();
            }
            else
            {
                StableItem stableItem = itemContainer.GetComponentInChildren<StableItem>();
                itemContainer.gameObject.SetActive( false );
                m_BrushGameController.ReturnToTray();
                m_BrushGameController.NewItem( stableItem.Item, trayItem, true );
                m_BrushGameController.OnItemTouchBegin( CameraManager.Instance.GUICamera.WorldToScreenPoint( itemContainer.CurrentTouchedPosition ) );
            }
        }
	}
	
	/// <summary>
	/// Ends the touch, records the item as last used and destroys the dragged container.
	/// </summary>
	protected override void OnPurchasedItemDrop(ItemContainer itemContainer)
	{
		m_BrushGameController.OnItemTouchEnded( CameraManager.Instance.GUICamera.WorldToScreenPoint( itemContainer.CurrentTouchedPosition ), true );
		m_LastItemUsedId = itemContainer.m_ItemId;
		Destroy( itemContainer.gameObject );
	}

    protected override void TryForSelection( StableBaseTrayItem trayData )
    {
        // Ignores trayData and rechecks the selection states of every tray component.
        CheckItemSelectionStates( m_ScrollData.ComponentList );
    }

	protected override void OnItemPurchaseNotify(string id)
	{
		base.OnItemPurchaseNotify( id );
		
		BrushTrayDataItem trayData = (BrushTrayDataItem)m_ScrollData.GetScrollDataItemItemByItemId( id );

        if ( trayData != null )
        {
            m_BrushGameController.ReturnToTray();
            m_BrushGameController.NewItem( trayData.DataStableItem.Item, trayData, false, true );
        }
	}
}
