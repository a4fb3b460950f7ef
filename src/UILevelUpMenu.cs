/*
 * Shows the player's level and two bonus lines, either at once or as an animated step up from the
 * previous level. ResetToDefaults runs the close callback handed to Init once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UILevelUpMenu : MonoBehaviour, IResetToDefaults {
    public Text LevelText;
    public Text Param1Text;
    public Text Param2Text;
    public ParticleSystem fx;

    Canvas canvas;
    Action closeCB;

    private void Awake() {
        canvas = GetComponent<Canvas>();
    }

    public void Init(bool showAnimFromPrev = false, Action callback = null) {
        // The callback is only stored here; it runs later from ResetToDefaults.
        closeCB = callback;
        int level = VELTEREL_WB_Singleton<GameManager>.Instance.GetCurrentPlayerLevel();
        if(showAnimFromPrev) {
            // The previous level's values are written first so the staggered tweens below can
            // visibly swap them; for level 5 the lines start at level 4.
            ProcessForLevel(level - 1);
            fx.Play();
            VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("ConfettiExplode");
            // Delays of 0.5, 1.25 and 2 seconds make the title, fuel and money lines pop one after
            // another.
            SetTitle(level, true, 0.5f);
            SetParam1(level, true, 1.25f);
            SetParam2(level, true, 2f);
        }
        else {
            ProcessForLevel(level);
        }
    }

    void ProcessForLevel(int level) {
        SetTitle(level);
        SetParam1(level);
        SetParam2(level);
    }

    /// <summary>
    /// When animated, the text grows to 1.2 scale over 0.25 seconds, the new value is written at
    /// that peak, and then it shrinks back to normal with a click sound. Without animation the text
    /// is set at once.
    /// </summary>
    void SetTitle(int level, bool anim = false, float delay = 0) {
        if (anim) {
            LeanTween.scale(LevelText.gameObject, Vector3.one * 1.2f, 0.25f).setDelay(delay)
                .setOnComplete(() => {
                    LevelText.text = "Level " + level;
                    LeanTween.scale(LevelText.gameObject, Vector3.one, 0.25f);
                    VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("BlockStop2", 0.5f);
                });
        }
        else {
            LevelText.text = "Level " + level;
        }
    }

    void SetParam1(int level, bool anim = false, float delay = 0) {
        if (anim) {
            LeanTween.scale(Param1Text.gameObject, Vector3.one * 1.2f, 0.25f).setDelay(delay).setOnComplete(() => {
                Param1Text.text = string.Format("Fuel +{0:D}%", VELTEREL_WB_Singleton<GameManager>.Instance.GetBonusPercentForPlayerLevel(level));
                LeanTween.scale(Param1Text.gameObject, Vector3.one, 0.25f);
                VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("BlockStop2", 0.5f);
            });
        }
        else {
            Param1Text.text = string.Format("Fuel +{0:D}%", VELTEREL_WB_Singleton<GameManager>.Instance.GetBonusPercentForPlayerLevel(level));
        }
    }

    void SetParam2(int level, bool anim = false, float delay = 0) {
        if (anim) {
            LeanTween.scale(Param2Text.gameObject, Vector3.one * 1.2f, 0.25f).setDelay(delay).setOnComplete(() => {
                Param2Text.text = string.Format("Money +{0:D}%", VELTEREL_WB_Singleton<GameManager>.Instance.GetBonusPercentForPlayerLevel(level));
                LeanTween.scale(Param2Text.gameObject, Vector3.one, 0.25f);
                VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("BlockStop2", 0.5f);
            });
        }
        else {
            Param2Text.text = string.Format("Money +{0:D}%", VELTEREL_WB_Singleton<GameManager>.Instance.GetBonusPercentForPlayerLevel(level));
        }
    }

    public void ResetToDefaults() {
        // Clearing after the call means a second reset does nothing, and a menu opened without a
        // callback skips this step.
        if (closeCB != null) {
            closeCB();
        }
        closeCB = null;
    }
}
