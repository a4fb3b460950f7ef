/*
 * Drives the game-over screen. Initialize fills in the session and best scores, picks the
 * new-record or normal presentation, and captures a preview for the share button. When items were
 * newly unlocked, it also opens a suggestion menu after a delay. Listening to
 * UIComponentEnterAnimator's static event, it plays confetti once the score element has finished
 * entering; it also listens for purchases to hide the remove-ads button. ShareScreenshot renders
 * the UI camera into GameManager's texture, copies it to a Texture2D and hands it with a platform
 * message to the native share sheet.
 */
using VoxelBusters.NativePlugins;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIGameOver : MonoBehaviour {

    public Canvas canvas;

    public GameObject CurrentScoreObj;
    public Text CurrScoreText;
    public Text ScoreStatus;
    public Text BestScoreText;
    public ParticleSystem NewRecordFX;
    public GameObject NewRecordStarObj;
    public GameObject WatchAdForExtraGemsObj;
    public GameObject RemoveAdsObj;

    public GameObject ShareObject;
    public RawImage SSImg;

    private bool adShown;

    private string shareMsg = "I challenge you to beat my score in Hop Colors!";
    private string iosUrl = "https://store.example/apps/hop-colors/ios";
    private string androidUrl = "https://store.example/apps/hop-colors/android";

    void OnEnable() {
        UnityIAPManager.onSuccessfulIAPPurchase += UnityIAPManager_onSuccessfulIAPPurchase;
        UIComponentEnterAnimator.enterAnimComplete += UIComponentEnterAnimator_enterAnimComplete;
    }

    void OnDisable() {
        UnityIAPManager.onSuccessfulIAPPurchase -= UnityIAPManager_onSuccessfulIAPPurchase;
        UIComponentEnterAnimator.enterAnimComplete -= UIComponentEnterAnimator_enterAnimComplete;
    }

    /// <summary>
    /// The event fires for every animated element, so the object check limits the confetti to the
    /// score element and the best check limits it to record sessions.
    /// </summary>
    void UIComponentEnterAnimator_enterAnimComplete(GameObject obj)
    {
        if (obj.Equals(CurrentScoreObj) && VELTEREL_WB_Singleton<ScoringSystem>.Instance.isBest)
        {
            NewRecordFX.Play(true);

            VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("ConfettiExplode", 1, 1f);
        }
    }

    void UnityIAPManager_onSuccessfulIAPPurchase()
    {
        // Checks the stored balance rather than the purchase itself, so any successful purchase
        // rechecks ownership.
        if (RalraTo.VirtualStorage.GetItemBalance("velterel_jd_remove_ads") > 0)
        {
            RemoveAdsObj.SetActive(false);
        }
    }

    void Update()
    {
        // Unity reports the Android back button as Escape, so back also restarts the game.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            RestartGame();
        }
    }

    public void Initialize(int sessionScore) {
        ShareObject.SetActive(false);
        this.ProcessShareScreenshotButton();

        // The returned list is captured by the delayed lambda below.
        List<InGameItem> unlocked = VELTEREL_WB_Singleton<CharacterDataManager>.Instance.CheckForNewItemStatus();

        if (unlocked.Count > 0)
        {
            // A 1.5 s value tween on scaled time serves as the delay; RestartGame cancels it, so
            // leaving early means the menu never opens.
            LeanTween.value(gameObject, 0, 1, 1.5f).setOnComplete(() =>
            {
                VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_ItemSuggestMenu").GetComponent<UIItemSuggestMenu>().Init(unlocked);
            });
        }

        // Binds the canvas to whichever camera is main at this moment.
        canvas.worldCamera = Camera.main;

        // Both ad-related buttons start hidden each time the screen is shown.
        RemoveAdsObj.SetActive(false);
        WatchAdForExtraGemsObj.SetActive(false);

        // Record visuals are reset on each show; the star is switched on just below for a best
        // score, and the particles wait for the score element's entry.
        NewRecordStarObj.SetActive(false);
        NewRecordFX.Stop();

        adShown = false;

        if (VELTEREL_WB_Singleton<ScoringSystem>.Instance.isBest) {
            NewRecordStarObj.SetActive(true);
            ScoreStatus.text = "NEW RECORD";
        } else {
            VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("ImpactMetal", 0.5f, 1f, false, false, LeanTweenType.linear, 0.5f);
            ScoreStatus.text = "YOU SCORED";
        }
        CurrScoreText.text = sessionScore + "";

        BestScoreText.text = VELTEREL_WB_Singleton<GameDataManager>.Instance.GetHighscore() + "";

    }

    public void RestartGame() {
        // Cancels this object's tweens first, so a pending suggestion menu does not open during
        // the level load.
        LeanTween.cancel(gameObject);
        VELTEREL_WB_Singleton<LevelLoader>.Instance.LoadLevel(GameLevels.MainLevel, true);
    }

    // Share screenshot
    void ProcessShareScreenshotButton()
    {
        ShareObject.SetActive(true);

        // Renders every camera once into a fresh texture to produce a still preview for the share
        // button; the preview of the last game over is let go first.
        if (SSImg.texture is RenderTexture)
            Destroy(SSImg.texture);
        RenderTexture previewRT = new RenderTexture(Screen.width, Screen.height, 24);
        foreach (Camera cam in Camera.allCameras)
        {
            // Each camera renders into the same texture in the order Camera.allCameras lists them,
            // then is detached so it draws to the screen again.
            cam.targetTexture = previewRT;
            cam.Render();
            cam.targetTexture = null;
        }
        SSImg.texture = previewRT;
    }

    static Sharing.SharingCompletion s_SharingCompletion;

    public void ShareScreenshot()
    {
        // variables
        string shareText = string.Empty;

        // Other platforms get an empty message, so only the image is shared.
        if(Application.platform == RuntimePlatform.Android)
        {
            shareText = shareMsg + androidUrl;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            shareText = shareMsg + iosUrl;
        }
        // ss
        { 
            //create share Sheet
            ShareSheet shareSheet    = new ShareSheet ();

            //add data
            shareSheet.Text         = shareText; 

            // The pooled screenshot overlay is taken only for this render and goes back to the
            // pool right after it.
            GameObject screenshotUI = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_ScreenShot");

            Camera UICam = null;
            // Takes the first camera tagged UI; Camera.allCameras lists only enabled cameras.
            for(int i=0; i<Camera.allCameras.Length; ++i)
            {
                if (Camera.allCameras[i].CompareTag("UI"))
                {
                    UICam = Camera.allCameras[i];
                    break;
                }
            }

            screenshotUI.GetComponent<UIScreenshot>().Inititalize(UICam);

            // This is the texture UIGameScorePointer refreshes during play.
            var screenshotRT = VELTEREL_WB_Singleton<GameManager>.Instance.screenshotRT;

            UICam.targetTexture = screenshotRT;
            UICam.Render();
            UICam.targetTexture = null;

            VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(screenshotUI);

            // Create Texture2D from same RenderTexture
            Texture2D texture = new Texture2D(Screen.width, Screen.height);
            // ReadPixels copies from whichever RenderTexture is active, so the shared texture is
            // made active first and the active target is cleared afterwards.
            RenderTexture.active = screenshotRT;
            texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            // Apply commits the copied pixels to the texture before it is attached.
            texture.Apply();

            // Detach UI from camera
            Camera.main.targetTexture = null;
            RenderTexture.active = null;


            shareSheet.AttachImage(texture);

            // show popover controller
            NPBinding.UI.SetPopoverPointAtLastTouchPosition ();
            // The texture is destroyed once the share view reports any result, so each share frees
            // its own copy.
            NPBinding.Sharing.ShowView (shareSheet, (eShareResult _result) => { Destroy(texture); });
        }    
    }        
}
