/*
 * Runs a ping-pong slider meter. Enabling the object starts a looping tween, and OnSliderStop
 * cancels it, reads the slider's x offset and may override that offset from play statistics.
 * GameManager then grades the offset, and the matching effect plays. canInput makes only the first
 * stop per enable count. Disabling blocks input and restores the position captured in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPlayMeter : MonoBehaviour {
    public RectTransform slider;
    public Animator onStopFXAnim;
    public Text stopTypeText;
    public ParticleSystem perfectPFX;

    /// <summary>
    /// Captured in Awake, before any tween has moved the slider.
    /// </summary>
    private Vector2 defSliderPos;
    private bool canInput = true;

    void Awake()
    {
        defSliderPos = slider.anchoredPosition;
    }

    void OnEnable()
    {
        StartMovingSlider();
    }

    void OnDisable()
    {
        // Input is blocked before the reset so a late stop cannot grade the restored position.
        canInput = false;
        ResetSlider();
        StopSlider();
    }

    public void OnSliderStop()
    {
        if (canInput)
        {
            canInput = false;
            float sliderVal = StopSlider();

            //limiting the value for the first attempt
            if (VELTEREL_WB_Singleton<GameStatistics>.Instance.GetStatValue("STAT_PLAY_COUNT") <= 1
                && Mathf.Abs(sliderVal) > 40)
            {
                // On the first play, offsets beyond 40 are clamped with their sign kept; for
                // example, -57 becomes -40. The slider is moved too, so it shows the graded value.
                sliderVal = Mathf.Sign(sliderVal) * 40;
                slider.anchoredPosition = new Vector2(sliderVal, slider.anchoredPosition.y);
            }

            // On the second play, with fewer than three perfect stops, the offset is forced to the
            // centre.
            if (VELTEREL_WB_Singleton<GameStatistics>.Instance.GetStatValue("STAT_PLAY_COUNT") == 2 &&
                VELTEREL_WB_Singleton<GameStatistics>.Instance.GetStatValue("STAT_PERFECT_SLIDER_STOPS") < 3)
            {
                sliderVal = 0;
                slider.anchoredPosition = new Vector2(0, slider.anchoredPosition.y);
            }

            // Three or more plays since the last perfect force the centre; for example, a play
            // count of 7 with a last perfect of 4 gives 3. This check runs last, so it overrides
            // the earlier ones.
            if (VELTEREL_WB_Singleton<GameStatistics>.Instance.GetStatValue("STAT_PLAY_COUNT") -
                VELTEREL_WB_Singleton<GameStatistics>.Instance.GetStatValue("STAT_LAST_PERFECT") >= 3)// forcing perfect when atleast 3 non perfects in a row
            {
                sliderVal = 0;
                slider.anchoredPosition = new Vector2(0, slider.anchoredPosition.y);
            }

            // GameManager turns the offset into a stop type.
            SliderStopType stopType = VELTEREL_WB_Singleton<GameManager>.Instance.CalculateSliderVal(sliderVal);

            ProcessStopType(stopType);
        }
    }

    void ProcessStopType(SliderStopType st)
    {
        if (st == SliderStopType.Perfect)
        {
            //animate perfect FX
            onStopFXAnim.SetBool("Perfect", true);
            stopTypeText.text = "Perfect!";
            perfectPFX.Play();
            LeanTween.scale(stopTypeText.gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);
        }
        else
        {
            //animate normal/fantastic FX
            if(st == SliderStopType.Fantastic)
            {
                // Only Fantastic shows text. Other non-perfect types leave the text at zero scale
                // and fire only the Normal trigger.
                stopTypeText.text = "Nice!";
                LeanTween.scale(stopTypeText.gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);
            }
            onStopFXAnim.SetTrigger("Normal");
        }
    }

    void ResetSlider()
    {
        slider.anchoredPosition = defSliderPos;
    }

    void StartMovingSlider()
    {
        // The text is hidden by scaling it to zero; ProcessStopType scales it back up.
        stopTypeText.gameObject.transform.localScale = Vector3.zero;
        onStopFXAnim.SetBool("Perfect", false);
        perfectPFX.Stop();
        perfectPFX.Clear();
        canInput = true;
        // Moves toward x = -145 over 1.05 seconds and back, without end, until StopSlider cancels
        // it.
        LeanTween.moveX(slider, -145, 1.05f).setEase(LeanTweenType.easeInOutQuad).setLoopPingPong(-1);// -1 loops infinitely
    }

    /// <summary>
    /// Cancels the tween and returns the x position where the tween left the slider.
    /// </summary>
    float StopSlider()
    {
        LeanTween.cancel(slider);
        return slider.anchoredPosition.x;
    }
}
