/*
 * Plays the tutorial video each time the object is enabled. PlayVideo prepares the VideoPlayer and
 * waits frame by frame until it is ready, then shows its texture on rawImg and starts playback.
 * CloseMenu hands the object back to the ObjectPool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;

public class UITutorial : MonoBehaviour
{
    public RawImage rawImg;
    public VideoPlayer videoPlayer;

    public static event System.Action<bool> onTutorialStatus;

    private void OnEnable()
    {
        StartCoroutine(PlayVideo());
    }

    IEnumerator PlayVideo()
    {
        videoPlayer.Prepare();
        while (!videoPlayer.isPrepared)
        {
            yield return new WaitForEndOfFrame();
        }

        rawImg.texture = videoPlayer.texture;
        videoPlayer.Play();
    }

    public void CloseMenu()
    {
        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject, null);
    }
}
