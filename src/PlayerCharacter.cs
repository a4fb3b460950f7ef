/*
 * Drives the player model's animator, pooled gloves and jetpack in response to GameManager events.
 * When the slider stops, the stop type and force are stored and the Charge trigger fires.
 * OnChargeAnimComplete later republishes those stored values through onChargeAnimComplete and
 * switches to the hit pose. Init equips pooled items, and each load returns the previously held
 * instance first. Between games, Update bobs the model up and down.
 */
using UnityEngine;

public class PlayerCharacter : MonoBehaviour, IResetToDefaults {

	public ParticleSystem PerfectChargeFX;

	public Transform leftGloveTransform, rightGloveTransform;

	public Transform jetPackHolder;

	private Animator anim;

	/// <summary>
	/// These two fields are filled by the slider-stop handler and read later by the charge
	/// callbacks.
	/// </summary>
	private SliderStopType stopType;

	private float forceVal;

	private GameObject gloveL, gloveR;

	private GameObject jetPack;

	private Vector3 initEulers = new Vector3(0f, 0f, 0f);

	public static event System.Action<SliderStopType, float> onChargeAnimComplete;


	void Awake()
	{
		anim = GetComponent<Animator>();
	}

	void OnEnable()
	{
		GameManager.onSliderStop += GameManager_onSliderStop;
		GameManager.onGameStart += GameManager_onGameStart;
		GameManager.onGameEnd += GameManager_onGameEnd;
	}

	void OnDisable()
	{
		GameManager.onSliderStop -= GameManager_onSliderStop;
		GameManager.onGameStart -= GameManager_onGameStart;
		GameManager.onGameEnd -= GameManager_onGameEnd;
	}

	void GameManager_onGameEnd()
	{
		anim.SetBool("HitPose", false);
	}

	void GameManager_onGameStart()
	{
		// Brings the model back to y=0 from wherever the idle bob left it.
		LeanTween.moveLocalY(this.gameObject, 0f, 0.1f);
	}
		
	void GameManager_onSliderStop(SliderStopType stopType, float force)
	{
		this.stopType = stopType;
		forceVal = force;

		StartCharge();

		// Turns the model to face 0 on y while the charge plays.
		LeanTween.rotateY(this.gameObject, 0f, 0.5f).setEase(LeanTweenType.linear);
	}

	public void Init(CharacterMode mode = CharacterMode.Normal, string tempGlove = "", bool idleAnim = true)
	{
		// Normal mode resets the rotation and uses the selected glove. DisplayOnly sets the
		// idle-display flag and uses tempGlove unless it is empty. Any other mode loads only the
		// jetpack.
		if (mode == CharacterMode.Normal)
		{
			transform.localEulerAngles = initEulers;

			LoadGloves(VELTEREL_WB_Singleton<GameDataManager>.Instance.GetCurrentSelectedGlove());
		}
		else if (mode == CharacterMode.DisplayOnly)
		{
			SetIdleDisplay(idleAnim);

			LoadGloves(tempGlove == string.Empty ? VELTEREL_WB_Singleton<GameDataManager>.Instance.GetCurrentSelectedGlove() : tempGlove);
		}

		LoadJetPack();
	}

	void Update()
	{
		if (VELTEREL_WB_Singleton<GameManager>.Instance.isGameInProgress)
			return;

		// y = sin(2t)/4, which swings between -0.25 and 0.25 with a period of π seconds. The whole
		// localPosition is overwritten, so x and z stay at 0 while idle.
		transform.localPosition = new Vector3(0f, Mathf.Sin(Time.timeSinceLevelLoad * 2) / 4, 0f);
	}

	void LoadJetPack()
	{
		if (jetPack != null)
			VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(jetPack);

		jetPack = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.Misc, "JetPack");
		jetPack.transform.SetParent(jetPackHolder);
		jetPack.transform.localPosition = Vector3.zero;
		jetPack.transform.localEulerAngles = Vector3.zero;
		jetPack.transform.localScale = Vector3.one;

		jetPack.GetComponent<JetPack>().Init();
	}

	void LoadGloves(string currGlove)
	{
		if (gloveL != null)
			VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gloveL);

		if (gloveR != null)
			VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gloveR);

		// The same pool key is requested twice to get separate left and right instances.
		gloveL = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.Player, currGlove);
		gloveR = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.Player, currGlove);

		gloveL.transform.SetParent(leftGloveTransform);
		gloveR.transform.SetParent(rightGloveTransform);

		gloveL.transform.localPosition = Vector3.zero;
		gloveL.transform.localEulerAngles = Vector3.zero;
		gloveL.transform.localScale = Vector3.one;

		gloveR.transform.localPosition = Vector3.zero;
		gloveR.transform.localEulerAngles = Vector3.zero;
		gloveR.transform.localScale = Vector3.one;
	}

	public void OnChargeAnimComplete()
	{
		if (onChargeAnimComplete != null)
			onChargeAnimComplete(stopType, forceVal);

		anim.SetBool("HitPose", true);

		LeanTween.rotateLocal(this.gameObject, new Vector3(0f, 0f, 0f), 0.2f).setEase(LeanTweenType.linear);
	}

	public void OnChargeStart()
	{
		// The particle effect plays only for a Perfect stop. OnChargeComplete stops it if it is
		// still running.
		if (stopType == SliderStopType.Perfect)
			PerfectChargeFX.Play();
	}

	public void OnChargeComplete()
	{
		if (PerfectChargeFX.isPlaying)
			PerfectChargeFX.Stop();
	}

	public void StartCharge()
	{
		anim.SetTrigger("Charge");
	}

	public void SetIdleDisplay(bool characterDisplay = true)
	{
		anim.SetBool("IdleDisplay", characterDisplay);
	}

	/// <summary>
	/// Pooled gloves and jetpack go back and the fields are cleared, so a later load does not
	/// return them again once someone else holds them.
	/// </summary>
	public void ResetToDefaults()
	{
		anim.SetBool("HitPose", false);

		if (gloveL != null)
			VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gloveL);

		if (gloveR != null)
			VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gloveR);

		if (jetPack != null)
			VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(jetPack);

		gloveL = gloveR = jetPack = null;
	}

}
