using System;
using Advertisement.AdRewards;

/// <summary>
/// Shows the ads of the ad network by location. A rewarded ad watched to the end reports FINISHED
/// with its reward, one closed early SKIPPED; an ad that cannot be shown raises OnAdFailure.
/// </summary>
public static class AdvertisementHelper
{
    /// <summary>
    /// Kinds of ad that can be loaded ahead.
    /// </summary>
    public static class InterstitialAdTypeKey
    {
        public const string Reward = "Reward";
    }

    public static event Action<AdRewardInfo.eRewardResult, AdRewardInfo> OnAdRewardResult;
    public static event Action OnAdFailure;

    /// <summary>
    /// Whether a rewarded ad is loaded and can be offered.
    /// </summary>
    public static bool IsRewardPreloaded
    {
        get { return AdNetwork.HasAd(InterstitialAdTypeKey.Reward); }
    }

    public static void PreLoadInterstitial(string adTypeKey)
    {
        AdNetwork.Cache(adTypeKey);
    }

    /// <summary>
    /// Shows the ad of the location (prefixed); a reward above zero is what it gives when watched.
    /// </summary>
    public static void ShowInterstitial(string location, float reward = 0f, string locationPrefix = "")
    {
        string fullLocation = locationPrefix + location;
        AdRewardInfo rewardInfo = new AdRewardInfo(fullLocation, reward);

        if (!AdNetwork.Show(fullLocation, watchedToEnd => OnAdClosed(rewardInfo, watchedToEnd)))
        {
            if (OnAdFailure != null)
            {
                OnAdFailure();
            }
        }
    }

    private static void OnAdClosed(AdRewardInfo rewardInfo, bool watchedToEnd)
    {
        CBWrapper.OnAdClosed();

        if (OnAdRewardResult != null)
        {
            OnAdRewardResult(watchedToEnd ? AdRewardInfo.eRewardResult.FINISHED : AdRewardInfo.eRewardResult.SKIPPED, rewardInfo);
        }
    }
}
