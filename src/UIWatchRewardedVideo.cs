/*
 * Offers a rewarded ad for a limited time. Initialize shows the reward and drains FillerImage from
 * full to empty over timerTime seconds, and when the countdown ends the callback gets false.
 * WatchAd cancels the countdown and passes the ad's success or failure to the callback. Skip
 * cancels the countdown and passes false.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWatchRewardedVideo : MonoBehaviour
{
    public Image FillerImage;
    public Text RewardText;
    
    private System.Action<bool> onCompleteCallback;
    private bool isClosed;

    private float timerTime = 6f;

    public void Initialize(int rewardAmt, System.Action<bool> onCallback)
    {
        this.isClosed = false;
        
        RewardText.text = "+" + rewardAmt;

        this.FillerImage.fillAmount = 1;

        this.onCompleteCallback = onCallback;

        // The tween is attached to this gameObject, so LeanTween.cancel(gameObject) in WatchAd and
        // Skip stops it before its completion handler can run.
        LeanTween.value(gameObject, 1, 0, this.timerTime).setOnUpdate((val) => { this.FillerImage.fillAmount = val; })
            .setOnComplete(
                () =>
                {
                    // Marking the offer closed here makes later WatchAd or Skip calls do nothing.
                    this.isClosed = true;
                    this.onCompleteCallback(false);
                });
    }

    public void WatchAd()
    {
        if (!this.isClosed)
        {
            this.isClosed = true;
            LeanTween.cancel(gameObject);
            VELTEREL_WB_Singleton<VELTEREL_AdManager>.Instance.ShowRewardedVideo((isSuccess) =>
            {
                if (isSuccess)
                {
                    this.onCompleteCallback(true);
                }
                else
                {
                    this.onCompleteCallback(false);
                }
            });
        }
    }

    public void Skip()
    {
        // isClosed makes the callback fire at most once per Initialize, whether by watching,
        // skipping or the timeout.
        if (!this.isClosed)
        {
            this.isClosed = true;

            LeanTween.cancel(gameObject);
            
            this.onCompleteCallback(false);
        }
    }
}
