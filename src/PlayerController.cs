/*
 * Moves the player forward along local z each frame, driven by a force value that drains over
 * time, while touch drags steer it sideways within a fixed lane. The force is set when a
 * PlayerCharacter charge animation completes. A perfect stop or a boost pickup adds extra forward
 * speed that fades out through LeanTween value tweens, which also switch invincibility and
 * broadcast boost status. Initialize prepares the body and loads the chosen character model,
 * StartGame enables movement, and the run ends through GameManager once the forward step drops to
 * zero. ResetToDefaults returns everything to the idle state for reuse.
 */
using System.Collections;
using MoreMountains.NiceVibrations;
using UnityEngine;

public class PlayerController : MonoBehaviour, IResetToDefaults
{
	public GameObject Model;
	public ParticleSystem BoostFX;
	public ParticleSystem BlastFX;
	public ParticleSystem WaterFX;
	public LostPolygon.SwiftShadows.SwiftShadow shadowScript;
	/// <summary>
	/// Gates forward motion in Update and also whether steering is written back to the transform;
	/// set by StartGame and cleared at game end, on death or on reset.
	/// </summary>
	private bool canMove;
	private float speedMult = 1f;
	private int extraOperationSpeedMult = 1;
	private Rigidbody rb;
	private bool isEnd;
	private float touchStartXPlayerPos;
	private float touchStartXPos;
	private float delta;
	private float moveSensitivity = 1.2f;
	private const float zMoveMult = 0.45f;
	/// <summary>
	/// Together with moveSensitivity, each screen pixel of drag maps to 0.015 × 1.2 = 0.018 world
	/// units, so a 100-pixel swipe targets 1.8 units from where the touch began.
	/// </summary>
	private const float moveMult = 0.015f;
	private const float boostTime = 3f;
	private const float boostMoveVal = 0.75f;
	/// <summary>
	/// Extra forward distance per 60 fps frame from the current boost; BoostIt's tweens lower it to
	/// zero and Update adds it to every step.
	/// </summary>
	private float boostZMove;
	private bool isInvincible;
	/// <summary>
	/// Ids of the running boost tweens, kept so a new boost can cancel them before starting its
	/// own.
	/// </summary>
	private int boostTweenId = -1;
	private int boostCompleteTweenId = -1;
	private Quaternion initialRot;
	private const float baseForceVal = 10f;
	/// <summary>
	/// Remaining force, counted down by one per second in Update; set from the punch force in
	/// OnPunched or through SetCurrentForceVal.
	/// </summary>
	private float currForceVal;
	private BoxCollider boxCol;
	private float defColZSize;
	private bool fuelEndingSent;
	public static event System.Action<GameObject> onCollideWith;
	public static event System.Action<bool> onBoostStatus;
	public static event System.Action onFuelEnding;

	/// <summary>
	/// True from the start of a boost until its final tween to zero finishes.
	/// </summary>
	public bool Invincible
	{
		get
		{
			return isInvincible;
		}
	}

	private void Awake()
	{
		rb = GetComponent<Rigidbody>();
		initialRot = transform.rotation;
		boxCol = GetComponent<BoxCollider>();
		defColZSize = boxCol.size.z;
		// The model is shrunk and tilted back 5 degrees; the boost spin in Pickup_onPickup
		// restores this same tilt when it ends.
		Model.transform.localScale = Vector3.one * 0.7f;
		Model.transform.localEulerAngles = new Vector3(-5f, 0f, 0f);
	}

	private void OnEnable()
	{
		UITutorial.onTutorialStatus += UITutorial_onTutorialStatus;
		GameManager.onGameEnd += GameManager_onGameEnd;
		UIContinueGameMenu.onContinueGame += UIContinueGameMenu_onContinueGame;
		PlayerCharacter.onChargeAnimComplete += PlayerCharacter_onPunchAnimComplete;
		Pickup.onPickup += Pickup_onPickup;
	}

	private void OnDisable()
	{
		UITutorial.onTutorialStatus -= UITutorial_onTutorialStatus;
		GameManager.onGameEnd -= GameManager_onGameEnd;
		UIContinueGameMenu.onContinueGame -= UIContinueGameMenu_onContinueGame;
		PlayerCharacter.onChargeAnimComplete -= PlayerCharacter_onPunchAnimComplete;
		Pickup.onPickup -= Pickup_onPickup;
	}

	private void Pickup_onPickup(PickupType ptype, int amt, GameObject obj)
	{
		if (ptype == PickupType.Boost)
		{
			LeanTween.rotateAroundLocal(Model, Model.transform.forward, 360f, 1f).setOnComplete(delegate
			{
				Model.transform.localEulerAngles = new Vector3(-5f, 0f, 0f);
			});
			BoostIt();
		}
	}

	private void PlayerCharacter_onPunchAnimComplete(SliderStopType stopType, float forceVal)
	{
		OnPunched(stopType, forceVal);
	}

	private void UIContinueGameMenu_onContinueGame()
	{
	}

	/// <summary>
	/// Stops movement, then over half a second turns the player to face backwards and lifts it one
	/// unit.
	/// </summary>
	private void GameManager_onGameEnd()
	{
		WaterFX.Stop(true);
		canMove = false;
		LeanTween.rotateX(base.gameObject, 0f, 0.5f).setEase(LeanTweenType.easeOutCubic);
		LeanTween.rotateY(base.gameObject, -180f, 0.5f).setEase(LeanTweenType.easeOutCubic);
		Vector3 localPosition = base.transform.localPosition;
		LeanTween.moveLocal(base.gameObject, new Vector3(localPosition.x, localPosition.y + 1f, localPosition.z), 0.5f).setEase(LeanTweenType.easeOutCubic);
	}

	private void UITutorial_onTutorialStatus(bool status)
	{
		if (status)
		{
			extraOperationSpeedMult = 0;
		}
		else
		{
			extraOperationSpeedMult = 1;
		}
	}

	private void BoostIt(float time = boostTime)
	{
		VELTEREL_WB_Singleton<GameManager>.Instance.PlayBoostSFX();
		// Weak runs get a stronger and longer boost: with currForceVal below 3 and an extra
		// multiplier of 1, the boost starts at 1.125 and lasts 4 seconds, instead of 0.75 and 3.
		boostZMove = ((currForceVal < 3f) ? 1.125f : boostMoveVal);
		boostZMove *= VELTEREL_WB_Singleton<GameManager>.Instance.GetBoostExtraMult();
		time = ((currForceVal < 3f) ? (time + 1f) : time);
		time *= VELTEREL_WB_Singleton<GameManager>.Instance.GetBoostExtraMult();
		isInvincible = true;
		fuelEndingSent = false;
		if (PlayerController.onBoostStatus != null)
		{
			PlayerController.onBoostStatus(true);
		}
		// Cancelling both ids first lets a boost during another boost restart the curve, instead
		// of two tweens writing boostZMove at once.
		LeanTween.cancel(boostTweenId);
		LeanTween.cancel(boostCompleteTweenId);
		// Drops to a quarter of its start value, timed in unscaled seconds so the time-scale
		// changes in StartGame don't stretch it; when it completes, a one-second tween takes the
		// value to zero, and only then is invincibility cleared.
		boostTweenId = LeanTween.value(base.gameObject, boostZMove, boostZMove / 4f, time).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutSine).setOnUpdate(delegate(float val)
		{
			boostZMove = val;
		})
			.setOnComplete(delegate
			{
				VELTEREL_WB_Singleton<GameManager>.Instance.StopBoostSFX();
				if (PlayerController.onBoostStatus != null)
				{
					PlayerController.onBoostStatus(false);
				}
				Debug.Log("Boost ended");
				boostCompleteTweenId = LeanTween.value(base.gameObject, delegate(float val)
				{
					boostZMove = val;
				}, boostZMove, 0f, 1f).setOnComplete(delegate
				{
					isInvincible = false;
				}).uniqueId;
			})
			.uniqueId;
	}

	/// <summary>
	/// Puts the body at rest (kinematic, no gravity, no velocity) facing initialRot, and registers
	/// this object as the camera target and the distance scoring object.
	/// </summary>
	public void Initialize()
	{
		boostZMove = 0f;
		isInvincible = false;
		CameraFollow.target = base.transform;
		rb.isKinematic = true;
		rb.useGravity = false;
		rb.velocity = Vector3.zero;
		rb.angularVelocity = Vector3.zero;
		base.transform.localRotation = initialRot;
		VELTEREL_WB_Singleton<ScoringSystem>.Instance.distanceScoringObj = base.gameObject;
		LoadVisualCharacter();
	}

	private void LoadVisualCharacter()
	{
		string currentSelectedCharacter = VELTEREL_WB_Singleton<GameDataManager>.Instance.GetCurrentSelectedCharacter();
		// The pooled character is parented under Model, so Model's scale and tilt apply to it.
		GameObject character = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.Player, currentSelectedCharacter);
		character.transform.SetParent(Model.transform);
		character.transform.localPosition = Vector3.zero;
		character.transform.localScale = Vector3.one;
		character.transform.localEulerAngles = Vector3.zero;
		character.GetComponent<PlayerCharacter>().Init(CharacterMode.Normal);
	}

	/// <summary>
	/// Movement relies on currForceVal already being set, normally by OnPunched through the charge
	/// animation event.
	/// </summary>
	public void StartGame()
	{
		canMove = true;
		fuelEndingSent = false;
		rb.isKinematic = false;
		base.transform.localRotation = initialRot;
		speedMult = 1f;
		LeanTween.rotateX(base.gameObject, 90f, 0.2f).setEase(LeanTweenType.easeOutCubic).setOnComplete(delegate
		{
			WaterFX.Play(true);
		});
		// Eases the time scale to the GameManager punch-effect value over 0.25 s, then back to 1
		// over 1.25 s; both tweens ignore time scale, so they run at real speed whatever value
		// they set.
		LeanTween.value(base.gameObject, Time.timeScale, VELTEREL_WB_Singleton<GameManager>.Instance.GetExtraPunchEffectValue(), 0.25f).setEase(LeanTweenType.easeOutCubic).setOnUpdate(delegate(float val)
		{
			Time.timeScale = val;
		})
			.setIgnoreTimeScale(true)
			.setOnComplete(delegate
			{
				LeanTween.value(base.gameObject, Time.timeScale, 1f, 1.25f).setOnUpdate(delegate(float val)
				{
					Time.timeScale = val;
				}).setIgnoreTimeScale(true);
			});
	}

	private void Update()
	{
		// Scales per-frame steps to a 60 fps baseline: at 30 fps deltaTime is about 0.033, giving
		// 2, so the distance covered per second stays the same.
		float frameMult = Time.deltaTime / 0.0166666675f;
		Vector3 localPosition = base.transform.localPosition;
		// Steering moves toward the start position plus the drag offset, closing deltaTime × 15 of
		// the gap each frame (a quarter at 60 fps); the result only reaches the transform inside
		// the canMove block.
		if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch(0);
			switch (touch.phase)
			{
			case TouchPhase.Began:
				touchStartXPos = touch.position.x;
				touchStartXPlayerPos = base.transform.localPosition.x;
				break;
			case TouchPhase.Moved:
				delta = (touch.position.x - touchStartXPos) * moveMult * moveSensitivity;
				localPosition.x = Mathf.Lerp(localPosition.x, touchStartXPlayerPos + delta, Time.deltaTime * 15f);
				break;
			case TouchPhase.Stationary:
				delta = (touch.position.x - touchStartXPos) * moveMult * moveSensitivity;
				localPosition.x = Mathf.Lerp(localPosition.x, touchStartXPlayerPos + delta, Time.deltaTime * 15f);
				break;
			}
		}
		if (canMove)
		{
			// Fraction of the 10-unit base force already used, for example 0.3 when currForceVal
			// is 7; a force above 10 would make this negative, so it is floored at 0.
			float forceSpent = (baseForceVal - currForceVal) / baseForceVal;
			if (forceSpent < 0f)
			{
				forceSpent = 0f;
			}
			// Forward step for this frame. Any active boost is added on top, so a boost keeps the
			// run going after the force curve gives out; both scale with the frame time.
			float zStep = VELTEREL_WB_Singleton<GameManager>.Instance.GetForceMoveCurve(forceSpent) * zMoveMult * frameMult + boostZMove * frameMult;
			localPosition.z += zStep;
			// Keeps the player between x = -3 and x = 3.
			if (localPosition.x < -3f)
			{
				localPosition.x = -3f;
			}
			else if (localPosition.x > 3f)
			{
				localPosition.x = 3f;
			}
			base.transform.localPosition = localPosition;
			currForceVal -= Time.deltaTime;
			// Once the curve term plus any boost gives no forward progress, the run ends here;
			// clearing canMove stops further calls to EndGame.
			if (zStep <= 0f)
			{
				canMove = false;
				VELTEREL_WB_Singleton<GameManager>.Instance.EndGame();
			}
			// Fires onFuelEnding once until fuelEndingSent is cleared again by StartGame, BoostIt
			// or ResetToDefaults.
			if (currForceVal < 3f && zStep < 0.5f && !fuelEndingSent)
			{
				fuelEndingSent = true;
				if (PlayerController.onFuelEnding != null)
				{
					PlayerController.onFuelEnding();
				}
			}
		}
	}

	private float Bounce(float t)
	{
		return Mathf.Sin(Mathf.Clamp01(t) * Mathf.PI);
	}

	private void OnPunched(SliderStopType stopType, float force)
	{
		Debug.Log("Current force: " + force);
		// Replaces any remaining force with the new punch force, so the drain in Update starts
		// over from this value.
		currForceVal = force;
		BlastFX.Play();
		if (stopType == SliderStopType.Perfect)
		{
			BoostIt(VELTEREL_WB_Singleton<GameManager>.Instance.GetPerfectPunchBoostTime());
		}
		if (VELTEREL_WB_Singleton<GameManager>.Instance.canVibrate && MMVibrationManager.HapticsSupported())
		{
			MMVibrationManager.Haptic(HapticTypes.HeavyImpact);
		}
	}

	public void SetCurrentForceVal(float val)
	{
		currForceVal = val;
	}

	private void CamShake()
	{
		Camera.main.GetComponent<CameraShake>().ShakeCam(0.5f);
	}

	/// <summary>
	/// Turns off the shadow, stops movement and hands the object back to the pool after three
	/// seconds.
	/// </summary>
	private void Die()
	{
		if (shadowScript != null)
		{
			shadowScript.enabled = false;
		}
		canMove = false;
		StartCoroutine(AutoReturnToPool());
	}

	private IEnumerator AutoReturnToPool()
	{
		yield return new WaitForSeconds(3f);
		VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(base.gameObject);
	}

	private void ShowFX()
	{
		GameObject fragments = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.Misc, "Fragments");
		fragments.transform.position = base.transform.position;
	}

	/// <summary>
	/// Cancelling every LeanTween on this object, including the boost and time-scale tweens, keeps
	/// them from writing boostZMove or the time scale after the reset.
	/// </summary>
	public void ResetToDefaults()
	{
		extraOperationSpeedMult = 1;
		canMove = false;
		rb.isKinematic = true;
		base.transform.position = Vector3.zero;
		base.transform.localRotation = initialRot;
		CameraFollow.target = null;
		isEnd = false;
		WaterFX.Stop(true);
		fuelEndingSent = false;
		boostZMove = 0f;
		if (shadowScript != null)
		{
			shadowScript.enabled = true;
		}
		LeanTween.cancel(base.gameObject);
	}
}
