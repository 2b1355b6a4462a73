using System;
using UnityEngine;
using Holoville.HOTween;
using PriveLio;

/// <summary>
/// One pooled tile of the answer board. A tile with a letter shows its background; the letter shows
/// once found, or dimmed as a hint. A tile may carry the butterfly, and a bonus tile is linked to a
/// board tile whose letter it reveals as a hint once the bonus is found.
/// </summary>
public class AnswerWord : BMRecycler
{
    /// <summary>
    /// Told +1 when a tile animation starts and -1 when it ends, so the board can wait for them.
    /// </summary>
    public static Action<int> OnAnimation;

    [SerializeField]
    private tk2dSprite bg;
    [SerializeField]
    private tk2dSprite img_word;
    [SerializeField]
    private tk2dSprite butterfly;
    [SerializeField]
    private tk2dSprite star;

    private string word;
    private bool isLinkOwner;

    public string Word { get { return word; } }
    public bool IsShow { get; private set; }
    public bool IsShowHint { get; private set; }
    public bool IsSpecialWord { get; private set; }
    public bool PlayingAnimation { get; private set; }
    public AnswerWord LinkWord { get; private set; }
    public Transform MyTransform { get { return transform; } }

    /// <summary>
    /// A tile without a letter is an empty cell of the board and shows nothing.
    /// </summary>
    public void SetInfo(string _word)
    {
        word = _word;
        IsShow = false;
        IsShowHint = false;
        PlayingAnimation = false;
        LinkWord = null;
        isLinkOwner = false;

        bg.gameObject.SetActive(!string.IsNullOrEmpty(word));
        bg.spriteName = "img_tile";
        img_word.gameObject.SetActive(false);
        star.gameObject.SetActive(false);
        SetSpecial(false);
        ChangeTheme();
    }

    public void ChangeTheme()
    {
        if (string.IsNullOrEmpty(word))
        {
            return;
        }
        int curTheme = ThemeHandler.Instance.GetThemeIndex();
        img_word.spriteName = string.Format("{0}_{1}", (Theme.KIND)curTheme, word.ToLower());
    }

    /// <summary>
    /// Shows the letter at once, popping it in when isAnimation is set.
    /// </summary>
    public void ShowWord(bool isAnimation)
    {
        Reveal();
        if (isAnimation)
        {
            img_word.transform.localScale = Vector3.zero;
            HOTween.To(img_word.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));
        }
    }

    /// <summary>
    /// The i-th letter of a found word pops in 0.1 seconds after the one before it.
    /// </summary>
    public void ShowWordWithAnimation(int i, bool isEnd, bool isBonus)
    {
        Reveal();
        PlayingAnimation = true;
        NotifyAnimation(1);

        img_word.transform.localScale = Vector3.zero;
        string tweenId = string.Format("{0}show", GetInstanceID());
        Sequence seq = new Sequence(new SequenceParms().Id(tweenId).OnComplete(() =>
        {
            PlayingAnimation = false;
            NotifyAnimation(-1);
        }));
        seq.AppendInterval(i * 0.1f);
        seq.Append(HOTween.To(img_word.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one * 1.2f)));
        seq.Append(HOTween.To(img_word.transform, 0.2f, new TweenParms().Prop("localScale", Vector3.one)));
        if (isEnd)
        {
            seq.AppendInterval(0.3f);
        }
        seq.Play();
    }

    private void Reveal()
    {
        IsShow = true;
        img_word.gameObject.SetActive(true);
        img_word.color = Color.white;
        if (isLinkOwner && LinkWord != null && !LinkWord.IsShow)
        {
            LinkWord.ShowHint();
        }
    }

    public void ShowHint()
    {
        IsShowHint = true;
        if (IsShow)
        {
            return;
        }
        img_word.gameObject.SetActive(true);
        img_word.color = new Color(1f, 1f, 1f, 0.5f);
    }

    /// <summary>
    /// The owner is the bonus tile; the other end is the board tile marked with a star.
    /// </summary>
    public void SetLinkWord(AnswerWord _linkWord, bool _isOwner)
    {
        LinkWord = _linkWord;
        isLinkOwner = _isOwner;
        star.gameObject.SetActive(!_isOwner);
    }

    public void SetClearBg(bool isClear)
    {
        bg.spriteName = isClear ? "img_tile_clear" : "img_tile";
    }

    public void SetSpecial(bool isSpecial)
    {
        IsSpecialWord = isSpecial;
        butterfly.gameObject.SetActive(isSpecial);
        butterfly.transform.localPosition = new Vector3(0f, 0f, -0.5f);
    }

    /// <summary>
    /// The butterfly leaves this tile and flies to pos; onDone puts it on its new tile.
    /// </summary>
    public void ButterFlyMoveAnimation(Vector3 pos, Action onDone)
    {
        IsSpecialWord = false;
        NotifyAnimation(1);

        pos.z = butterfly.transform.position.z;
        HOTween.To(butterfly.transform, 0.5f, new TweenParms().Prop("position", pos).OnComplete(() =>
        {
            butterfly.gameObject.SetActive(false);
            butterfly.transform.localPosition = new Vector3(0f, 0f, -0.5f);
            NotifyAnimation(-1);
            onDone();
        }));
    }

    private void NotifyAnimation(int count)
    {
        if (OnAnimation != null)
        {
            OnAnimation(count);
        }
    }

    public void FadeIn(float duration)
    {
        gameObject.FadeInRecursively(duration, 1f);
    }

    public void FadeOut(float duration)
    {
        gameObject.FadeOutRecursively(duration, false);
    }

    public void SetPositionZ(float z)
    {
        Vector3 pos = transform.localPosition;
        transform.localPosition = new Vector3(pos.x, pos.y, z);
    }

    public override void Reset()
    {
        HOTween.Complete(string.Format("{0}show", GetInstanceID()));
        base.Reset();
    }
}
