/*
 * Drops the video ad item from the store list unless a remote config flag is on and the reward ad
 * is preloaded. The preload starts in Awake, before the list is fed.
 */
using System.Collections.Generic;
using UnityEngine;

public class CustomStoreScrollData : ScrollData {
  private const string EMBER_STORE_SCROLL_AD_ITEM = "ShowAdItemInEmberStore";

  [SerializeField] private string m_VideoInterstitialPackItemId = null;

  private bool m_ShouldShowAdItem = false;

  protected override void Awake () {
    base.Awake();

    m_ShouldShowAdItem = ConfigurationManager.Instance.GetBoolValue(EMBER_STORE_SCROLL_AD_ITEM, false);

    if (m_ShouldShowAdItem) {
      AdvertisementHelper.PreLoadInterstitial("Reward");
    }
  }

  public override void FeedComponentList () {
    base.FeedComponentList();

    // With the example state flag true but the ad not yet loaded, the item is still removed.
    if (!AdvertisementHelper.IsRewardPreloaded || !m_ShouldShowAdItem) {
      ScrollDataItem item = m_ComponentList.Find(x => x.ItemId == m_VideoInterstitialPackItemId);
      m_ComponentList.Remove(item);
    }
  }
}
