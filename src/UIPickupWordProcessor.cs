/*
 * Shows progress on the current pickup word in a pooled popup by coloring the picked letters and
 * filling a reward bar. Initialize reads the saved pickup-word data and the current word, resets
 * every effect, then starts the ProcessWord coroutine, so it must run before that coroutine. When
 * the saved current word index equals the last completed index, the coroutine reveals the letters
 * one by one and the popup stays open until CollectReward runs. CollectReward advances and saves
 * the word data, shows the gem reward and grants it after a tween. Otherwise the coroutine replays
 * this session's letter pickups and returns the popup to the pool by itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using static Tags;

public class UIPickupWordProcessor : MonoBehaviour
{
    //assigned in inspector
    public Canvas canvas;
    public Text WordText;
    public Image RewardFillImage;
    public Text RewardAmtText;
    public GameObject RewardReadyShineFX;
    public GameObject RewardObj;
    public UIGemFragments GemsFragmentsScript;
    public Image VCImg;
    public CanvasScaler cs;

    public GameObject GemsGainedObject;
    public Text GemsGainedText;
    public ParticleSystem StarsFX;
    public ParticleSystem BurstFX;

    public GameObject FingerTapHintObj;

    public GameObject WatchAdFor2XObj;

    //non-assignables
    private PickupWordsData pwd;
    /// <summary>
    /// Set in Initialize and read by ProcessWord(int) and CollectReward; its length sets both the
    /// reward amount and the fill fraction.
    /// </summary>
    private string currPickupWord;

    // Use this for initialization
    public void Initialize()
    {
        StarsFX.Stop();
        BurstFX.Stop();
        // CollectReward edits this object and passes it back to SetPickUpWordsData to save the
        // advanced word.
        pwd = VELTEREL_WB_Singleton<GameDataManager>.Instance.GetPickupWordsData();

        WatchAdFor2XObj.SetActive(false);

        GemsGainedObject.SetActive(false);
        RewardObj.SetActive(true);
        RewardReadyShineFX.SetActive(false);
        GemsFragmentsScript.gameObject.SetActive(false);
        FingerTapHintObj.SetActive(false);

        RewardFillImage.fillAmount = 0;

        currPickupWord = VELTEREL_WB_Singleton<GameManager>.Instance.GetCurrentPickupWord();
        // The reward is the number of letters times PickupLetterValue; for example, a 5-letter
        // word with a value of 2 shows 10. CollectReward computes the same figure when it grants
        // gems.
        RewardAmtText.text = (currPickupWord.Length * GameManager.PickupLetterValue).ToString();

        WordText.text = currPickupWord;
        StartCoroutine(ProcessWord());
    }

    IEnumerator ProcessWord()
    {
        // Equal indices mean the current word is fully picked. This branch leaves the popup open
        // for a tap, while the other branch closes it.
        if (pwd.currentWordIndex == pwd.lastCompletedWordIndex)//full word complete
        {
            yield return new WaitForSeconds(1);

            // i runs from 1 to Length, so the last step colors the whole word and the fill reaches
            // exactly 1. A 4-letter word steps through 0.25, 0.5, 0.75 and 1, a quarter second
            // apart.
            for (int i = 1; i <= currPickupWord.Length; i++)
            {
                WordText.text = ProcessWord(i);
                float fillPercent = ((float)i / currPickupWord.Length);
                RewardFillImage.fillAmount = fillPercent;
                VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("Thud",1,1);
                yield return new WaitForSeconds(0.25f);
            }

            RewardReadyShineFX.SetActive(true);//FX of finger about to tap to get reward
            
            //hints at collecting with finger tap
            LeanTween.value(FingerTapHintObj, 0, 1,2f).setOnComplete(() =>
            {
                // Runs when the 2-second 0-to-1 tween on FingerTapHintObj completes, so the tween
                // only delays the hint. CollectReward cancels that tween, so a tap before then
                // keeps the hint hidden.
                FingerTapHintObj.SetActive(true);
            });
            
            VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("WordComplete", 0.5f, 1);
        }
        else
        {
            // Indices of letters picked during this play; the display starts from the first of
            // them and then steps through all of them.
            List<int> sessionPickups = VELTEREL_WB_Singleton<GameManager>.Instance.sessionPickupLetterIndices;
            //if session pickups happened in current play, show that
            if (sessionPickups.Count > 0)
            {
                // ProcessWord(i) colors the first i letters, so passing the first session index
                // colors the letters before it; an index of 2 colors two letters.
                WordText.text = ProcessWord(sessionPickups[0]);
                float fillPercent = ((float)(sessionPickups[0] + 1) / currPickupWord.Length);
                RewardFillImage.fillAmount = fillPercent;
            }
            else
            {
                // With no session pickups this shows the saved progress. An index of -1, which
                // CollectReward sets for a new word, gives 0 colored letters and an empty bar.
                WordText.text = ProcessWord(pwd.lastPickedLetterIndex + 1);
                float fillPercent = ((float)(pwd.lastPickedLetterIndex + 1) / currPickupWord.Length);
                RewardFillImage.fillAmount = fillPercent;
            }

            yield return new WaitForSeconds(1f);
            

            //add lapse of pickups if session pickups happened
            for (int i = 0; i < sessionPickups.Count; i++)
            {
                // Each session index i is shown as i+1 letters; for example, indices 2 and 3 in a
                // 6-letter word step the bar to 0.5 and then about 0.67.
                WordText.text = ProcessWord(sessionPickups[i] + 1);
                float fillPercent = ((float)(sessionPickups[i] + 1) / currPickupWord.Length);
                RewardFillImage.fillAmount = fillPercent;
                VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("Thud3", 1, 1);
                yield return new WaitForSeconds(0.25f);
            }

            // This branch needs no tap; after a short hold it closes itself.
            yield return new WaitForSeconds(1.25f);

            CloseMenu();
        }
    }

    /// <summary>
    /// Builds the rich-text word; for example, "CAT" with 2 gives
    /// "&lt;color=lime&gt;CA&lt;/color&gt;T". Zero returns the plain word without an empty color
    /// tag. A count above the word length makes Substring throw.
    /// </summary>
    string ProcessWord(int lettersPicked)
    {
        if (lettersPicked == 0)
        {
            return currPickupWord;
        }

        string textOut = "<color=lime>" + currPickupWord.Substring(0, lettersPicked) +
            "</color>" + currPickupWord.Substring(lettersPicked, currPickupWord.Length - lettersPicked);
        return textOut;
    }

    public void CollectReward()
    {
        // Taps before the word is complete do nothing.
        if (pwd.currentWordIndex == pwd.lastCompletedWordIndex)//full word complete
        {
            LeanTween.cancel(FingerTapHintObj);
            FingerTapHintObj.SetActive(false);

            //update records
            pwd.currentWordIndex++;
            // The next word begins with no letters picked, because the display code adds 1 to this
            // index.
            pwd.lastPickedLetterIndex = -1;

            //log stat
            VELTEREL_WB_Singleton<GameStatistics>.Instance.LogIncreasingStat("STAT_WORDS_COLLECTED", 1);

            //save data
            VELTEREL_WB_Singleton<GameDataManager>.Instance.SetPickUpWordsData(pwd);

            // Stored in a local so the delayed tween callback below grants the same amount shown
            // in the text.
            int GemsRewardAmt = currPickupWord.Length * GameManager.PickupLetterValue;

            GemsFragmentsScript.gameObject.SetActive(true);
            // The gem fragment effect is given VCImg's object, and its completion callback closes
            // this popup.
            GemsFragmentsScript.Initialize(VCImg.gameObject, () =>
            {
                CloseMenu();
            });

            // A 1.5-second tween on this object delays the currency grant until its completion.
            LeanTween.value(this.gameObject, 0.0f, 1, 1.5f).setOnComplete(() =>
            {
                VELTEREL_WB_Singleton<GameManager>.Instance.GiveVirtualCurrency(CurrencyType.Gems, GemsRewardAmt);
            });

            // Swaps the fill bar for the "+N" gained text.
            RewardObj.SetActive(false);
            GemsGainedText.text = "+" + GemsRewardAmt;
            GemsGainedObject.SetActive(true);

           
            BurstFX.Play();
        }
    }

    void CloseMenu()
    {
        // The popup is pooled rather than destroyed, and Initialize resets its state on the next
        // use.
        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(this.gameObject);
    }
}
