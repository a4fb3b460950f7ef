/*
 * Gathers small public actions that forward to game singletons. These cover pooling, leaderboards
 * and achievements, ads, the objectives menu, audio, restoring achievements and purchases, and
 * granting currency. It also opens external store and social pages.
 */
using UnityEngine;

public class GenericHelperMethods : MonoBehaviour
{
    private string iosUrl = "https://itunes.apple.com/us/app/hop-colors/id0000000000?ls=1&mt=8";

    private string androidUrl = "https://play.google.com/store/apps/details?id=com.example.casualgame.jetpack.dash";

    private GameObject loadingDisplay;

    public void ReturnObjectToPool()
    {
        // Returns the object this component sits on.
        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(base.gameObject);
    }

    public void OpenIAPStore()
    {
    }

    public void ShowLeaderboards()
    {
        VELTEREL_WB_Singleton<SocialPlatformManager>.Instance.ShowLeaderboard();
    }

    public void ShowAchievements()
    {
        VELTEREL_WB_Singleton<SocialPlatformManager>.Instance.ShowAchievements();
    }

    public void ShowInterstitialAd()
    {
        VELTEREL_WB_Singleton<VELTEREL_AdManager>.Instance.ShowInterstitialAd();
    }

    public void RewardedVideoWithReward(int rewardAmt)
    {
        // Availability is checked first, so the player gets a notice instead of a video that
        // cannot play.
        if (VELTEREL_WB_Singleton<VELTEREL_AdManager>.Instance.IsRewardedVideoAvailable())
        {
            VELTEREL_WB_Singleton<VELTEREL_AdManager>.Instance.ShowRewardedVideo(delegate (bool isSuccess)
            {
                // The reward popup is taken from the pool and given the amount only when the
                // callback reports success; a false result grants nothing.
                if (isSuccess)
                {
                    GameObject rewardPopup = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_VirtualCurrencyReward");
                    rewardPopup.GetComponent<UIVirtualCurrencyReward>().Initialize(rewardAmt);
                }
            });
        }
        else
        {
            VELTEREL_WB_Singleton<UISystem>.Instance.ShowGenericUINotification("CHECK BACK LATER");
        }
    }

    public void OpenObjectives()
    {
        VELTEREL_WB_Singleton<GameManager>.Instance.OpenObjectivesMenu();
    }

    public void CloseObjectives()
    {
        VELTEREL_WB_Singleton<GameManager>.Instance.CloseObjectivesMenu();
    }

    public void RefreshEverything()
    {
        VELTEREL_WB_Singleton<VELTEREL_AchievementsManager>.Instance.RefreshAchievements();
        VELTEREL_WB_Singleton<UnityIAPManager>.Instance.RestorePurchases();
    }

    public void PlayAudioClip(string clip)
    {
        VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip(clip);
    }

    public void PlayUIClick()
    {
        VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("UIClick");
    }
    
    public void GiveVirtualCurrency()
    {
        // Adds 10000 of the Gems item directly, with no purchase or ad step.
        RalraTo.VirtualStorage.GiveItem("Gems", 10000);
    }

    public void OpenGameLinkToRate()
    {
        // Opens the stored Android store page.
        Application.OpenURL(androidUrl);
    }

    public void OpenFBPage()
    {
        Application.OpenURL("https://www.facebook.com/ExampleStudio");
    }

    public void OpenTwitterPage()
    {
        Application.OpenURL("https://twitter.com/ExampleStudio");
    }

    public void OpenGooglePlusPage()
    {
        Application.OpenURL("https://plus.google.com/u/0/000000000000000000000");
    }
}
