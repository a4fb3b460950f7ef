/*
 * Moves the camera along Z to trail a static target, at a distance chosen by game state and boost,
 * while event handlers set the flags it reads. Handlers subscribed in OnEnable record the slider
 * result, game start and end, and boost status. On game start a tween takes lerpMult from 1 or 4
 * to 10 over 1.5 s of unscaled time. LateUpdate then eases the camera's Z toward the target minus
 * the follow distance and never lets it drop below defCamPos.z. X and Y are left to other tweens
 * and to the level-load reset.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    private float minDistanceFromPlayer = 2.25f;

    private float minDistanceBeforeStart = 5f;

    private float minDistanceAfterGameEnd = 6f;

    private float rotationDamping = 3f;

    private float extraOperationMult = 1f;

    private bool isBoost;

    private Vector3 defCamPos = new Vector3(0f, 4f, -5f);

    private Vector3 defCamEuler = new Vector3(15f, 0f, 0f);

    private Vector3 gameStartCamPos = new Vector3(0f, 4f, -3f);

    private Vector3 gameEndCamPos = new Vector3(0f, 3f, -3f);

    private Vector3 gameStartCamEuler = new Vector3(15f, 0f, 0f);

    private Vector3 gameEndCamEuler = new Vector3(15f, 0f, 0f);

    private float gameEndZAdd = 2.7f;

    private float defCamFOV = 85f;

    private float gameEndCamFOV = 85f;

    private float characterMenuFOV = 32f;

    private bool isBigJumping = true;

    private float wantedRotationAngle;

    private float currentRotationAngle;

    private Vector3 targetPos;

    /// <summary>
    /// Static and set from outside; LateUpdate does nothing while it is null.
    /// </summary>
    public static Transform target;

    private GameManager gm;

    private const float defHeight = 13f;

    private EnvironmentGenerator envGen;

    private bool gameEnded;

    private SliderStopType stopType;

    private const float defLerpMult = 10f;

    /// <summary>
    /// Scales the per-frame Z smoothing in LateUpdate; it is 0 until the first game start, so until
    /// then Lerp returns the current Z and the camera does not follow.
    /// </summary>
    private float lerpMult;

    private void Awake()
    {
        base.transform.position = gameStartCamPos;
        base.transform.localEulerAngles = gameStartCamEuler;
        envGen = VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance;
        gm = VELTEREL_WB_Singleton<GameManager>.Instance;
        extraOperationMult = 1f;
    }

    private void OnEnable()
    {
        // Every subscription is removed again in OnDisable, so a disabled camera is no longer
        // called by these static events.
        GameManager.onSliderStop += GameManager_onSliderStop;
        GameManager.onGameEnd += GameManager_onGameEnd;
        UITutorial.onTutorialStatus += UITutorial_onTutorialStatus;
        LevelLoader.afterLevelLoad += LevelLoader_afterLevelLoad;
        EnvironmentGenerator.onCharacterEnterExit += EnvironmentGenerator_onCharacterEnterExit;
        UIContinueGameMenu.onContinueGame += UIContinueGameMenu_onContinueGame;
        GameManager.onGameStart += GameManager_onGameStart;
        PlayerController.onBoostStatus += PlayerController_onBoostStatus;
    }

    private void OnDisable()
    {
        GameManager.onSliderStop -= GameManager_onSliderStop;
        GameManager.onGameEnd -= GameManager_onGameEnd;
        UITutorial.onTutorialStatus -= UITutorial_onTutorialStatus;
        LevelLoader.afterLevelLoad -= LevelLoader_afterLevelLoad;
        EnvironmentGenerator.onCharacterEnterExit -= EnvironmentGenerator_onCharacterEnterExit;
        UIContinueGameMenu.onContinueGame -= UIContinueGameMenu_onContinueGame;
        GameManager.onGameStart -= GameManager_onGameStart;
        PlayerController.onBoostStatus -= PlayerController_onBoostStatus;
    }

    private void PlayerController_onBoostStatus(bool active)
    {
        isBoost = active;
    }

    private void GameManager_onSliderStop(SliderStopType stop, float forceVal)
    {
        stopType = stop;
    }

    private void GameManager_onGameStart()
    {
        gameEnded = false;
        lerpMult = defLerpMult;
        // A Perfect slider stop starts the smoothing at 4 instead of 1, so the camera closes the
        // gap faster in the first moments of play.
        float startLerpMult = ((stopType == SliderStopType.Perfect) ? 4 : 1);
        // Unscaled time keeps this ramp running even when Time.timeScale is changed.
        LeanTween.value(base.gameObject, startLerpMult, defLerpMult, 1.5f).setOnUpdate(delegate (float val)
        {
            lerpMult = val;
        }).setIgnoreTimeScale(useUnScaledTime: true);
    }

    private void UIContinueGameMenu_onContinueGame()
    {
        // Brings the camera's local X back to 0 over half a second when play continues.
        LeanTween.moveLocalX(base.gameObject, 0f, 0.5f).setEase(LeanTweenType.easeOutCubic).setIgnoreTimeScale(useUnScaledTime: true);
    }

    private void EnvironmentGenerator_onCharacterEnterExit(bool isEnter)
    {
    }

    private void LevelLoader_afterLevelLoad(string levelName)
    {
        // The scene name has to match the enum member's name exactly for the default pose and
        // field of view to be applied.
        if (levelName == GameLevels.MainLevel.ToString())
        {
            base.transform.position = defCamPos;
            base.transform.localEulerAngles = defCamEuler;
            Camera.main.fieldOfView = defCamFOV;
        }
    }

    private void GameManager_onGameEnd()
    {
        gameEnded = true;
    }

    private void UITutorial_onTutorialStatus(bool status)
    {
        if (status)
        {
            extraOperationMult = 0f;
        }
        else
        {
            extraOperationMult = 1f;
        }
    }

    private void RotateToInit()
    {
        // Cancelling first also stops the lerpMult ramp and any other tween on the camera before
        // X, Y and rotation move to the game-start pose.
        LeanTween.cancel(base.gameObject);
        LeanTween.moveX(base.gameObject, gameStartCamPos.x, 0.75f).setEase(LeanTweenType.easeOutSine);
        LeanTween.moveY(base.gameObject, gameStartCamPos.y, 0.75f).setEase(LeanTweenType.easeOutSine);
        LeanTween.rotate(base.gameObject, gameStartCamEuler, 0.75f).setEase(LeanTweenType.easeOutSine);
    }

    private void LateUpdate()
    {
        if (!(target == null))
        {
            // Distance by state: 2.25 during play, 5 before the game ends, and 6 after it ends.
            // Boost adds 1, so it is 3.25 while boosting in play.
            float followDistance = ((!gm.isGameInProgress) ? ((!gameEnded) ? minDistanceBeforeStart : minDistanceAfterGameEnd) : minDistanceFromPlayer);
            if (isBoost)
            {
                followDistance += 1f;
            }
            // Only Z follows. Each frame Lerp covers lerpMult × deltaTime of the gap, so at 10 and
            // 60 fps it covers about 0.16 of the remaining distance.
            targetPos = new Vector3(base.transform.position.x, base.transform.localPosition.y, Mathf.Lerp(base.transform.position.z, target.transform.position.z - followDistance, lerpMult * Time.deltaTime));
            // Clamp so Z never ends below defCamPos.z, which is -5.
            if (targetPos.z < defCamPos.z)
            {
                targetPos = new Vector3(targetPos.x, targetPos.y, defCamPos.z);
            }
            base.transform.position = targetPos;
        }
    }
}
