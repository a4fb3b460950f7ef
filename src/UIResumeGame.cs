/*
 * Shows a resume button and, once it is pressed, a 3-2-1 countdown. A 1.5-second ramp of
 * Time.timeScale from 0 to 1 follows. When the ramp ends, GameManager.isResuming is cleared and
 * the object returns itself to the pool. Each stage is a nested one-second tween whose completion
 * starts the next stage.
 */
using static Tags;
using UnityEngine;
using UnityEngine.UI;

public class UIResumeGame : MonoBehaviour {
    public GameObject CountDownObj;
    public Text CountdownText;
    public GameObject ResumeButtonObj;

    public void Initialize()
    {
        ResumeButtonObj.SetActive(true);
        CountDownObj.SetActive(false);
        // Resets the countdown text, which the previous run left empty.
        CountdownText.text = "3";
    }
	
    public void ResumeGame()
    {
        ResumeButtonObj.SetActive(false);
        CountDownObj.SetActive(true);
        AutoReturnToPoolAfterCountdown();
    }

    void AutoReturnToPoolAfterCountdown()
    {
        // Value tweens serve only as timers. setIgnoreTimeScale lets them advance while
        // Time.timeScale is slowed or zero.
        LeanTween.value(this.gameObject, 1, 0, 1).setOnComplete(() =>
        {
            CountdownText.text = "2";
            LeanTween.value(this.gameObject, 1, 0, 1).setOnComplete(() =>
            {
                CountdownText.text = "1";
                LeanTween.value(this.gameObject, 1, 0, 1).setOnComplete(() =>
                {
                    CountdownText.text = string.Empty;
                    // Each update writes the tweened value into timeScale, so the game speeds up
                    // gradually to normal over 1.5 seconds.
                    LeanTween.value(this.gameObject, 0.0f, 1, 1.5f).setOnUpdate((val) =>
                    {
                        Time.timeScale = val;
                    }).setOnComplete(() =>
                    {
                        VELTEREL_WB_Singleton<GameManager>.Instance.isResuming = false;
                        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(this.gameObject);
                    }).setIgnoreTimeScale(true);
                }).setIgnoreTimeScale(true);
            }).setIgnoreTimeScale(true);
        }).setIgnoreTimeScale(true);
    }
}
