/*
 * Tints the attached Image each time the object is enabled, using the environment generator's
 * color for its current block color.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBGEnvColor : MonoBehaviour {

    private UIGradient grad;
    private Image bg;

    private void Awake()
    {
        grad = GetComponent<UIGradient>();
        bg = GetComponent<Image>();
    }

    private void OnEnable()
    {
        bg.color = VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.GetColorForBlockColor(VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.CurrentBlockColor);
    }
}
