/*
 * Shows an indicator on the objectives button whenever the objectives manager reports a reward
 * available, checking on enable and on each status update event, and opens the objectives menu
 * through GameManager when pressed.
 */
using UnityEngine;

public class UIObjectivesOpener : MonoBehaviour {
    public GameObject Indicator;

    private void OnEnable() {
        VELTEREL_DR_ObjectivesManager.objectiveStatusUpdated += VELTEREL_DR_ObjectivesManager_objectiveStatusUpdated;
        CheckForUpdate();
    }

    private void OnDisable() {
        VELTEREL_DR_ObjectivesManager.objectiveStatusUpdated -= VELTEREL_DR_ObjectivesManager_objectiveStatusUpdated;
    }

    void VELTEREL_DR_ObjectivesManager_objectiveStatusUpdated() {
        CheckForUpdate();
    }

    //buttons related
    public void OpenObjectives() {
        VELTEREL_WB_Singleton<GameManager>.Instance.OpenObjectivesMenu();
    }

    void CheckForUpdate() {
        bool status = VELTEREL_WB_Singleton<VELTEREL_DR_ObjectivesManager>.Instance.IsRewardAvailable();
        if(status) {
            Indicator.SetActive(true);
        } else {
            Indicator.SetActive(false);
        }
    }
}
