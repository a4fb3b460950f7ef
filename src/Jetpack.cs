using UnityEngine;

/// <summary>
/// Switches jetpack particle effects in response to game and player events.
/// </summary>
public class JetPack : MonoBehaviour
{

    public ParticleSystem BoostFX;//fx played when thruster boost happens
    public ParticleSystem NormalFX;//fx played when no boost happens
    public ParticleSystem HoverFX;//fx played when game ends and player hovers down
    public ParticleSystem PerfectFX;//fx played when a perfect hop happens
    public ParticleSystem PoofFX;//fx played when game start happens
    public ParticleSystem EmptyFX;//fx played when fuel tank is empty
    public ParticleSystem NormalLaunchFX;//fx played when game start happens post counter

    private void OnEnable()
    {
        GameManager.onSliderStop += GameManager_onSliderStop;
        GameManager.onGameStart += GameManager_onGameStart;
        GameManager.onGameEnd += GameManager_onGameEnd;
        PlayerController.onBoostStatus += PlayerController_onBoostStatus;
        PlayerController.onFuelEnding += PlayerController_onFuelEnding;
    }

    private void OnDisable()
    {
        GameManager.onSliderStop -= GameManager_onSliderStop;
        GameManager.onGameStart -= GameManager_onGameStart;
        GameManager.onGameEnd -= GameManager_onGameEnd;
        PlayerController.onBoostStatus -= PlayerController_onBoostStatus;
        PlayerController.onFuelEnding -= PlayerController_onFuelEnding;
    }

    private void PlayerController_onFuelEnding()
    {
        // Other looping effects are stopped first so only one state effect plays at a time.
        ResetFX();
        EmptyFX.Play();
    }

    private void GameManager_onGameEnd()
    {
        ResetFX();
        HoverFX.Play();
    }

    private void PlayerController_onBoostStatus(bool status)
    {
        if(status)
        {
            ResetFX();
            BoostFX.Play();
        }
        else
        {
            ResetFX();
            NormalFX.Play();
        }
    }

    private void GameManager_onGameStart()
    {
        ResetFX();
        NormalFX.Play();
        PoofFX.Play();
    }

    private void GameManager_onSliderStop(SliderStopType stop, float forceval)
    {
        // Launch effects are not reset, so they can overlap the running state effect.
        if (stop == SliderStopType.Perfect)
        {
            PerfectFX.Play();
        }
        else
        {
            NormalLaunchFX.Play();
        }
    }


    public void Init()
    {
        // Starts hovering without calling ResetFX, so it may play alongside other effects.
        HoverFX.Play();
    }

    private void ResetFX()
    {
        BoostFX.Stop();
        NormalFX.Stop();
        HoverFX.Stop();
        PerfectFX.Stop();
        EmptyFX.Stop();
        NormalLaunchFX.Stop();
    }
}
