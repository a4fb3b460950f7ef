/*
 * Drives the in-game HUD by turning scoring, tutorial, game-end, trigger and boost events from
 * other systems into score text, floating 3D text, a bar toward the next target, and fades of the
 * speed effect and swipe hint. Initialize must run before play: it resets every panel and caches
 * the stored best as a fraction of the next target. Update then compares the live session fraction
 * against that cached value each frame. The swipe hint is shown at its trigger until the player
 * first moves sideways while it is up; a coroutine watches the player's x position, saves a
 * PlayerPrefs flag on the first change and fades the hint out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIMainGame : MonoBehaviour, IResetToDefaults {
    public CanvasGroup CG;
    public Text ScoreText;
    public GameObject ComboTextPos;
    public CanvasGroup ScreenshotCG;
    public Text ScreenshotBestScoreText;
    public CanvasGroup FXPanelCG;
    public Image FXPanel,FillerBar;
    public Text TargetScoreText;
    public Slider CurrHighScoreSlider;
    public GameObject SwipeTutorialObj;
    public CanvasGroup SpeedFXCG;

    /// <summary>
    /// currHSVal holds the stored best as a fraction of the next target and is set only in
    /// Initialize; sessionHSVal is the current run's fraction, rewritten every frame in Update
    /// while continuous scoring runs.
    /// </summary>
    float currHSVal, sessionHSVal;
    const int comboIncreaseFont = 2;

    Color normalFillCol = Color.white;
    /// <summary>
    /// Bar colour used once the run passes the stored best.
    /// </summary>
    Color newBestFillCol = new Color32(255,218,98,255);
    List<string> boostStatusTexts = new List<string>{"WOOOOO!","AW YEAH!","SPEEEED!","POWERRR!"};
    List<string> comboTexts = new List<string>{"NICE!","SWEET!","AWESOME!","WOW!","PERFECTION!"};
    string notEnufGems = "NOT ENOUGH GEMS!";

    public static event System.Action onStopBlock;    

    /// <summary>
    /// The handlers are on static events, so OnDisable must remove the same ones or a disabled HUD
    /// would keep receiving them.
    /// </summary>
    private void OnEnable() {
        ScoringSystem.onNormalScore += ScoringSystem_onNormalScore;
        UITutorial.onTutorialStatus += UITutorial_onTutorialStatus;
        GameManager.onGameEnd += GameManager_onGameEnd;
        PlayerEnterTrigger.onPlayerEnterTrigger += PlayerEnterTrigger_onPlayerEnterTrigger;
        PlayerController.onBoostStatus += PlayerController_onBoostStatus;
    }   

    private void OnDisable() {
        ScoringSystem.onNormalScore -= ScoringSystem_onNormalScore;
        UITutorial.onTutorialStatus -= UITutorial_onTutorialStatus;
        GameManager.onGameEnd -= GameManager_onGameEnd;
        PlayerEnterTrigger.onPlayerEnterTrigger -= PlayerEnterTrigger_onPlayerEnterTrigger;        
        PlayerController.onBoostStatus -= PlayerController_onBoostStatus;        
    }

    void PlayerController_onBoostStatus(bool status) {
        // A fade still running is dropped, so fast toggles do not overlap.
        LeanTween.cancel(SpeedFXCG.gameObject);
        if(status) {
            // Fade in quickly and fade out slowly.
            LeanTween.alphaCanvas(SpeedFXCG, 1f, 0.3f);
        } else {
            LeanTween.alphaCanvas(SpeedFXCG, 0f, 1.0f);
        }
    }

    void PlayerEnterTrigger_onPlayerEnterTrigger(PlayerEnterTriggerType triggerType) {
        if(triggerType == PlayerEnterTriggerType.SwipeTutorial) {
            // Returning while the hint is active avoids starting a second AutoCloseSwipeTutorial
            // coroutine for the same showing.
            if(SwipeTutorialObj.activeInHierarchy)
                return;
            
            // The flag is written only by AutoCloseSwipeTutorial, so the hint reappears at this
            // trigger on later runs until the player has actually moved once while it was shown.
            if(PlayerPrefs.GetInt("SwipeTutorialShown",0) == 0) {
                ShowSwipeTutorial();
                StartCoroutine(AutoCloseSwipeTutorial());            
            }
        }
    }

    void ScoringSystem_onNormalScore(int amt) {
        Show3DText("+"+amt,6f,0.5f);
    }    

    private void GameManager_onGameEnd() {
        // Stopping every coroutine ends a pending AutoCloseSwipeTutorial, so the shown flag is not
        // saved for that run.
        StopAllCoroutines();
        HideSwipeTutorial();
    }    

    void UITutorial_onTutorialStatus(bool status) {
        // Only the end of the tutorial restores the HUD; a true status leaves alpha and
        // interactivity as they are.
        if(status == false) {
            CG.interactable = true;
            CG.alpha = 1f;
        }            
    }    

    /// <summary>
    /// Refreshes the score label from the session total, then takes a pooled 3D text object, places
    /// it at the local player and passes it the message, font size and rise distance.
    /// </summary>
    void Show3DText(string msg, float fontSize = 5f, float yDelta = 0.5f) {
        ScoreText.text = VELTEREL_WB_Singleton<ScoringSystem>.Instance.SessionScore.ToString();
        GameObject textObj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.Misc,"3DText");
        Vector3 pos = VELTEREL_WB_Singleton<GameManager>.Instance.LocalPlayer.transform.position;
        textObj.transform.position = pos;
        textObj.GetComponent<Text3D>().Init(msg,fontSize,yDelta);
    }    

    public void Initialize() {
        CG.alpha = 1f;
        SpeedFXCG.alpha = 0f;
        CG.interactable = true;
        ScreenshotCG.alpha = 0f;
        ScoreText.text = "0";
        FXPanel.enabled = false;
        FXPanelCG.alpha = 0f;
        SwipeTutorialObj.active = false;
        sessionHSVal = 0f;
        FillerBar.color = normalFillCol;
        // The target gets an m suffix, so a target of 500 shows as 500m.
        TargetScoreText.text = VELTEREL_WB_Singleton<GameManager>.Instance.GetNextTargetScore().ToString()+"m";
        // The stored best goes to the slider and is also cached in currHSVal, so Update can detect
        // a new best without asking GameManager again.
        CurrHighScoreSlider.value = currHSVal = VELTEREL_WB_Singleton<GameManager>.Instance.GetCurrHighScorePercentOfNextTarget();
    }

    void Update() {
        // Only continuous scoring updates the label here; otherwise it changes only when
        // Show3DText runs.
        if(VELTEREL_WB_Singleton<ScoringSystem>.Instance.scoringType == ScoringSystemType.Continuous 
            && VELTEREL_WB_Singleton<GameManager>.Instance.isGameInProgress) {
            ScoreText.text = VELTEREL_WB_Singleton<ScoringSystem>.Instance.GetSessionScore().ToString()+"m";
            sessionHSVal = VELTEREL_WB_Singleton<GameManager>.Instance.GetPercentageOfNextTarget(
                VELTEREL_WB_Singleton<ScoringSystem>.Instance.ContinuousSessionScore
            );
            FillerBar.fillAmount = sessionHSVal;
            // For example, a session fraction of 0.62 against a stored 0.55 switches the colour;
            // nothing here switches it back before the next Initialize.
            if(sessionHSVal > currHSVal) {
                FillerBar.color = newBestFillCol;
            }
        }        
    }

    public void OnTapScreen() {
        if(Time.timeScale != 0f) {
        }
    }

    //swipe tutorial related methods
    void ShowSwipeTutorial() {
        // Alpha is zeroed before activation so the hint does not appear at full opacity before the
        // one-second fade starts.
        CanvasGroup cg = SwipeTutorialObj.GetComponent<CanvasGroup>();
        cg.alpha = 0f;
        SwipeTutorialObj.active = true;
        LeanTween.cancel(SwipeTutorialObj);
        LeanTween.alphaCanvas(cg, 1f, 1f);
    }

    void HideSwipeTutorial() {
        // An inactive hint has nothing to fade, and cancelling its tweens would be pointless.
        if(SwipeTutorialObj.activeInHierarchy == false)
            return;
        CanvasGroup cg = SwipeTutorialObj.GetComponent<CanvasGroup>();
        LeanTween.cancel(SwipeTutorialObj);
        // The object is deactivated only after the fade completes, so activeInHierarchy stays true
        // during the fade-out and the trigger handler will not reshow it in that time.
        LeanTween.alphaCanvas(cg, 0f, 1f).setOnComplete(()=>SwipeTutorialObj.active = false);
    }
    
    IEnumerator AutoCloseSwipeTutorial() {
        //close the swipe tutorial automatically if the player swipes on his own
        float initXPos = VELTEREL_WB_Singleton<GameManager>.Instance.LocalPlayer.transform.position.x;
        float currXPos = initXPos;
        // Polls once per frame; exact float equality means any change in x, however small, ends
        // the wait.
        while(currXPos == initXPos) {
            yield return null;
            currXPos = VELTEREL_WB_Singleton<GameManager>.Instance.LocalPlayer.transform.position.x;
        }

        PlayerPrefs.SetInt("SwipeTutorialShown",1);
        HideSwipeTutorial();
    }

    //iresettodefaults
    public void ResetToDefaults() {
        // Deactivates the hint at once, without the fade that HideSwipeTutorial uses.
        SwipeTutorialObj.active = false;
    }
}
