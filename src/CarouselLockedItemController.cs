using System;
using System.Collections.Generic;
using TelraTia.UnityIAP;
using TelraTia.UnityIAP.Managers;
using TelraTia.UnityIAP.Products;
using JalriZa.Extensions;
using UnityEngine;

public class CarouselLockedItemController : CarouselScrollItemController {
  private bool m_BlockLockUpdates;

#region Initialization Methods

  protected override void Start() {
    base.Start();

    Store.Instance.PurchaseSucceeded += OnPurchaseSucceeded;
    Store.Instance.PurchaseRestoreSucceeded += OnRestoreSucceeded;

    Store.Instance.RegisterObserver(this);

    SwrveComponent.m_OnSwrveInitialized += UpdateLocks;
  }

  protected override void OnDestroy() {
    base.OnDestroy();

    if (!Store.IsInstanceNull) {
      Store.Instance.PurchaseSucceeded -= OnPurchaseSucceeded;
      Store.Instance.PurchaseRestoreSucceeded -= OnRestoreSucceeded;
      Store.Instance.UnregisterObserver(this);
    }

    SwrveComponent.m_OnSwrveInitialized -= UpdateLocks;
  }

#if !UNITY_EDITOR
  protected void OnApplicationFocus(bool hasFocus) {
    if (hasFocus) {
      UpdateLocks();
    }
  }
#endif

#if !UNITY_EDITOR
  protected void OnApplicationPaused(bool isPaused) {
    if (!isPaused) {
      UpdateLocks();
    }
  }
#endif

  public override void OnNotify(ISubject aSubject, object aArgs) {
    base.OnNotify(aSubject, aArgs);

    // NOTE: When we add other check events this needs to check the type
    if (aSubject is Store) {
      UpdateLocks();
    }
  }

#endregion Initialization Methods
#region Extended Methods

  public void OnStorePopupOpened() {
    m_BlockLockUpdates = true;

    ScrollDataItem item = GetSelectedComponent();

    foreach (ScrollDataItem data in m_ScrollData.ComponentList) {
      // NOTE: If there becomes a conflict between the SwrvePurchaseFunnel and Swrve User Attributes we'll have to restrict opening this event to unlockable characters.
      if (item == data && data is CarouselScrollDataItem) {
        (data as CarouselScrollDataItem).PauseTimer(true);
        Telemetry.MainMenu_LockedBox_Clicked((data as CarouselScrollDataItem).ItemId);
      }
    }
  }

  public void OnStorePopupClosed(List<string> unlockedProductIds) {
    ScrollDataItem selectedData = GetSelectedComponent();

    if (unlockedProductIds != null && unlockedProductIds.Count > 0) {
      List<ScrollDataItem> unlockedData = m_ScrollData.ComponentList.FindAll(x => unlockedProductIds.Contains(x.ItemId));

      foreach (ScrollDataItem data in unlockedData) {
        if (data is LockableCarouselScrollDataItem) {
          (data as LockableCarouselScrollDataItem).StartUnlockingSequence(selectedData == data);
          Telemetry.PurchaseFunnel(data.ItemId);
        }
      }
    }
    else {
      foreach (ScrollDataItem data in m_ScrollData.ComponentList) {
        // NOTE: If there becomes a conflict between the SwrvePurchaseFunnel and Swrve User Attributes we'll have to restrict opening this event to unlockable characters.
        if (selectedData == data && data is CarouselScrollDataItem) {
          (data as CarouselScrollDataItem).PauseTimer(true);
        }
      }
    }

    // NOTE: We should update shortly after the attributes have been updated, If, however, this does somehow get called 
    // before we should be able to unblock it in the unlock sequence for all secret characters

    m_BlockLockUpdates = false;

    UpdateLocks();
  }

  public void ForceRefresh() {
    UpdateLocks();
  }

  private void OnPurchaseSucceeded(StoreProduct storeProduct) {
    StoreExtensions.UpdateLockedItemCache();
    UpdateLocks();
  }

  private void OnRestoreSucceeded() {
    StoreExtensions.UpdateLockedItemCache();
    UpdateLocks();
  }

  private void UpdateLocks() {
    if (m_BlockLockUpdates) {
      return;
    }

    foreach (ScrollDataItem data in m_ScrollData.ComponentList) {
      if (data is LockableCarouselScrollDataItem) {
        (data as LockableCarouselScrollDataItem).UpdateLock();
      }
    }
  }

#endregion Extended Methods
}
