/*
 * Decides when ads are shown and keeps them loaded, with interstitials from AdmobManager and
 * rewarded videos from AdColonyManager. Init and every scene load request both ad types, and each
 * availability check that finds none ready requests another. Interstitials and banners are skipped
 * once the remove-ads item has a positive balance. CanShowAd paces interstitials by the play-count
 * statistic, which ShowInterstitialAd records whenever it shows one.
 */
using System;
using System.Collections;
using RalraTo;
using UnityEngine;
using UnityEngine.SceneManagement;

public class VELTEREL_AdManager : VELTEREL_WB_Singleton<VELTEREL_AdManager>, IInitCallBack
{
	/// <summary>
	/// Play count at the last interstitial shown; CanShowAd measures the gap from it.
	/// </summary>
	public int lastAdShownGameCount;
	public const int AdShowInterval = 2;
	private bool isFirstTime = true;

	public void Init (Action callBack)
	{
		CacheAds();
		lastAdShownGameCount = 0;
		SceneManager.sceneLoaded += SceneManager_sceneLoaded;
		InitComplete();
		callBack.Invoke();
	}

	private void InitComplete ()
	{
		UISplashScreen.UnRegisterSingleton(gameObject);
	}

	private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode mode)
	{
		CacheAds();
	}

	void CacheAds()
	{
		CacheInterstitial();
		CacheRewardedVideo();
	}

	public void ShowAd(float delay = 0)
	{
		StartCoroutine(ShowAdAfter(delay));
	}

	private IEnumerator ShowAdAfter (float delay)
	{
		// Even with no delay the coroutine waits one frame before showing.
		if (delay <= 0) {
			yield return null;
		} else {
			yield return new WaitForSeconds(delay);
		}
		ShowInterstitialAd();
	}

	public void ShowInterstitialAd ()
	{

		if(VirtualStorage.GetItemBalance("velterel_jd_remove_ads")>0){		
			Debug.Log("Remove ads purchased hence no ads");
			return;
		}

		if (AdmobManager.Instance.IsInterstitialAvailable()) {
			Debug.Log("showing admob ad");
			if (isFirstTime) {
				
				isFirstTime = false;
			} 
			// Recorded before showing so the next CanShowAd counts games played since this ad.
			lastAdShownGameCount = GameStatistics.Instance.GetStatValue("STAT_PLAY_COUNT");
			AdmobManager.Instance.ShowInterstitial();
		} else {
			CacheInterstitial();
		}
	}

	public bool IsRewardedVideoAvailable ()
	{
		if (AdColonyManager.Instance.IsRewardedVideoAvailable()) {
			return true;
		} else {
			CacheRewardedVideo();
			return false;
		}
	}

	public bool IsInterstitialAvailable ()
	{
		if (AdmobManager.Instance.IsInterstitialAvailable()) {
			return true;
		} else {
			CacheInterstitial();
			return false;
		}
	}

	public void ShowRewardedVideo (Action<bool> onCompleteCallback)
	{
		if (AdColonyManager.Instance.IsRewardedVideoAvailable()) {
			AdColonyManager.Instance.ShowRewardedVideo(onCompleteCallback);
		} else {
			// No video is ready: the caller hears of it at once and one is cached for later.
			onCompleteCallback(false);
			CacheRewardedVideo();
		}
	}

	public void ShowBannerAd ()
	{
		
		if(VirtualStorage.GetItemBalance("velterel_jd_remove_ads")>0){		
			return;
		}
	}

	public void HideBannerAd ()
	{
	}

	void CacheInterstitial()
	{
		AdmobManager.Instance.CacheInterstitial();
	}

	void CacheRewardedVideo()
	{
		AdColonyManager.Instance.CacheRVAd();
	}

	public bool CanShowAd ()
	{
		// No ads until at least 3 games have been played.
		if (GameStatistics.Instance.GetStatValue("STAT_PLAY_COUNT")<3) {
			return false;
		}
		if(isFirstTime) {
			return true;
		} else {
			// Integer Random.Range excludes its upper bound, so the gap must exceed 1 or 2; with
			// the last ad at game 5 and the count now 7, a gap of 2 passes only when 1 is drawn.
			if (GameStatistics.Instance.GetStatValue("STAT_PLAY_COUNT")-lastAdShownGameCount>UnityEngine.Random.Range(1, 3)){
				return true;
			} else {
				return false;
			}
		}

	}

}
