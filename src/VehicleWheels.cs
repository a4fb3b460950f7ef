/*
 * Spins the wheels about their local X axis once the game starts, scaled by the environment's
 * gameSpeed, and holds them still while the tutorial status is true.
 */
using System.Collections; using System.Collections.Generic; using UnityEngine;

public class VehicleWheels : MonoBehaviour, IResetToDefaults {
	public bool canRotate;
	Rigidbody rb;
	public int dir = 1;
	float eopMult = 1f;
	void Awake () {
		rb = GetComponent<Rigidbody>();
	}
    private void OnEnable() {
        GameManager.onGameStart += GameManager_onGameStart;
        UITutorial.onTutorialStatus += UITutorial_onTutorialStatus;
    }

    private void OnDisable() {
        GameManager.onGameStart -= GameManager_onGameStart;
        UITutorial.onTutorialStatus -= UITutorial_onTutorialStatus;
    }
    private void UITutorial_onTutorialStatus(bool status) {
        if (status) {
            eopMult = 0f;
        }
        else {
            eopMult = 1f;
        }
    }
    private void GameManager_onGameStart() {
        canRotate = true;
    }
    void Update () {
		if (canRotate) {
            RotateWheels();
		}
	}
	void RotateWheels() {
		// At gameSpeed 1 and dir 1 this is 800 degrees per second. Setting dir to -1 reverses the
		// spin, and an eopMult of 0 stops it without clearing canRotate.
		transform.Rotate((dir*800)*Time.deltaTime*EnvironmentGenerator.Instance.gameSpeed * eopMult, 0f, 0f);
	}
	public void ResetToDefaults() {
		// Puts back the pre-game state, so a pooled vehicle waits for the next onGameStart before
		// it spins.
		canRotate = false;
		eopMult = 1f;
	}
}
