/*
 * Bursts a set of gem images from this element and flies them to the screen position of a target
 * object. Each gem scatters to a random nearby point, then moves to the target and hides. The
 * object deactivates once the count of landed gems reaches the number of gems. The caller's
 * callback runs on its own timer rather than on the last landing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIGemFragments : MonoBehaviour {

    [SerializeField]
    Image[] gems;
    private Canvas parentCanvas;
    private int gemTweensCompleted;
    private float spreadTime = 0.5f;
    private float moveTime = 1f;

    public void Awake() {
        parentCanvas = VELTEREL_Utilities.GetParentCanvas(gameObject);
    }

    public void Initialize(GameObject target, Action callback) {
        Vector2 screenPos = VELTEREL_Utilities.GetScreenPosForObject(target, parentCanvas);
        Vector2 posInLocalSpaceToTweenTo;
        // Turns the target's screen position into a point in this RectTransform's local space,
        // giving the point every gem flies to.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
                        transform as RectTransform, screenPos, parentCanvas.worldCamera, out posInLocalSpaceToTweenTo);

        // Reset on each call, so a second burst counts from zero.
        gemTweensCompleted = 0;
        VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("GemExplode", 1f, .95f);
        VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("GemExplode", 1f, 1f);
        VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("GemExplode", 1f, 1.1f);

        for (int i = 0; i < gems.Length; ++i) {

            RectTransform gemtr = gems[i].rectTransform;
            Image gemimg = gems[i];
            gemtr.anchoredPosition = Vector2.zero;
            gemimg.enabled = true;
            gemtr.localScale = UnityEngine.Random.Range(.8f, 1.2f) * new Vector3(1, 1, 1);
            // The integer overload of Random.Range excludes its maximum, so the tilt is -45 to 44
            // degrees.
            gemtr.localEulerAngles = new Vector3(0f, 0f, UnityEngine.Random.Range(-45, 45));
            Vector2 currpos = gemtr.anchoredPosition;
            
            // The scatter point lies within 200 units of the starting point.
            var fragpos = UnityEngine.Random.insideUnitCircle * 200 + currpos;
            LeanTween.move(gemtr, fragpos, spreadTime).setEase(LeanTweenType.easeOutCubic).setOnComplete(() => {
                // Flight lasts 0.75 to 1.25 s, so the last gem lands at most 1.75 s after the
                // call.
                LeanTween.move(gemtr, posInLocalSpaceToTweenTo, moveTime + UnityEngine.Random.Range(-.25f, .25f)).setEase(LeanTweenType.easeInQuad).setOnComplete(() => {
                    VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("GemPickup", 1f, 1f);
                    GemTweenComplete();
                    gemimg.enabled = false;
                }).setIgnoreTimeScale(true);
            }).setIgnoreTimeScale(true);
        }
        // Fires after 0.5 + 1 + 0.5 = 2 s, which is 0.25 s after the slowest possible landing.
        LeanTween.value(gameObject, 0f, 1f, spreadTime + moveTime + .5f).setOnComplete(callback).setIgnoreTimeScale(true);
    }

    void GemTweenComplete() {
        // The object hides when the last gem lands.
        gemTweensCompleted++;
        if (gemTweensCompleted == gems.Length) {
            gameObject.SetActive(false);
        }
    }

    [ContextMenu("LoadGems")]
    public void LoadGems() {
        // Editor helper; it also picks up an Image on this object itself and skips inactive
        // children.
        gems = GetComponentsInChildren<Image>();
    }

}
