/*
 * On each enable, hides the indicator image and waits one second. It then blinks the image six
 * times, hidden 0.25 seconds and shown 0.25, and ends hidden after four seconds in all.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIImageIndicator : MonoBehaviour {
    public Image indicator;

    private void OnEnable() {
        indicator.enabled = false;
        StartCoroutine(Indicate());
    }

    IEnumerator Indicate() {
        yield return new WaitForSeconds(1f);
        for (int i = 0; i < 6; i++) {
            yield return new WaitForSeconds(0.25f);
            indicator.enabled = true;
            yield return new WaitForSeconds(0.25f);
            indicator.enabled = false;
        }
        yield return null;
    }
}
