/*
 * Fills a container with one pooled row per objective each time the menu is enabled, adding one
 * row per frame, then reorders the rows in the hierarchy. Rows from a previous opening are
 * returned to the pool first. Each reorder moves a row to the first sibling position, so the pass
 * that runs last wins: rows with a claimable reward end up above rows that are only started.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIObjectivesMenu : MonoBehaviour {
    public GameObject ObjsContainer;
    List<GameObject> objsList = new List<GameObject>();

    private void OnEnable() {
        ResetMenu();
        StartCoroutine(LoadObjectives());
    }

    System.Collections.IEnumerator LoadObjectives() {
        Dictionary<string, VELTEREL_DR_Objective> objs = VELTEREL_WB_Singleton<VELTEREL_DR_ObjectivesManager>.Instance.GetGameObjectives();
        foreach(VELTEREL_DR_Objective o in objs.Values) {
            GameObject obj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI,"UI_Objective");
            // Scale and local position are reset after reparenting so the row lays out at unit
            // scale at the container's origin.
            obj.transform.SetParent(ObjsContainer.transform);
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            obj.GetComponent<UIObjective>().Initialize(o);
            objsList.Add(obj);
            yield return null; //i want each object to show up one by one
        }

        ShowMostCompletedObjectivesOnTop();
        BringCompletedObjectivesToTop();
    }

    void ShowMostCompletedObjectivesOnTop() {
        //put your most completed objectives on top
        for(int i = 0; i < objsList.Count; i++) {
            UIObjective obj = objsList[i].GetComponent<UIObjective>();
            // Every started objective is moved to the top in list order, so later ones in the loop
            // end up above earlier ones.
            if(obj.GetCompletionPercentage() > 0) {
                objsList[i].transform.SetAsFirstSibling();
            }
        }
    }

    void BringCompletedObjectivesToTop() {
        for(int i = 0; i < objsList.Count; i++) {
            if(objsList[i].GetComponent<UIObjective>().isRewardAvailable()) {
                objsList[i].transform.SetAsFirstSibling();
            }
        }
    }

    void ResetMenu() {
        // These are the rows from the previous opening; clearing the list afterwards keeps them
        // from being returned twice.
        for(int i = 0; i < objsList.Count; i++) {
            VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(objsList[i]);
        }
        objsList.Clear();
    }

    //buttons related
    public void CloseMenu() {
        VELTEREL_WB_Singleton<GameManager>.Instance.CloseObjectivesMenu();
    }
}
