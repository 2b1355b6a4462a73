using UnityEngine;

/// <summary>
/// The chosen theme, kept in PlayerPrefs; a change tells every OnChangeTheme listener.
/// </summary>
public class ThemeHandler : Singleton<ThemeHandler>
{
    private const string KEY = "THEME_KEY";

    public event Callback OnChangeTheme;

    public int GetThemeIndex()
    {
        return PlayerPrefs.GetInt(KEY, 0);
    }

    public void SetTheme(int index)
    {
        PlayerPrefs.SetInt(KEY, index);
        PlayerPrefs.Save();

        if (OnChangeTheme != null)
        {
            OnChangeTheme();
        }
    }
}
