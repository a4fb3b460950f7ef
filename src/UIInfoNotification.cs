/*
 * Writes the message into infoText; the icon-name overload then calls the Image show helper and
 * the texture overload the RawImage one, each hiding the other kind.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIInfoNotification : MonoBehaviour {
    public Text infoText;

    public void Initialize(string info) {
        infoText.text = info;
    }

    public void Initialize(string info, string iconName) {
        infoText.text = info;

        HideRawImage();
        ShowImage();
    }

    public void Initialize(string info, Texture tex) {
        infoText.text = info;

        ShowRawImage();
        HideImage();
    }

    void HideImage() {
    }

    void ShowImage() {
    }

    void HideRawImage() {
    }

    void ShowRawImage() {
    }
}
