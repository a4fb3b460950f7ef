/*
 * Shows one objective's current target as text, a progress bar, a reward icon and a claim button.
 * Initialize stores the objective, and RefreshObjective fetches its active target from the
 * objectives manager for MapTargetToUI to render. Claiming goes through the manager and then
 * re-reads the active target, so the row shows whatever the manager now reports.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIObjective : MonoBehaviour {
    public Text ObjectiveText, ProgressCountText, RewardAmtText;
    public Image RewardTypeIcon, ProgressBarImg;
    public Button RewardButton;
    public Image ClaimedImage;

    VELTEREL_DR_Objective objective;
    VELTEREL_DR_ObjectiveTarget currTarget;

    public void Initialize(VELTEREL_DR_Objective obj) {
        //initialize the menu
        objective = obj;
        RefreshObjective();        
    }

    void MapTargetToUI() {
        ClaimedImage.enabled = false;
        ObjectiveText.text = currTarget.displayStr;
        ProgressCountText.text = string.Format("{0}/{1}",currTarget.curr,currTarget.target);
        // The float cast makes this a fractional fill, so 3 of 10 fills 0.3 of the bar.
        ProgressBarImg.fillAmount = (float)currTarget.curr / currTarget.target;

        VELTEREL_DR_ObjectiveReward reward = currTarget.reward;
        RewardAmtText.text = reward.count.ToString();
        RewardTypeIcon.sprite = VELTEREL_WB_Singleton<SpritesManager>.Instance.GetUIIconFor(
            VELTEREL_WB_Singleton<GameManager>.Instance.GetSpriteNameForVirtualItemID(reward.virtualItemID)
        ); ;

        // Only a completed target enables the claim button; the claimed badge shows only for
        // Claimed, and any other status leaves it hidden as set at the top.
        if(currTarget.status == VELTEREL_DR_ObjectiveStatus.Completed) {
            RewardButton.interactable = true;
        } else {
            RewardButton.interactable = false;
            if(currTarget.status == VELTEREL_DR_ObjectiveStatus.InProgress) {
                ClaimedImage.enabled = false;
            } else if(currTarget.status == VELTEREL_DR_ObjectiveStatus.Claimed) {
                ClaimedImage.enabled = true;
            }
        }
    }

    void RefreshObjective() {
        currTarget = VELTEREL_WB_Singleton<VELTEREL_DR_ObjectivesManager>.Instance.GetCurrentActiveTargetOfObjective(objective.id);
        MapTargetToUI();
    }

    /// <summary>
    /// Checks currTarget for null, so this returns false instead of throwing when called before
    /// Initialize.
    /// </summary>
    public bool isRewardAvailable() {
        //to be used to bring all the reward availble obejctes to top
        if(currTarget != null && currTarget.status == VELTEREL_DR_ObjectiveStatus.Completed) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Gives progress in percent, for example curr 3 and target 10 gives 300 / 10 = 30; the menu
    /// only tests it against zero.
    /// </summary>
    public float GetCompletionPercentage() {
        //to be used to track which obj is most completed and put it on top
        return currTarget.curr*100 / currTarget.target;
    }

    //buttons related
    public void ClaimReward() {
        VELTEREL_WB_Singleton<VELTEREL_DR_ObjectivesManager>.Instance.ClaimReward(objective.id);
        RefreshObjective();
    }    
}
