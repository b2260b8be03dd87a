using System;
using UnityEngine;
using Zenrorel.Core;

/// <summary>
/// Shows the game's ads: rewarded videos (AdColony) and interstitials (Upsight).
/// </summary>
public class AdsManager : Singleton<AdsManager>
{
    /// <summary>
    /// Raised when a rewarded video has been watched to the end.
    /// </summary>
    public event Action RewardedAdsComplete;

    private bool initialized;

    public void Init()
    {
        initialized = true;
        Debug.Log("AdsManager - Init");
    }

    public bool VideoAdsIsAvailable()
    {
        return initialized && AdColonyHelper.IsVideoAvailable();
    }

    public void ShowVideoAds()
    {
        if (!VideoAdsIsAvailable())
        {
            return;
        }

        AdColonyHelper.ShowVideo(OnVideoFinished);
    }

    public void ShowInterstitial()
    {
        if (!initialized)
        {
            return;
        }

        UpsightHelper.ShowInterstitial();
    }

    private void OnVideoFinished(bool watched)
    {
        if (watched && RewardedAdsComplete != null)
        {
            RewardedAdsComplete();
        }
    }
}
