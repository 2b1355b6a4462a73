/*
 * One pooled letter of the input board. It picks a sprite named from the current theme and the
 * lowercased letter, fades out on request, and on recycling finishes its fade and restores full
 * opacity.
 */
using UnityEngine;
using Holoville.HOTween;

public class InputWord : BMRecycler
{
    [SerializeField]
    private tk2dSprite img_word;
        
    public tk2dSprite Img_word { get { return this.img_word; } }

    public string Word { get; private set; }

    public void SetWord(string _word)
    {
        img_word.color = Color.white;
        int curTheme = Singleton<ThemeHandler>.Instance.GetThemeIndex();
        // The theme index is cast to Theme.KIND and formatted by its enum name, so "A" in a theme
        // named K becomes "K_a".
        string imageName = string.Format("{0}_{1}", (Theme.KIND)curTheme, _word.ToLower());
        img_word.spriteName = imageName;
        Word = _word.ToLower();
    }

    public Tweener FadeOut()
    {
        // The per-instance id makes Complete affect only this letter's fade.
        string tweenId = string.Format("{0}inputword", GetInstanceID());
        HOTween.Complete(tweenId);

        Color clr = Color.white;
        clr.a = 0f;

        TweenParms myTweenParam = new TweenParms()
        .Prop("color", clr)
        .Delay(0.3f).Id(tweenId);

        return HOTween.To(this.img_word, 0.3f, myTweenParam);
    }

    /// <summary>
    /// Completing the fade first keeps a running tween from dimming the recycled sprite after its
    /// colour is reset to white.
    /// </summary>
    public override void Reset()
    {
        string tweenId = string.Format("{0}inputword", GetInstanceID());
        HOTween.Complete(tweenId);
        
        img_word.color = Color.white;

        base.Reset();
    }
}
