/*
 * Colors this object's Image to match GameManager's theme, on enable and on each onThemeChange
 * while enabled. By default it takes the theme color from GameManager, swapped when Invert is set,
 * but keeps the image's original alpha. With overrideColors, it uses the inspector colors as they
 * are, alpha included.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIThemedImage : MonoBehaviour {
    public bool overrideColors;
    public Color LightColor;
    public Color DarkColor;
    public bool Invert;

    ColorTheme activeTheme;
    Image img;

    /// <summary>
    /// Captured in Awake, before any theme change overwrites the color.
    /// </summary>
    float defOpacity;

    void Awake()
    {
        img = this.GetComponent<Image>();

        if (img != null)
        {
            defOpacity = img.color.a;
        }
    }

    void OnEnable()
    {
        GameManager.onThemeChange += GameManager_onThemeChange;
        ChangeTheme(VELTEREL_WB_Singleton<GameManager>.Instance.ActiveTheme);
    }

    void OnDisable()
    {
        GameManager.onThemeChange -= GameManager_onThemeChange;
    }

    void GameManager_onThemeChange(ColorTheme newTheme)
    {
        ChangeTheme(newTheme);
    }

    void ChangeTheme(ColorTheme theme)
    {
        // Without an Image there is nothing to color, and activeTheme is not updated.
        if (img == null)
        {
            return;
        }

        activeTheme = theme;

        // Themes other than Light and Dark leave the color unchanged.
        switch (theme)
        {
            case ColorTheme.Light:
                if (!overrideColors)
                {
                    Color col = VELTEREL_WB_Singleton<GameManager>.Instance.LightThemeColor;
                    // Invert swaps the palettes, so the light theme applies the dark color.
                    if (Invert)
                    {
                        col = VELTEREL_WB_Singleton<GameManager>.Instance.DarkThemeColor;
                    }
                    col.a = defOpacity;
                    img.color = col;
                }
                else
                {
                    // Override colors are applied with their own alpha, not defOpacity.
                    img.color = LightColor;
                }
                break;

            case ColorTheme.Dark:
                if (!overrideColors)
                {
                    Color col = VELTEREL_WB_Singleton<GameManager>.Instance.DarkThemeColor;
                    if (Invert)
                    {
                        col = VELTEREL_WB_Singleton<GameManager>.Instance.LightThemeColor;
                    }
                    col.a = defOpacity;
                    img.color = col;
                }
                else
                {
                    img.color = DarkColor;
                }
                break;
        }
    }
}
