/*
 * Shows the level list for one pack, built from pooled "Level" widgets stacked in a tk2d scroll
 * area, and slides those widgets in and out horizontally with HOTween. OnEnterPopup resets the
 * list, sizes the title to the pack name, creates the widgets off-screen and starts the slide-in.
 * It also shows a rate popup once for the "Apple" and "Pumpkin" packs and subscribes to theme
 * changes. OnLeavePopup unsubscribes and returns the widgets to the pool. The back and escape
 * buttons play the slide-out and then swap this popup for the package popup, with isClick blocking
 * repeat taps until the swap.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PriveLio;
using Holoville.HOTween;
using TMPro;

public class LevelPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd, IPopupAnimation
{
    #region "public variables"
    [SerializeField] Camera cam;
    [SerializeField] GameObject curtain;
    [SerializeField] tk2dUIScrollableArea scrollArea;
    [SerializeField] Transform contentContainer;
    [SerializeField] TextMeshPro title;
    #endregion
    #region "private variables"
    /// <summary>
    /// Set while the slide-out runs so that back, escape and collection taps are ignored; cleared
    /// in the slide-out's completion callback.
    /// </summary>
    bool isClick;
    List<LevelWidget> widgetList = new List<LevelWidget>();
    /// <summary>
    /// Index of the first level that is not cleared, set by CreateLevels; Init resets it to 0.
    /// </summary>
    int visibleIndex;
    #endregion

    #region "implemented interface methods"
    public void DoDataExchange() { }
    public void OnEnterPopup(object param)
    {
        // The scroll area is switched off again by the enter animation and back on when that
        // animation completes.
        scrollArea.enabled = true;
        PlaySceneHandler.CurrentScene = PlaySceneHandler.SCENE.LEVEL;

        // Returns the widgets from any previous visit to the pool before new ones are created.
        Init();

        Data.Pack pack = param as Data.Pack;

        if (pack != null)
        {
            // The title is measured at unit scale, and its scale then shrinks in proportion to the
            // bounds size, clamped to the range 0.8 to 1.0. For example, a magnitude of 2.0 gives
            // 1.168, which is clamped to 1.0, and a magnitude of 4.0 gives 0.584, which is raised
            // to 0.8.
            title.textContainer.anchorPosition = TextContainerAnchors.Middle;
            title.text = pack.name;
            title.transform.localScale = Vector3.one;
            title.ForceMeshUpdate();
            float s = 2.336471f / title.bounds.size.magnitude;
            s = s < 0.8f ? 0.8f : s;
            s = s > 1.0f ? 1.0f : s;
            title.transform.localScale = Vector3.one * s;

            CreateLevels(pack.levels);
        }

        OnEnterPopupAnimation();
        PlaySceneHandler.PlayBGM();

        // Each key is saved before its popup opens, so each rate prompt is shown at most once, and
        // neither is shown once RatePopupHandler.OPEN_RATE exists.
        if (!PlayerPrefs.HasKey(RatePopupHandler.OPEN_RATE))
        {
            if (title.text.Equals("Apple") && !PlayerPrefs.HasKey("SHOW_RATE_APPLE"))
            {
                PlayerPrefs.SetInt("SHOW_RATE_APPLE", 1);
                PlayerPrefs.Save();
                Scene.ShowPopup("RatePopup", "APPLE");
            }
            else if (title.text.Equals("Pumpkin") && !PlayerPrefs.HasKey("SHOW_RATE_PUMPKIN"))
            {
                PlayerPrefs.SetInt("SHOW_RATE_PUMPKIN", 1);
                PlayerPrefs.Save();
                Scene.ShowPopup("RatePopup", "PUMPKIN");
            }
        }

        // Paired with the removal in OnLeavePopup, because each entry adds one more handler.
        ThemeHandler.Instance.OnChangeTheme += ChangeTheme;
    }

    public void OnLeavePopup()
    {
        ThemeHandler.Instance.OnChangeTheme -= ChangeTheme;
        Init();
    }

    public void OnEnterPopupAnimation()
    {
        scrollArea.enabled = false;

        // Completing both the leave and the enter tweens by ID makes any running slide jump to its
        // end before a new one starts, so two sequences never move the same widgets at once.
        string tweenID = string.Format("{0}leave", GetInstanceID());
        HOTween.Complete(tweenID);
        tweenID = string.Format("{0}enter", GetInstanceID());
        HOTween.Complete(tweenID);

        float duration = 1f;
        Sequence seq = new Sequence(new SequenceParms()
                .Id(tweenID)
                .OnComplete(() =>
           {
               scrollArea.enabled = true;
           }));
        TweenParms parms = null;
        float posx = 0f;
        // Every widget starts together and eases from its off-screen x of ±12 to x = 0, keeping
        // its row's y.
        for (int i = 0; i < widgetList.Count; i++)
        {
            parms = new TweenParms().Prop("localPosition", new Vector3(posx, widgetList[i].transform.localPosition.y, -1f)).Ease(EaseType.EaseOutBack, 0.5f);
            seq.Insert(0f, HOTween.To(widgetList[i].transform, duration * 0.7f, parms));
        }

        seq.Play();
    }

    public void OnLeavePopupAnimation(System.Action _callback)
    {
        StartCoroutine(CoLeavePopupAnimation(_callback));
    }
    #endregion

    #region "public methods"
    public void ChangeTheme()
    {
        if (widgetList != null)
        {
            for (int i = 0; i < widgetList.Count; i++)
            {
                widgetList[i].ChangeTheme();
            }
        }
    }
    #endregion

    #region "private methods"
    /// <summary>
    /// Does the same work as the enter animation in reverse: the widgets slide off to x = 12, or to
    /// -12 when the next scene ranks above PACKAGE, and _callback runs when the sequence completes.
    /// </summary>
    IEnumerator CoLeavePopupAnimation(System.Action _callback)
    {
        scrollArea.enabled = false;

        string tweenID = string.Format("{0}enter", GetInstanceID());
        HOTween.Complete(tweenID);

        tweenID = string.Format("{0}leave", GetInstanceID());
        HOTween.Complete(tweenID);

        float duration = 1f;

        // Waits until the frame ends before each widget runs CheckViewOnCamera ahead of the tween.
        yield return new WaitForEndOfFrame();

        for (int i = 0; i < widgetList.Count; i++)
        {
            widgetList[i].CheckViewOnCamera();
        }

        Sequence seq = new Sequence(new SequenceParms()
                .Id(tweenID)
                .OnComplete(() =>
           {
               if (_callback != null)
               {
                   _callback();
               }

           }));
        TweenParms parms = null;
        float posx = 12f;

        if (PlaySceneHandler.PostScene > PlaySceneHandler.SCENE.PACKAGE)
        {
            posx *= -1f;
        }
        for (int i = 0; i < widgetList.Count; i++)
        {
            parms = new TweenParms().Prop("localPosition", new Vector3(posx, widgetList[i].transform.localPosition.y, -1f)).Ease(EaseType.EaseInBack, 0.5f);
            seq.Insert(0f, HOTween.To(widgetList[i].transform, duration * 0.7f, parms));
        }

        seq.Play();
    }
    void Init()
    {
        for (int i = 0; i < widgetList.Count; i++)
        {
            BMPool.Abandon(widgetList[i].gameObject);
        }

        widgetList.Clear();
        visibleIndex = 0;
    }
    /// <summary>
    /// Creates one pooled widget per level in rows 2.3 units apart, starting at x = ±12 for the
    /// enter slide. It then scrolls so that the first level that is not cleared is in view.
    /// </summary>
    void CreateLevels(Data.Level[] levels)
    {
        GameObject item = null;
        LevelWidget levelWidget = null;
        float height = 2.3f;

        float scrollPosY = 0f;
        int targetIndex = 0;
        bool isExcute = false;

        float posx = 12f;
        // The widgets come in from the left when the previous scene ranks above PACKAGE, and from
        // the right otherwise.
        if (PlaySceneHandler.PreScene > PlaySceneHandler.SCENE.PACKAGE)
        {
            posx = -12f;
        }
        for (int i = 0; i < levels.Length; i++)
        {
            item = BMPool.GetItem("Level", contentContainer);
            if (item != null)
            {
                item.transform.localPosition = Vector3.one;
                item.transform.localScale = Vector3.one;
                item.transform.eulerAngles = Vector3.zero;

                levelWidget = item.GetComponent<LevelWidget>();
            }

            if (levelWidget != null)
            {
                levelWidget.SetInfo(i, levels[i]);
                widgetList.Add(levelWidget);
            }

            item.transform.localPosition = new Vector3(posx, -height * i, -1f);

            // Only the first level that is not cleared is recorded; isExcute stops later ones from
            // replacing it.
            if (!levels[i].record.isClear && !isExcute)
            {
                targetIndex = i;
                scrollPosY = height * i;
                isExcute = true;
                visibleIndex = i;
            }
        }

        Bounds bound = Scene.GetRenderBound(contentContainer.gameObject);
        // The content length is the rendered height of all widgets plus a 1.5-unit margin.
        scrollArea.ContentLength = bound.size.y + 1.5f;

        // With 8 or fewer levels the list starts at the top. With more, it scrolls only if the
        // target row is lower than 6.9, and by the excess. For example, index 5 gives 11.5 - 6.9 =
        // 4.6, capped at ContentLength - VisibleAreaLength so the view never goes past the end of
        // the list.
        if (levels.Length <= 8)
        {
            contentContainer.localPosition = Vector3.zero;
        }
        else
        {
            if (scrollPosY > 6.9f)
            {
                float heightPos = scrollPosY - 6.9f;
                float maxScrollPos = scrollArea.ContentLength - scrollArea.VisibleAreaLength;
                heightPos = heightPos > maxScrollPos ? maxScrollPos : heightPos;
                contentContainer.localPosition = new Vector3(0f, heightPos, 0f);
            }
            else
            {
                contentContainer.localPosition = Vector3.zero;
            }
        }
    }
    #endregion

    #region "MonoEvent's Button Callback"
    void OnCollection()
    {
        if (isClick)
        {
            return;
        }

        BMSoundHelper.Play("btn_click", false, 1f);
        Scene.ShowPopup("CollectionPopup");
    }

    void OnBack()
    {
        if (isClick)
        {
            return;
        }

        BMSoundHelper.Play("btn_click", false, 1f);

        isClick = true;
        // PostScene is set before the slide-out, which reads it to pick the exit direction;
        // PACKAGE is not above PACKAGE, so the widgets exit to the right.
        PlaySceneHandler.PostScene = PlaySceneHandler.SCENE.PACKAGE;
        OnLeavePopupAnimation(() =>
        {
            isClick = false;
            PlaySceneHandler.PopupCloseAndShow("LevelPopup", "PackagePopup", null);
        }
        );
    }

    void OnEscape()
    {
        if (isClick)
        {
            return;
        }

        isClick = true;
        PlaySceneHandler.PostScene = PlaySceneHandler.SCENE.PACKAGE;
        OnLeavePopupAnimation(() =>
        {
            isClick = false;
            PlaySceneHandler.PopupCloseAndShow("LevelPopup", "PackagePopup", null);
        }
        );
    }
    #endregion
}
