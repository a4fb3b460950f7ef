/*
 * Connects the game to Google Play Games through Unity's Social API. Init activates the platform,
 * and the two Show methods sign the user in on demand, refresh achievements, post the stored
 * highscore and then open the native leaderboard or achievements screen. Nothing is shown if
 * sign-in fails.
 */
using System;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialPlatformManager : VELTEREL_WB_Singleton<SocialPlatformManager>, IInitCallBack
{
	private const string hs_lb_id_ios = "YOUR_IOS_LEADERBOARD_ID";
	private const string hs_lb_id_android = "YOUR_ANDROID_LEADERBOARD_ID";
	
	public void Init (Action callBack)
	{
		Initialize();
		UISplashScreen.UnRegisterSingleton(gameObject);
		callBack.Invoke();
	}
	
	void Initialize()
	{
		PlayGamesPlatform.Activate();
	}
	
	private void ProcessAuthentication(bool success) {
		if (success) {
			Debug.Log("Authenticated");
		}
		else {
			Debug.Log("Failed to authenticate");
		}
	}
	
	void ProcessLoadedAchievements (IAchievement[] achievements)
	{
		if (achievements.Length == 0) {
			Debug.Log ("No achs found");
		}
	}
	
	public void ShowLeaderboard ()
	{
		// Sign-in comes first because PostHighscore reports only when the local user is
		// authenticated.
		Social.localUser.Authenticate((bool isSuccess) => {
			if (isSuccess) {
				VELTEREL_AchievementsManager.Instance.RefreshAchievements();
				PostHighscore(GameDataManager.Instance.GetHighscore());
				Social.ShowLeaderboardUI();
			}
		});
	}
	
	public void ShowAchievements ()
	{
		Social.localUser.Authenticate((bool isSuccess) => {
			if (isSuccess) {
				VELTEREL_AchievementsManager.Instance.RefreshAchievements();
				PostHighscore(GameDataManager.Instance.GetHighscore());
				Social.ShowAchievementsUI();
			}
		});
	}
	
	public void PostHighscore (int score)
	{
		if (Social.localUser.authenticated) {
			// Reports to the Android leaderboard ID on every platform, and the result callback
			// discards the outcome.
			Social.ReportScore(score, hs_lb_id_android, (bool isSuccess)=> {});
		}
	}	
}
