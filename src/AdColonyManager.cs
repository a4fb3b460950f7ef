/*
 * Loads one rewarded video through the AdColony SDK, plays it on request and reports whether its
 * reward was granted. Init configures the SDK and subscribes the event handlers. CacheRVAd
 * requests an ad, which is stored in rvAd when the SDK delivers it, and ShowRewardedVideo plays it
 * only while it is loaded and unexpired. isRVSuccess is cleared when the ad opens, set by the
 * reward event and passed to the stored callback when the ad closes, so the callback gets false if
 * no reward event came in between.
 */
using System; using AdColony; using System.Collections; using System.Collections.Generic; using UnityEngine;

public class AdColonyManager : VELTEREL_WB_Singleton<AdColonyManager>, IInitCallBack
{
	Action<bool> onVideoCompleteCallback;
	bool isRVSuccess = false;
	AdColony.InterstitialAd rvAd = null;
	string RVZoneIDAndroid = "YOUR_ADCOLONY_ANDROID_ZONE_ID";
	string RVZoneIDIOS = "YOUR_ADCOLONY_IOS_ZONE_ID";

	/// <summary>
	/// The handlers are subscribed right after Configure, and the callback runs straight away,
	/// before any ad has been requested or loaded.
	/// </summary>
	public void Init(Action callBack) {
		ConfigureAds();
		AdColony.Ads.OnRequestInterstitial += new Action<AdColony.InterstitialAd>(this.AdColony_Ads_OnRequestInterstitial);
		AdColony.Ads.OnRequestInterstitialFailedWithZone += new Action<string>(this.AdColony_Ads_OnRequestInterstitialFailedWithZone);
		AdColony.Ads.OnOpened += new Action<AdColony.InterstitialAd>(this.AdColony_Ads_OnOpened);
		AdColony.Ads.OnRewardGranted += new Action<string, bool, string, int>(this.AdColony_Ads_OnRewardGranted);
		AdColony.Ads.OnClosed += new Action<AdColony.InterstitialAd>(this.AdColony_Ads_OnClosed);
		AdColony.Ads.OnExpiring += new Action<AdColony.InterstitialAd>(this.AdColony_Ads_OnExpiring);

		callBack();
		UISplashScreen.UnRegisterSingleton(gameObject);
	}

	private void AdColony_Ads_OnRequestInterstitialFailedWithZone(string zoneid) {
		Debug.Log("Adcolony ad request failed for zone id:" + zoneid);
	}

	private void AdColony_Ads_OnRequestInterstitial(AdColony.InterstitialAd ad) {

		// Only an ad from the configured zone is kept; an ad for any other zone leaves rvAd as it
		// was.
		if (ad.ZoneId.Equals(RVZoneIDAndroid))
			rvAd = ad;

	}

	private void AdColony_Ads_OnExpiring(AdColony.InterstitialAd ad) {
		// An expiring ad starts a new request, so a playable ad can be ready again before the next
		// show.
		if (ad.ZoneId.Equals(RVZoneIDAndroid))
			CacheRVAd();
	}


	private void AdColony_Ads_OnOpened(AdColony.InterstitialAd ad) {
		if (ad.ZoneId.Equals(RVZoneIDAndroid))
			isRVSuccess = false;
	}

	private void AdColony_Ads_OnClosed(AdColony.InterstitialAd ad) {
		if (ad.ZoneId.Equals(RVZoneIDAndroid)) {
			if (onVideoCompleteCallback != null)
				onVideoCompleteCallback(isRVSuccess);
			// Clearing rvAd after the callback makes IsRewardedVideoAvailable report false until
			// CacheRVAd loads another ad.
			rvAd = null;
		}
	}

	private void AdColony_Ads_OnRewardGranted(string zoneid, bool success, string rewardName, int rewardAmount) {

		// The zone id is not compared here, so a reward event from any zone sets the flag that
		// OnClosed later reports.
		isRVSuccess = success;
		rvAd = null;
	}

	void ConfigureAds() {
		AppOptions appOptions = new AppOptions();
		appOptions.UserId = "HC";
		appOptions.AdOrientation = AdOrientationType.AdColonyOrientationPortrait;
		string[] zoneIds = new string[1] {
			RVZoneIDAndroid
		};

		Ads.Configure("YOUR_ADCOLONY_APP_ID", appOptions, zoneIds);
	}
	void RequestRVAd(string zoneid) {
		AdOptions adOptions = new AdOptions();
		adOptions.ShowPostPopup = false;
		adOptions.ShowPrePopup = false;
		Ads.RequestInterstitialAd(RVZoneIDAndroid, adOptions);
	}
	public void CacheRVAd() {
		// A new request is made when no ad is held or the held one has expired; a loaded,
		// unexpired ad is kept.
		if (rvAd != null) {
			if (rvAd.Expired) {
				RequestRVAd(RVZoneIDIOS);
			}
		} else
			RequestRVAd(RVZoneIDIOS);
	}
	public bool IsRewardedVideoAvailable() {
		if (rvAd != null){
			if(!rvAd.Expired)
				return true;
			return false;
		}
		return false;
	}
	public void ShowRewardedVideo(Action<bool> onCompleteCallback) {

		// When no ad is available, the callback is neither stored nor called.
		if (IsRewardedVideoAvailable()) {
			onVideoCompleteCallback = onCompleteCallback;
			Ads.ShowAd(rvAd);
		}
	}
}
