/*
 * Loads music, effects, sensitivity, mute and invert-Y settings from PlayerPrefs into the panel's
 * controls on enable, and applies the volumes to the AudioManager's mixer. The handlers change the
 * mixer live. SaveSettings writes the controls back, flushes them and raises settingsChanged, and
 * it runs from SetSoundOnOff and CloseMenu.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using static Tags;
using System;

public class UISettings : MonoBehaviour
{
    /// <summary>
    /// Static, so listeners subscribe without a reference to the panel; it is raised after every
    /// save.
    /// </summary>
    public static event Action settingsChanged;

    public Slider musicControl;
    public Slider soundEffectControl;
    public Slider SensitivitySlider;

    public Toggle muteToggle;
    public Toggle invertYToggle;

    AudioMixer masterMixer;

    void Awake()
    {
        // The mixer is fetched once in Awake, because the OnEnable setup writes to it.
        masterMixer = VELTEREL_WB_Singleton<AudioManager>.Instance.masterMixer;
    }

    void OnEnable()
    {
        InitSensitivity();
        InitInvertToggle();
        InitSound();
    }

    void InitInvertToggle()
    {
        if (PlayerPrefs.GetInt("InvertY", 0) == 1)
        {
            invertYToggle.isOn = true;
        }
        else
        {
            invertYToggle.isOn = false;
        }
    }

    void InitSensitivity()
    {
        SensitivitySlider.value = PlayerPrefs.GetFloat("ControlSensitivity", 1);
    }

    void InitSound()
    {
        // Missing keys default to 0, and the stored values go to the mixer unchanged except for
        // -40.
        float musicVol = PlayerPrefs.GetFloat("MusicVolume", 0);
        float sfxVol = PlayerPrefs.GetFloat("SFXVolume", 0);

        musicControl.value = musicVol;
        soundEffectControl.value = sfxVol;
        // Applied explicitly, so the mixer matches the saved values as soon as the panel opens.
        SetMusicVolume(musicVol);
        SetSoundEffectsVolume(sfxVol);

        int muteState = PlayerPrefs.GetInt("MuteToggle", 0);
        muteToggle.isOn = muteState == 1 ? true : false;
        // A mute state of 1 sets masterVol to -80; any other value sets it to 0, matching
        // SetSoundOnOff.
        masterMixer.SetFloat("masterVol", muteState == 1 ? -80 : 0);
    }

    public void SetMusicVolume(float vol)
    {
        // -40 is sent to the mixer as -80 for silence, while other values pass unchanged; for
        // example, -12 stays -12.
        if(vol == -40)//min value is used for silence
        {
            masterMixer.SetFloat("musicVol", -80);
        }
        else
        {
            masterMixer.SetFloat("musicVol", vol);
        }      
    }

    public void SetSoundEffectsVolume(float vol)
    {
        if (vol == -40)//min value is used for silence
        {
            masterMixer.SetFloat("sfxVol", -80);
        }
        else
        {
            masterMixer.SetFloat("sfxVol", vol);
        }
    }

    /// <summary>
    /// When the toggle is on, the game is muted.
    /// </summary>
    public void SetSoundOnOff(Toggle tg)
    {
        if (tg.isOn)
        {
            masterMixer.SetFloat("masterVol", -80);
        }
        else
        {
            masterMixer.SetFloat("masterVol", 0);
        }

        SaveSettings();
    }

    public void CloseMenu()
    {
        SaveSettings();
        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(this.gameObject);
    }

    public void SaveSettings()
    {
        PlayerPrefs.SetFloat("MusicVolume", musicControl.value);
        PlayerPrefs.SetFloat("SFXVolume", soundEffectControl.value);

        PlayerPrefs.SetFloat("ControlSensitivity", SensitivitySlider.value);

        // Booleans are stored as 1 or 0, which is the form InitSound and InitInvertToggle read
        // back.
        int muteState = muteToggle.isOn ? 1 : 0;
        PlayerPrefs.SetInt("MuteToggle", muteState);

        PlayerPrefs.SetInt("InvertY", (invertYToggle.isOn ? 1 : 0));

        PlayerPrefs.Save();

        // The event is null when nothing is subscribed, so it is checked first.
        if (settingsChanged != null)
        {
            settingsChanged();
        }
    }

    public void OpenCredits()
    {
        // Opens the credits panel from the pool, passing null as the third argument.
        VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_Credits", null);
    }
}
