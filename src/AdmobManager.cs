/*
 * Wraps the Google Mobile Ads SDK for banner, interstitial and rewarded-video ads, and joins
 * startup through Init. Interstitial and rewarded ads must be cached first, because the Show
 * methods act only when the ad reports itself loaded. A shown interstitial is single-use, so the
 * next one needs another CacheInterstitial call. For rewarded video, the Handle methods share one
 * completion flag: it is cleared on Started, set on Rewarded, and passed to the stored callback on
 * Closed.
 */
using GoogleMobileAds.Api;
using System;
using UnityEngine;

public class AdmobManager : VELTEREL_WB_Singleton<AdmobManager>, IInitCallBack
{
    private RewardBasedVideoAd rewardBasedVideo;
    private BannerView bannerView;
    private InterstitialAd interstitial;

    /// <summary>
    /// Set by ShowRewardedVideo and called from HandleRewardBasedVideoClosed. It is never cleared,
    /// so a later close calls the same callback again.
    /// </summary>
    private Action<bool> onRewardVideoCompleteCallback;
    /// <summary>
    /// True only if the Rewarded handler ran after the last Started, so closing early reports
    /// false.
    /// </summary>
    private bool didCompleteRewardedVideo = false;

    /// <summary>
    /// Starts the SDK, then calls callBack before unregistering this object from the splash screen.
    /// </summary>
    public void Init(Action callBack)
    {
        string appId = "YOUR_ADMOB_APP_ID";
        MobileAds.Initialize(appId);

        callBack();
        UISplashScreen.UnRegisterSingleton(this.gameObject);
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        didCompleteRewardedVideo = false;
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        // With no callback registered, the flag is left as it is rather than reset.
        if(onRewardVideoCompleteCallback != null)
        {
            onRewardVideoCompleteCallback(didCompleteRewardedVideo);
            didCompleteRewardedVideo = false;
        }
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        didCompleteRewardedVideo = true;
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
    }

    #region UserView
    public void ShowBannerAd()
    {
        // A banner still shown is destroyed before the new one takes its place.
        HideBannerAd();
        // HideBannerAd has already removed any earlier banner, so bannerView can be reassigned
        // without leaving one behind.
        string adUnitID = string.Empty; 
        bannerView = new BannerView(adUnitID, AdSize.Banner, AdPosition.Bottom);
        AdRequest request = new AdRequest.Builder().Build();
        bannerView.LoadAd(request);

        // The handler removes itself on the first load, so each banner is shown once.
        bannerView.OnAdLoaded += BannerView_OnAdLoaded;
    }

    private void BannerView_OnAdLoaded(object sender, EventArgs e)
    {
        bannerView.OnAdLoaded -= BannerView_OnAdLoaded;
        bannerView.Show();
    }

    public void HideBannerAd()
    {
        // Does nothing when no banner exists, which lets ShowBannerAd call it unconditionally.
        if(bannerView != null)
        {
            bannerView.Hide();
            bannerView.Destroy();
            bannerView = null;
        }
    }

    public void CacheInterstitial()
    {
        string adUnitID = "YOUR_INTERSTITIAL_AD_UNIT_ID";

        // A loaded interstitial is kept as it is. One that exists but is not loaded yet is
        // replaced by a new request.
        if (interstitial != null && interstitial.IsLoaded())
        {
            return;
        }

        interstitial = new InterstitialAd(adUnitID);
        AdRequest request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);
    }

    public void CacheRewardedVideo()
    {
        string adUnitID = string.Empty;
        // Skips the request when an ad is already loaded, so a ready video is not discarded.
        if (rewardBasedVideo != null && rewardBasedVideo.IsLoaded())
        {
            return;
        }
        Debug.Log("<color=red>Caching ad!</color");
        AdRequest request = new AdRequest.Builder().Build();
        rewardBasedVideo.LoadAd(request, adUnitID);
    }

    public void ShowInterstitial()
    {
        if(IsInterstitialAvailable())
        {
            // The shown ad is destroyed once it closes.
            InterstitialAd shown = interstitial;
            // The closure captures the local rather than the field, because the field is set to
            // null right after Show and could not reach the ad when it closes.
            shown.OnAdClosed += (sender, args) => shown.Destroy();
            interstitial.Show();
            interstitial = null;
        }
    }

    public void ShowRewardedVideo(Action<bool> onCompleteCallback)
    {
        // The callback is stored even when no ad is available; in that case nothing is shown and
        // the callback is not called now.
        onRewardVideoCompleteCallback = onCompleteCallback;
        if(IsRewardedVideoAvailable())
        {
            rewardBasedVideo.Show();
        }
    }

    /// <summary>
    /// Needs both an instance and a finished load; a request still in progress counts as
    /// unavailable.
    /// </summary>
    public bool IsInterstitialAvailable()
    {
        if(interstitial != null && interstitial.IsLoaded())
        {
            return true;
        }
        return false;
    }

    public bool IsRewardedVideoAvailable()
    {
        if(rewardBasedVideo != null && rewardBasedVideo.IsLoaded())
        {
            return true;
        }
        return false;
    }
    #endregion
}
