/*
 * On enable, a 0-to-1 value tween serves as a 0.2 second timer; after it, this object is parented
 * under the UI element and placed at that element's origin.
 */
using System.Collections; using System.Collections.Generic; using UnityEngine;

public class ScreenToWorldAlignObject : MonoBehaviour {

    public RectTransform AlignToUIElement;

    private void OnEnable() {
        if (AlignToUIElement != null) {
            LeanTween.value(gameObject, 0f, 1f, 0.2f).setOnComplete(()=> {
                transform.SetParent(AlignToUIElement.transform);
                transform.localPosition = Vector3.zero;
            });
        }
    }
}
