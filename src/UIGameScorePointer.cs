/*
 * Shows a score popup and refreshes the shared screenshot used for sharing. Init writes the score
 * text and schedules the caller's callback 2 s later. After 0.5 s it reveals the best-score marker
 * and starts a capture that, 0.7 s later, renders every camera into a new texture. That texture
 * replaces GameManager.screenshotRT, which UIGameOver reads when sharing.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIGameScorePointer : MonoBehaviour {

    public Text ScoreText;

    public GameObject BestScoreObj;

    private float delay = 2f;

    public void Init(int score, string suffix, bool isBest, Action onCompleteCallback = null) {
        BestScoreObj.SetActive(false);
        // Score 7 with suffix "x" shows as 7x.
        ScoreText.text = "" + score + suffix;

        // WaitForSeconds uses scaled time, so a paused game also holds back the callback.
        StartCoroutine(DelayedCallback(onCompleteCallback));

        LeanTween.value(gameObject, 0f, 1f, .5f).setOnComplete(()=> {
            BestScoreObj.SetActive(isBest);

            StartCoroutine(SaveScreenshotRenderTex());
        });

    }

    IEnumerator DelayedCallback(Action cb = null)
    {
        yield return new WaitForSeconds(delay);

        if (cb != null)
        {
            cb();
        }
    }

    IEnumerator SaveScreenshotRenderTex()
    {
        
        yield return new WaitForSeconds(.7f);

        RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.Default);

        var cams = Camera.allCameras;

        for (int i = 0; i < cams.Length; ++i)
        {
            Camera cam = cams[i];

            cam.targetTexture = rt;
            cam.Render();

            // Detach UI from camera
            cam.targetTexture = null;
        }

        // Replaces the shared texture that the game-over share reads from; the old one is let go.
        if (VELTEREL_WB_Singleton<GameManager>.Instance.screenshotRT != null)
            Destroy(VELTEREL_WB_Singleton<GameManager>.Instance.screenshotRT);
        VELTEREL_WB_Singleton<GameManager>.Instance.screenshotRT = rt;

        yield return null;
    }
}
