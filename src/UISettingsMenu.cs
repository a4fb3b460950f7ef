/*
 * Compact settings menu that flips the mute and vibration flags stored in PlayerPrefs and shows
 * matching on and off graphics. Mute uses the same "MuteToggle" key and masterVol values as
 * UISettings. Vibration writes "NoVibrateToggle" and GameManager.canVibrate. Closing returns the
 * menu to the pool and, in the pool callback, brings back and initializes the main menu and the
 * HUD.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using static Tags;

public class UISettingsMenu : MonoBehaviour {
    public AudioMixer masterMixer;
    public Image VolumeOn;
    public Image VolumeOff;

    public GameObject VibrateOn;
    public GameObject VibrateOff;

    public void Initialize()
    {
        RefreshVolumeUI();
        RefreshVibrateUI();
    }

    public void SetSoundOnOff()
    {
        // Reads the stored state rather than the UI, so repeated taps alternate between 0 and 1; a
        // missing key counts as unmuted.
        int muteState = PlayerPrefs.GetInt("MuteToggle", 0);

        if (muteState == 0)
        {
            masterMixer.SetFloat("masterVol", -80);
            muteState = 1;
        }
        else
        {
            masterMixer.SetFloat("masterVol", 0);
            muteState = 0;
        }

        PlayerPrefs.SetInt("MuteToggle", muteState);
        RefreshVolumeUI();
    }

    public void ToggleVibrate()
    {
        // The flag is inverted: 1 means vibration is off.
        int noVibrate = PlayerPrefs.GetInt("NoVibrateToggle", 0);        

        if (noVibrate == 0)
        {
            VELTEREL_WB_Singleton<GameManager>.Instance.canVibrate = false;
            noVibrate = 1;
        }
        else
        {
            VELTEREL_WB_Singleton<GameManager>.Instance.canVibrate = true;
            noVibrate = 0;
        }

        PlayerPrefs.SetInt("NoVibrateToggle", noVibrate);
        RefreshVibrateUI();
    }

    void RefreshVolumeUI()
    {
        // Exactly one of the two images is enabled for each state.
        int muteState = PlayerPrefs.GetInt("MuteToggle", 0);

        if(muteState == 1)
        {
            VolumeOn.enabled = false;
            VolumeOff.enabled = true;
        }
        else
        {
            VolumeOn.enabled = true;
            VolumeOff.enabled = false;
        }
    }

    void RefreshVibrateUI()
    {
        int noVibrate = PlayerPrefs.GetInt("NoVibrateToggle", 0);      

        if (noVibrate == 1)
        {
            VibrateOn.SetActive(false);
            VibrateOff.SetActive(true);
        }
        else
        {
            VibrateOn.SetActive(true);
            VibrateOff.SetActive(false);
        }
    }

    public void OpenLevelUpMenu()
    {
        // Opens the level-up menu and initializes it with false and null.
        VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_LevelUpMenu").GetComponent<UILevelUpMenu>().Init(false, null);
    }

    public void CloseMenu()
    {
        // The callback runs after this menu is pooled, so the main menu and HUD appear only then.
        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(this.gameObject, () =>
        {
            GameObject mainMenu = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_MainMenu");
            mainMenu.GetComponent<UIMainMenu>().Initialize();

            GameObject HudObj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_Hud");
            HudObj.GetComponent<UIHud>().Init();
        });
    }
}
