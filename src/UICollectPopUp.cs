using UnityEngine;
#if UNITY_IOS
using UnityEngine.SocialPlatforms.GameCenter;
#endif
#if UNITY_ANDROID
#endif
using VoxelBusters.NativePlugins;
using UnityEngine.UI;

public class UICollectPopUp : MonoBehaviour {

	public ParticleSystem burstFX;
	private Vector3 defFXScale;

	private string doubleCol = "9044FFFF";
	private string doubleColShad = "6F26C9FF";

	private string disabledCol = "9F9F9FFF";
	private string disabledColShad = "6B6B6BFF";


	public Text EarningsText;
    public Text DoubleEarningsText;

    public Image DoubleBG;
    public Shadow DoubleBGShad;

    public GameObject BestDistanceObject;

    public ParticleSystem bestScoreFX;

    public Text DoubleMoneyText;

    public RawImage SSTex;

	private bool collected = false;

	private int doubleMult = 2;
	private bool instantCB;
	private System.Action collectCB;

	private int _totalEarnings;

    private string shareMsg = "I challenge you to beat my score in Jetpack Dash! ";
    private string iosUrl = "https://apps.example/app/id0000000000";
    private string androidUrl = "https://store.example/app?id=com.example.jetpack.dash";


	private void Awake()
	{
		defFXScale = burstFX.gameObject.transform.localScale;
	}

	public void Initialize(int totalEarnings, bool isBest = false, System.Action onCollectCB = null, bool instantCB = false)
	{
		DoubleMoneyText.text = doubleMult + "X";

		_totalEarnings = totalEarnings;

		collected = false;

		this.instantCB = instantCB;
		collectCB = onCollectCB;

		EarningsText.text = "$ " + totalEarnings;

		DoubleEarningsText.text = "$ " + (totalEarnings * doubleMult);

		burstFX.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);

        SSTex.texture = VELTEREL_WB_Singleton<GameManager>.Instance.screenshotRT;

		if(VELTEREL_WB_Singleton<VELTEREL_AdManager>.Instance.IsRewardedVideoAvailable())
		{
			DoubleBG.color = VELTEREL_Utilities.hexToColor(doubleCol);
			DoubleBGShad.effectColor = VELTEREL_Utilities.hexToColor(doubleColShad);
		}
		else
		{
			DoubleBG.color = VELTEREL_Utilities.hexToColor(disabledCol);
			DoubleBGShad.effectColor = VELTEREL_Utilities.hexToColor(disabledColShad);
		}

        if (isBest && bestScoreFX != null)
        {
            bestScoreFX.Play();
            VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("ConfettiExplode", 1, 1, false, false);
            VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("Cheer", 0.5f, 1, false, false);
        }
    }

	public void Collect()
	{
		if(collected)
			return;

		if(instantCB)
		{
			if(collectCB != null)
			{
				collectCB.Invoke();
			}
			collectCB = null;
		}

		collected = true;
		ShowFX();
		LeanTween.value(gameObject, 0, 1, 1).setOnComplete(() => {
			CloseMenu();
		});
	}

	public void DoubleCollect()
	{
		if(collected)
			return;

		if(VELTEREL_WB_Singleton<VELTEREL_AdManager>.Instance.IsRewardedVideoAvailable())
		{
			VELTEREL_WB_Singleton<VELTEREL_AdManager>.Instance.ShowRewardedVideo((success) => {
				if(success)
				{
					if(instantCB)
					{
						if(collectCB != null)
						{
							collectCB.Invoke();
						}
						collectCB = null;
					}

					VELTEREL_WB_Singleton<GameManager>.Instance.GiveVirtualCurrency(CurrencyType.Cash, _totalEarnings * (doubleMult - 1));
					collected = true;
					ShowFX();
					LeanTween.value(gameObject, 0, 1, 1).setOnComplete(() => {
						CloseMenu();
					});
				}
			});
		}
	}

	private void ShowFX()
	{
		burstFX.transform.localScale = defFXScale;
		burstFX.Play();
		VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("Collect", 0.7f, 1, false, false);
	}

	private void CloseMenu()
	{
		VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject, 
			()=> { 
				collected = false;

				if(collectCB != null)
				{
					collectCB.Invoke();
				}
			}
		);
	}

    public void OnClickShare()
    {
        string shareText = string.Empty;

        if(Application.platform == RuntimePlatform.Android)
        {
            shareText = shareMsg + androidUrl;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            shareText = shareMsg + iosUrl;
        }
        #region Setting Share Params

        ShareSheet _shareSheet      = new ShareSheet();

        _shareSheet.Text            = shareText;

        GameObject tempScreenShot = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_ScreenShot");

        Camera UIScreenShotCamera = null;

        for(int i = 0; i < Camera.allCameras.Length; i ++)
        {
            if (Camera.allCameras[i].CompareTag("UI"))
            {
                UIScreenShotCamera = Camera.allCameras[i];
                break;
            }
        }

        tempScreenShot.GetComponent<UIScreenshot>().Inititalize(UIScreenShotCamera);

        RenderTexture screenshotRT = VELTEREL_WB_Singleton<GameManager>.Instance.screenshotRT;

        UIScreenShotCamera.targetTexture = screenshotRT;

        UIScreenShotCamera.Render();
        UIScreenShotCamera.targetTexture = null;

        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(tempScreenShot);

        Texture2D tempTex = new Texture2D(Screen.width, Screen.height);
        RenderTexture.active = screenshotRT;
        tempTex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        tempTex.Apply();

        Camera.main.targetTexture = null;
        RenderTexture.active = null;

        _shareSheet.AttachImage(tempTex);
        #endregion
        NPBinding.UI.SetPopoverPointAtLastTouchPosition();
        NPBinding.Sharing.ShowView(_shareSheet, (_result) => {
            Destroy(tempTex);
        }); 
    }
}
