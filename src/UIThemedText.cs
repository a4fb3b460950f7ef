/*
 * Colors the sibling Text to match the GameManager's theme. On enable it subscribes to
 * GameManager.onThemeChange and applies the current ActiveTheme at once. On disable it
 * unsubscribes, so a disabled object misses changes and catches up on its next enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIThemedText : MonoBehaviour
{
    private ColorTheme activeTheme;

    private Text text;

    void Awake()
    {
        this.text = GetComponent<Text>();
    }

    private void OnEnable()
    {
        GameManager.onThemeChange += GameManager_onThemeChange;

        this.ChangeTheme(VELTEREL_WB_Singleton<GameManager>.Instance.ActiveTheme);
    }
    
    private void OnDisable()
    {
        GameManager.onThemeChange -= GameManager_onThemeChange;
    }
    
    private void GameManager_onThemeChange(ColorTheme newTheme)
    {
        this.ChangeTheme(newTheme);
    }

    private void ChangeTheme(ColorTheme theme)
    {
        // Without a Text component the theme is not recorded either.
        if (this.text == null)
        {
            return;
        }
        
        this.activeTheme = theme;
        
        // Only Light and Dark have colors here, and any other value leaves the text color
        // unchanged.
        switch (theme)
        {
            case ColorTheme.Light:
                this.text.color = VELTEREL_WB_Singleton<GameManager>.Instance.LightThemeColor;
                break;
            case ColorTheme.Dark:
                this.text.color = VELTEREL_WB_Singleton<GameManager>.Instance.DarkThemeColor;
                break;
        }
    }
}
