/*
 * Pauses the game and shows a pooled tutorial overlay the first time the local player crosses a
 * Normal trigger, then resumes when UIMainGame raises onStopBlock. An End trigger instead clears
 * the tutorial flags and stores TutorialFinished in PlayerPrefs. isPassed and isCompleted let each
 * trigger act once per enable, and OnDisable clears both and removes the event subscription.
 */
using System.Collections; using System.Collections.Generic; using UnityEngine;

public class TutorialTrigger : MonoBehaviour {
	public enum TriggerType { Normal, End }
	public TriggerType type;
    bool isPassed;
    bool isCompleted;
    GameObject tutObj;
    private void OnEnable() {
        UIMainGame.onStopBlock += UIMainGame_onStopBlock;
    }

    private void OnDisable() {
        UIMainGame.onStopBlock -= UIMainGame_onStopBlock;
        isPassed = false;
        isCompleted = false;
    }

    private void UIMainGame_onStopBlock() {
        // Only a trigger that has been passed but not yet completed responds, so other triggers
        // listening to the same event ignore it.
        if (isPassed && !isCompleted) {
            GameManager.Instance.canTouchTutorialLevel = false;
            Time.timeScale = 1f;
            isCompleted = true;
            if (tutObj != null) {
                VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(tutObj, null);
                tutObj = null;
            }
        }
    }

    private void OnTriggerEnter(Collider col) {
        if (col.attachedRigidbody != null && col.gameObject.Equals(GameManager.Instance.LocalPlayer)) {
            if (!isPassed) {
                GameManager.Instance.canTouchTutorialLevel = true;
                isPassed = true;
                if (type == TriggerType.Normal) {
                    tutObj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_Tutorial", null);
                    Time.timeScale = 0f;
                }
                else {
                    GameManager.Instance.isTutorialLevel = false;
                    GameManager.Instance.canTouchTutorialLevel = false;
                    PlayerPrefs.SetInt("TutorialFinished", 1);
                }
            }
        }
    }
}
