/*
 * Displays saved pickup-word progress each time it is enabled. It colors the picked letters and,
 * where the fields are assigned, shows the reward amount and the fill fraction.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPickupWordProcessorBasic : MonoBehaviour
{
    public Text WordText;
    public Text RewardAmtText;
    public Image RewardFillImage;

    string currPickupWord;

    void OnEnable()
    {
        ProcessWord();
    }

    void ProcessWord()
    {
        PickupWordsData pwd = VELTEREL_WB_Singleton<GameDataManager>.Instance.GetPickupWordsData();
        currPickupWord = VELTEREL_WB_Singleton<GameManager>.Instance.GetCurrentPickupWord();
        // lastPickedLetterIndex + 1 is the number of letters picked; -1 yields 0 and shows the
        // plain word.
        WordText.text = GetFormattedText(pwd.lastPickedLetterIndex + 1);

        // The reward text and fill image are optional; unassigned ones are skipped.
        if (RewardAmtText != null)        
            RewardAmtText.text = (currPickupWord.Length * GameManager.PickupLetterValue).ToString();
        
        if (RewardFillImage != null)
            RewardFillImage.fillAmount = ((float)(pwd.lastPickedLetterIndex + 1) / currPickupWord.Length);
    }

    /// <summary>
    /// Works the same way as the other processor's formatter; a count above the word length makes
    /// Substring throw.
    /// </summary>
    string GetFormattedText(int lettersPicked)
    {
        if(lettersPicked == 0)
        {
            return currPickupWord;
        }

        string textOut = "<color=#00D60AFF>" + currPickupWord.Substring(0, lettersPicked) +
            "</color>" + currPickupWord.Substring(lettersPicked, currPickupWord.Length - lettersPicked);
        return textOut;
    }
}
