/*
 * Runs the title screen. On entry it animates the logo, chef hat, star and buttons into place,
 * then shows an update notice and, if it is due, the daily reward. On leaving it tweens the same
 * elements away. Awake records the original local positions of the hat and buttons, and both
 * animations use those positions as tween targets, so Awake must run before either animation. Play
 * works out which level to open, plays the leave animation and then replaces this popup with the
 * play popup, passing that level on. The isClick flag ignores button taps while that transition
 * runs.
 */
using UnityEngine;
using Holoville.HOTween;
using PriveLio;
using PriveLio.Context;
using System;

public class MainPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd, IPopupAnimation
{
    [SerializeField] Camera cam;
    [SerializeField] GameObject curtain;
    [SerializeField] Transform logo;
    [SerializeField] Transform chefhat;
    [SerializeField] Transform star;

    [SerializeField] Transform btnCollection;
    [SerializeField] Transform btnContact;
    [SerializeField] Transform btnNoads;
    [SerializeField] tk2dSprite btnPlayUp;
    [SerializeField] TMPro.TextMeshPro textPlayUp;
    [SerializeField] tk2dSprite btnPlayDown;
    [SerializeField] TMPro.TextMeshPro textPlayDown;
    [SerializeField] tk2dSprite img_xmas_snowUp;
    [SerializeField] tk2dSprite img_xmas_snowDown;
    /// <summary>
    /// The level passed in on entry. Play fills it from the saved record when it is null.
    /// </summary>
    Data.Level curLevel;
    bool isClick;
    Vector3 chefhatOriginalPos;
    Vector3 btnCollectionOriginalPos;
    Vector3 btnContactOriginalPos;
    Vector3 btnNoadsOriginalPos;

    Sequence enterSeq;
    Sequence leaveSeq;

    /// <summary>
    /// Captures the positions from the layout once, because the enter animation moves these
    /// transforms away from them on every entry.
    /// </summary>
    void Awake()
    {
        chefhatOriginalPos = chefhat.localPosition;
        btnCollectionOriginalPos = btnCollection.localPosition;
        btnContactOriginalPos = btnContact.localPosition;
        btnNoadsOriginalPos = btnNoads.localPosition;
    }

    #region "implemented interface methods"
    public void DoDataExchange() { }
    public void OnEnterPopup(object param)
    {
        PlaySceneHandler.CurrentScene = PlaySceneHandler.SCENE.MAIN;
        curLevel = param as Data.Level;
        OnEnterPopupAnimation();

        // The stored update number is written before the popup opens, so the update notice appears
        // once per new UpdateNum and never on first run. The daily reward check runs from the
        // update popup's callback, and otherwise runs directly.
        if (!BMPlatform.isFirstRun && PlayerPrefs.GetInt(UpdatePopupHandler.UPDATE_KEY, 0) < UpdatePopupHandler.UpdateNum)
        {
            PlayerPrefs.SetInt(UpdatePopupHandler.UPDATE_KEY, UpdatePopupHandler.UpdateNum);
            PlayerPrefs.Save();
            Scene.ShowPopup("UpdatePopup", null, (object data) =>
            {
                if (DailyRewardPopupHandler.IsRewardDay())
                {
                    Scene.ShowPopup("DailyRewardPopup");
                }
            }
            );
        }
        else if (DailyRewardPopupHandler.IsRewardDay())
        {
            Scene.ShowPopup("DailyRewardPopup");
        }
        PlaySceneHandler.PlayBGM();
    }

    public void OnLeavePopup()
    {
    }

    /// <summary>
    /// Resets each element to its hidden start (alpha 0, logo at y = 10, buttons 2 units lower, hat
    /// raised 1.5 and at zero scale, star at zero scale) and builds a single timeline. The logo
    /// drops in three steps of 0.33 s, to -0.5, then 0.25, then 0. The collection button rises and
    /// fades in from 0 s and the contact button from 0.4 s. The play sprites fade to white over 1
    /// s. The star grows at 1 s, and the hat drops and grows from 1.5 s to 2 s.
    /// </summary>
    public void OnEnterPopupAnimation()
    {
        string tweenID = string.Format("{0}enter", gameObject.GetInstanceID());
        Color alpha = Color.white;
        alpha.a = 0f;
        InitColor(alpha);
        logo.localPosition = new Vector3(0f, 10f, 0f);
        chefhat.localPosition = new Vector3(chefhatOriginalPos.x, chefhatOriginalPos.y + 1.5f, chefhatOriginalPos.z);
        chefhat.localScale = Vector3.zero;
        btnCollection.localPosition = new Vector3(btnCollectionOriginalPos.x, btnCollectionOriginalPos.y - 2f, btnCollectionOriginalPos.z);
        btnContact.localPosition = new Vector3(btnContactOriginalPos.x, btnContactOriginalPos.y - 2f, btnContactOriginalPos.z);

        star.localScale = Vector3.zero;

        // The buttons are made fully transparent at once (duration 0) so the fade-in callbacks
        // below start from invisible.
        btnCollection.gameObject.FadeOutRecursively(0f);
        btnContact.gameObject.FadeOutRecursively(0f);

        float duration = 1f;
        Sequence seq = new Sequence(new SequenceParms()
                .Id(tweenID)
                .OnComplete(() =>
           {
           }));
        TweenParms parms = null;

        parms = new TweenParms().Prop("localPosition", new Vector3(0f, -0.5f, 0f));
        seq.Insert(0f, HOTween.To(logo, duration * 0.33f, parms));
        parms = new TweenParms().Prop("localPosition", new Vector3(0f, 0.25f, 0f));
        seq.Insert(duration * 0.33f, HOTween.To(logo, duration * 0.33f, parms));
        parms = new TweenParms().Prop("localPosition", new Vector3(0f, 0f, 0f));
        seq.Insert(duration * 0.66f, HOTween.To(logo, duration * 0.33f, parms));

        parms = new TweenParms().Prop("localPosition", btnCollectionOriginalPos);
        seq.Insert(0f, HOTween.To(btnCollection, duration * 0.5f, parms));
        seq.InsertCallback(0f, () =>
        {
            btnCollection.gameObject.FadeInRecursively(duration * 0.5f, 1f);
        }
        );

        Color color = Color.white;
        parms = new TweenParms().Prop("color", color);
        seq.Insert(0f, HOTween.To(btnPlayUp, duration, parms));
        seq.Insert(0f, HOTween.To(btnPlayDown, duration, parms));
        seq.Insert(0f, HOTween.To(textPlayUp, duration, parms));
        seq.Insert(0f, HOTween.To(img_xmas_snowUp, duration, parms));
        seq.Insert(0f, HOTween.To(img_xmas_snowDown, duration, parms));

        // The lower play text fades to a light gray rather than white, matching the tint InitColor
        // gives it.
        color = new Color(0.8f, 0.8f, 0.8f, 1f);
        parms = new TweenParms().Prop("color", color);
        seq.Insert(0f, HOTween.To(textPlayDown, duration, parms));

        parms = new TweenParms().Prop("localPosition", btnContactOriginalPos);
        seq.Insert(0.4f, HOTween.To(btnContact, duration * 0.5f, parms));
        seq.InsertCallback(0.4f, () =>
        {
            btnContact.gameObject.FadeInRecursively(duration * 0.5f, 1f);
        }
        );

        seq.InsertCallback(0f, () =>
        {
            logo.gameObject.FadeInRecursively(duration * 0.5f, 1f);
        }
        );

        parms = new TweenParms().Prop("localScale", Vector3.one);
        seq.Insert(duration, HOTween.To(star, duration * 0.33f, parms));

        // EaseInBack with overshoot 5 makes the hat pull back sharply before it drops into its
        // original spot.
        parms = new TweenParms().Prop("localPosition", chefhatOriginalPos).Ease(EaseType.EaseInBack, 5f);
        seq.Insert(duration * 1.5f, HOTween.To(chefhat, duration * 0.5f, parms));
        parms = new TweenParms().Prop("localScale", Vector3.one);
        seq.Insert(duration * 1.5f, HOTween.To(chefhat, duration * 0.5f, parms));

        seq.Play();
    }

    /// <summary>
    /// Forces any running enter sequence to its end and sets the final colors and logo position
    /// explicitly, so the leave tweens always start from the fully shown layout. Over about 1 s it
    /// then fades the play sprites, sends the logo up to y = 10 and drops the buttons 2 units, and
    /// it calls _callback when the sequence completes.
    /// </summary>
    public void OnLeavePopupAnimation(System.Action _callback)
    {
        string tweenID = string.Format("{0}enter", gameObject.GetInstanceID());
        HOTween.Complete(tweenID);

        tweenID = string.Format("{0}leave", gameObject.GetInstanceID());

        InitColor(Color.white);
        logo.localPosition = new Vector3(0f, 0f, 0f);
        chefhat.localScale = Vector3.one;

        float duration = 1f;
        // ButtonLock is raised here, and nothing in this method clears it.
        PlayOverlayHandler.ButtonLock = true;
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

        Color alpha = Color.white;
        alpha.a = 0f;
        parms = new TweenParms().Prop("color", alpha);
        seq.Insert(0f, HOTween.To(btnPlayUp, duration, parms));
        seq.Insert(0f, HOTween.To(btnPlayDown, duration, parms));
        seq.Insert(0f, HOTween.To(textPlayUp, duration, parms));
        seq.Insert(0f, HOTween.To(textPlayDown, duration, parms));
        seq.Insert(0f, HOTween.To(img_xmas_snowUp, duration, parms));
        seq.Insert(0f, HOTween.To(img_xmas_snowDown, duration, parms));

        Vector3 targetpos = new Vector3(0f, 10f, 0f);
        parms = new TweenParms().Prop("localPosition", targetpos);
        seq.Insert(0f, HOTween.To(logo, duration, parms));

        targetpos = new Vector3(btnCollectionOriginalPos.x, btnCollectionOriginalPos.y - 2f, btnCollectionOriginalPos.z);
        parms = new TweenParms().Prop("localPosition", targetpos);
        seq.Insert(0f, HOTween.To(btnCollection, duration * 0.5f, parms));
        seq.InsertCallback(0f, () =>
        {
            btnCollection.gameObject.FadeOutRecursively(duration * 0.5f, false);
        }
        );

        targetpos = new Vector3(btnNoadsOriginalPos.x, btnNoadsOriginalPos.y - 2f, btnNoadsOriginalPos.z);
        parms = new TweenParms().Prop("localPosition", targetpos);
        targetpos = new Vector3(btnContactOriginalPos.x, btnContactOriginalPos.y - 2f, btnContactOriginalPos.z);
        parms = new TweenParms().Prop("localPosition", targetpos);
		// The contact button leaves 0.4 s after the collection button, mirroring its entry delay.
		seq.Insert (0.4f, HOTween.To (btnContact, duration * 0.5f, parms));
		seq.InsertCallback (0.4f, () => {
			btnContact.gameObject.FadeOutRecursively (duration * 0.5f, false); });

        seq.InsertCallback(0f, () =>
        {
            logo.gameObject.FadeOutRecursively(duration * 0.2f, false);
        }
        );

        seq.Play();
    }
    #endregion

    #region "private methods"
    /// <summary>
    /// Applies one color to every play sprite and text, except that textPlayDown keeps its 0.8 gray
    /// and takes only the alpha.
    /// </summary>
    void InitColor(Color color)
    {
        btnPlayUp.color = color;
        btnPlayDown.color = color;
        textPlayUp.color = color;
        textPlayDown.color = new Color(0.8f, 0.8f, 0.8f, color.a);
        img_xmas_snowUp.color = color;
        img_xmas_snowDown.color = color;
    }
    #endregion

    #region "MonoEvent's Button Callback"
    void OnPlay()
    {
        if (isClick)
        {
            return;
        }

        BMSoundHelper.Play("btn_click", false, 1f);

        isClick = true;
        // These checks only log; execution continues past them.
        if (DataContainer<Data.Root>.Data.gameData == null)
        {
            Debug.Log("gamedata is null");
        }

        if (DataContainer<Data.Root>.Data.gameData.record == null)
        {
            Debug.Log("record is null");
        }

        // With no level given, the saved pack and level indices are used. If the pack index is
        // past the last pack, it is clamped to the last level of the last pack; for example, with
        // 5 packs, index 5 becomes pack 4 and its final level.
        if (curLevel == null)
        {
            int packIndex = DataContainer<Data.Root>.Data.gameData.record.currentPackIndex;
            int levelIndex = DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex;

            if (packIndex >= DataContainer<Data.Root>.Data.packs.Length)
            {
                packIndex = DataContainer<Data.Root>.Data.packs.Length - 1;
                levelIndex = DataContainer<Data.Root>.Data.packs[packIndex].levels.Length - 1;
            }

            curLevel = DataContainer<Data.Root>.Data.packs[packIndex].levels[levelIndex];
        }
        OnLeavePopupAnimation(() =>
        {
            isClick = false;
            PlaySceneHandler.PopupCloseAndShow("MainPopup", "PlayPopup", curLevel);
        }
        );
    }

    void OnEscape()
    {
        if (isClick)
        {
            return;
        }
        Scene.ShowPopup("QuitPopup");
    }

    void OnCollection()
    {
        if (isClick)
        {
            return;
        }

        BMSoundHelper.Play("btn_click", false, 1f);
        Scene.ShowPopup("CollectionPopup");
    }

    void OnContact()
    {
        if (isClick)
        {
            return;
        }

        BMSoundHelper.Play("btn_click", false, 1f);

        // Contact sends feedback through the shared BMCommon helper.
        BMCommon.Share.SendFeedback();
    }
    #endregion
}
