using UnityEngine;

/// <summary>
/// One pooled letter of the wheel drawn small on a level card, placed by its angle.
/// </summary>
public class LevelWord : BMRecycler
{
    private const float RADIUS = 0.5f;

    [SerializeField]
    private tk2dSprite img_word;

    private char word;

    public void SetWord(char _word, float angle)
    {
        word = _word;
        float radian = angle * Mathf.Deg2Rad;
        transform.localPosition = new Vector3(Mathf.Sin(radian) * RADIUS, Mathf.Cos(radian) * RADIUS, -0.1f);
        transform.localScale = Vector3.one;
        ChangeTheme();
    }

    public void ChangeTheme()
    {
        int curTheme = ThemeHandler.Instance.GetThemeIndex();
        img_word.spriteName = string.Format("{0}_{1}", (Theme.KIND)curTheme, char.ToLower(word));
    }
}
