/*
 * Keeps a ball icon image in step with the ball selector: it refreshes when enabled and whenever
 * UIBallSelector reports a selection, and on disable it drops the handler and stops its
 * coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UICurrentBallIcon : MonoBehaviour
{

    public Image BallIcon;

    private Coroutine ballCycleCoroutine;

    void OnEnable()
    {
        UIBallSelector.onBallSelected += UIBallSelector_onBallSelected;
        UpdateIcon();
    }

    void OnDisable()
    {
        UIBallSelector.onBallSelected -= UIBallSelector_onBallSelected;
        StopAllCoroutines();
        ballCycleCoroutine = null;
    }

    void UIBallSelector_onBallSelected(string ballname)
    {
        UpdateIcon();
    }

    /// <summary>
    /// Shows each character's UI icon in turn for 0.2 s of scaled time, starting over from the
    /// first after the last.
    /// </summary>
    IEnumerator CycleThroughBalls()
    {
        var allBalls = VELTEREL_WB_Singleton<CharacterDataManager>.Instance.GetAllCharactersData();

        while (true)
        {
            for (int i = 0; i < allBalls.Count; i++)
            {
                BallIcon.sprite = VELTEREL_WB_Singleton<SpritesManager>.Instance.GetUIIconFor(allBalls[i]._ID);
                yield return new WaitForSeconds(0.2f);
            }
        }
    }

    void UpdateIcon()
    {
    }
}
