/*
 * Handles a landing target on a platform. A player collision with it either counts as a valid hop,
 * scoring one point and playing an expanding flash, or hands control to GameManager to check
 * whether the run ends. The flash reuses fxObjMR, which OnEnable hides and the tween chain hides
 * again once the flash shrinks away.
 */
using UnityEngine;
using MoreMountains.NiceVibrations;

/// <summary>
/// Zones where Player needs to jump on for achieveing Perfect Score.
/// </summary>
public class PerfectZone : MonoBehaviour,IPlatformComponent
{
    public ColorBlock colBlock;
    public MeshRenderer fxObjMR;

    GameObject _platform;
    Material selfMat;
    BoxCollider boxCol;

    Vector3 defFxScale = new Vector3(1.5f, 0.2f, 1.5f);
    float defFxOpacity = 0.2f;
    float defSelfOpacity = 0.7f;

    public GameObject Platform
    {
        get
        {
            return _platform;
        }
        set
        {
            _platform = value;
        }
    }

    public GameObject GetPlatform()
    {
        return Platform;
    }

    private void Awake()
    {
        // Reading renderer.material gives this zone its own material instance, so alpha changes do
        // not affect other zones.
        selfMat = gameObject.GetComponent<MeshRenderer>().material;
        boxCol = GetComponent<BoxCollider>();
        Vector3 cSize = boxCol.size;
        // The collider footprint is forced to 1.1 by 1.1 in local units, whatever the prefab sets.
        cSize.x = 1.1f;
        cSize.z = 1.1f;
        boxCol.size = cSize;
    }
    private void OnEnable()
    {
        if(fxObjMR != null)
        {
            fxObjMR.enabled = false;
        }
        // Restores the resting opacity each time the zone is enabled.
        selfMat.SetFloat("_Alpha", defSelfOpacity);
        PlayerController.onCollideWith += PlayerController_onCollideWith;
    }
    private void OnDisable()
    {
        PlayerController.onCollideWith -= PlayerController_onCollideWith;
    }

    private void ScoringSystem_onPerfectScore(int combo)
    {
    }

    private void PlayerController_onCollideWith(GameObject obj)
    {
        if (obj == gameObject)
        {
            if (colBlock.isValidHop())
            {
                showPerfectFX();
                ScoringSystem.Instance.IncreaseScore(1, true);
            }
            else
            {
                GameManager.Instance.CheckForEndOrContinue();
            }

        }
    }

    void showPerfectFX()
    {
        if (fxObjMR != null)
        {
            fxObjMR.enabled = true;
            fxObjMR.gameObject.transform.localScale = defFxScale;
            fxObjMR.material.SetFloat("_Alpha", defFxOpacity);
            fxObjMR.material.SetColor("_MainColor", EnvironmentGenerator.Instance.GetColorForBlockColor(EnvironmentGenerator.Instance.CurrentBlockColor));
            // The flash size grows with the combo: a combo of 2 adds 1.5, so the flash scales to 3
            // x 0.2 x 3.
            float extraScale = (ScoringSystem.Instance.GetCombo() + 1) * 0.5f;
            LeanTween.scale(fxObjMR.gameObject, new Vector3(defFxScale.x + extraScale, defFxScale.y, defFxScale.z + extraScale), 0.5f).setEase(LeanTweenType.easeOutCubic);
            // Alpha rises from 0.2 to 0.5 over the same half second, then the flash shrinks to
            // zero and its renderer is disabled.
            LeanTween.value(gameObject, defFxOpacity, 0.5f, 0.5f).setEase(LeanTweenType.easeOutCubic)
                .setOnUpdate((float val) => {
                    fxObjMR.material.SetFloat("_Alpha", val);
                })
                .setOnComplete(() =>
                    {
                        LeanTween.scale(fxObjMR.gameObject, Vector3.zero, 0.5f).setEase(LeanTweenType.easeOutSine)
                    .setOnComplete(() =>
                    {
                        fxObjMR.enabled = false;
                    });
                });

        }
    }
}
