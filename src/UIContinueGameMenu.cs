/*
 * Counts down a continue offer on unscaled time, draining FillerImg from full to empty. OnContinue
 * raises the static onContinueGame event, while OnSkip, reached from a button or when the
 * countdown ends, invokes the callback given to Init. Both cancel the countdown first, so it
 * cannot fire after a choice, and then return the menu to the pool.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIContinueGameMenu : MonoBehaviour
{

    public Image FillerImg;

    public static event Action onContinueGame;

    private Action skipCallback;

    public void Init(Action negCallback)
    {
        this.skipCallback = negCallback;

        LeanTween.value(gameObject, (float val)
           =>
        {
            // val runs from the timeout down to 0, so the fill goes from 1 to 0; with a timeout of
            // 5, val 3 gives a fill of 0.6.
            FillerImg.fillAmount = val / GameManager.ContinueGameTimeout;
        }, GameManager.ContinueGameTimeout, 0f, GameManager.ContinueGameTimeout).setOnComplete(() =>
        {
            OnSkip();
            
        }).setIgnoreTimeScale(true);
    }

    public void OnContinue()
    {
        LeanTween.cancel(gameObject);
        if (onContinueGame != null)
            onContinueGame();

        CloseMenu();
    }

    public void OnSkip()
    {
        LeanTween.cancel(gameObject);
        if (this.skipCallback != null)
            this.skipCallback();

        CloseMenu();
    }

    private void CloseMenu()
    {
        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
    }

}
