using UnityEngine;

/// <summary>
/// The themes, in the order of ThemeHandler's index; a theme's name prefixes its letter sprites,
/// as in XMAS_a.
/// </summary>
public class Theme
{
    public enum KIND
    {
        XMAS = 0,
        NORMAL
    }
}
