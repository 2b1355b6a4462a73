/*
 * Sets a wheel letter's sprite from the current theme and moves it to a given angle, either at
 * once or by a 0.3-second tween. ScaleUp, ScaleDown and BounceAnimation share one tween id per
 * instance, so a new scale animation always replaces the one still running. Reset kills that id
 * and restores scale 1 before the plate goes back to the pool.
 */
using UnityEngine;
using Holoville.HOTween;
using PriveLio;

/// <summary>
/// One pooled letter on the wheel, placed by its angle on a circle around the wheel's centre. Its
/// collider passes the pointer's down, enter and up on to GameManager.
/// </summary>
public class LetterPlate : BMRecycler
{
    private const float RADIUS = 2.4f;

    [SerializeField]
    private tk2dSprite img_word;

    public string Word { get; private set; }

    public void SetInfo(string _word)
    {
        Word = _word;
        transform.localScale = Vector3.one;
        ChangeTheme();
    }

    public void ChangeTheme()
    {
        int curTheme = ThemeHandler.Instance.GetThemeIndex();
        // The sprite name is the theme's enum name, an underscore and the lower-case letter; theme
        // index 1 with Word "A" gives "NORMAL_a". Word must already be set by SetInfo.
        img_word.spriteName = string.Format("{0}_{1}", (Theme.KIND)curTheme, Word.ToLower());
    }

    /// <summary>
    /// Angle 0 is the top of the wheel and angles go clockwise; -1 is the centre.
    /// </summary>
    private Vector3 GetPosition(float angle)
    {
        if (angle < 0f)
        {
            return new Vector3(0f, 0f, -1f);
        }
        float radian = angle * Mathf.Deg2Rad;
        // Sin gives x and cos gives y, so angle 0 gives (0, 2.4) at the top, and angle 90 gives
        // (2.4, 0) to the right.
        return new Vector3(Mathf.Sin(radian) * RADIUS, Mathf.Cos(radian) * RADIUS, -1f);
    }

    public void SetPosition(float angle)
    {
        transform.localPosition = GetPosition(angle);
    }

    public Tweener SetPositionWithAnimation(float angle)
    {
        return HOTween.To(transform, 0.3f, new TweenParms().Prop("localPosition", GetPosition(angle)));
    }

    public void ScaleUp()
    {
        Scale(Vector3.one * 1.2f);
    }

    public void ScaleDown()
    {
        Scale(Vector3.one);
    }

    private void Scale(Vector3 scale)
    {
        string tweenId = string.Format("{0}scale", GetInstanceID());
        HOTween.Kill(tweenId);
        HOTween.To(transform, 0.1f, new TweenParms().Prop("localScale", scale).Id(tweenId));
    }

    public void BounceAnimation()
    {
        string tweenId = string.Format("{0}scale", GetInstanceID());
        HOTween.Kill(tweenId);

        Sequence seq = new Sequence(new SequenceParms().Id(tweenId));
        seq.Append(HOTween.To(transform, 0.1f, new TweenParms().Prop("localScale", Vector3.one * 1.3f)));
        seq.Append(HOTween.To(transform, 0.2f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack)));
        seq.Play();
    }

    public void FadeIn()
    {
        gameObject.FadeInRecursively(0.5f, 1f);
    }

    public void FadeOut()
    {
        gameObject.FadeOutRecursively(0.5f, false);
    }

    private void OnMouseDown()
    {
        GameManager.Instance.OnMouseDownEvent(this);
    }

    private void OnMouseEnter()
    {
        GameManager.Instance.OnMouseEnterEvent(this);
    }

    private void OnMouseUp()
    {
        GameManager.Instance.OnMouseUpEvent(this);
    }

    public override void Reset()
    {
        // Killing the shared scale id stops a running bounce or scale tween from resizing the
        // plate after it is reused.
        HOTween.Kill(string.Format("{0}scale", GetInstanceID()));
        transform.localScale = Vector3.one;
        base.Reset();
    }
}
