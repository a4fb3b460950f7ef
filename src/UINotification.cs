/*
 * Closes a pooled notification by itself: each enable starts a 2.5 second timer that returns the
 * object to the pool, and CloseNotificationAfterSeconds replaces that timer with a new delay.
 */
using UnityEngine;

using System.Collections;
public class UINotification : MonoBehaviour {
    private float defLifeTime = 2.5f;

    private void OnEnable() {
        StartCoroutine(AutoCloseNotification(defLifeTime));
    }

    private void OnDisable() {
        StopAllCoroutines();
    }

    IEnumerator AutoCloseNotification(float sec) {
        yield return new WaitForSeconds(sec);
        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(this.gameObject);
    }

    public void CloseNotificationAfterSeconds(float seconds) {
        StopAllCoroutines();
        StartCoroutine(AutoCloseNotification(seconds));
    }
}
