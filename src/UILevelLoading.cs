/*
 * Fades the loading overlay in over 0.1 seconds and then runs the callback, or fades it out over
 * 0.3 seconds and then deactivates it. Hiding cancels any running tween first, so an unfinished
 * fade-in never fires its callback.
 */
using UnityEngine;

public class UILevelLoading : MonoBehaviour {
    public CanvasGroup cg;

    public void ShowLoading(System.Action callBack) {
        cg.alpha = 0;
        gameObject.SetActive(true);
        LeanTween.value(gameObject, (val) => {
            cg.alpha = val;
        }, cg.alpha, 1, 0.1f).setOnComplete(() => {
            callBack();
        });
    }

    public void HideLoading() {
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, (val) => {
            cg.alpha = val;
        }, cg.alpha, 0f, 0.3f).setOnComplete(() => {
            gameObject.SetActive(false);
        });
    }
}
