/*
 * Runs the level-clear popup. On entry it reads the saved progress record and decides whether the
 * next step is a newly reached level, an already reached level, or the pack list. It persists the
 * clear, builds a scaled answer board and plays a timed HOTween sequence that reveals the title,
 * the pack reward and the buttons. Init hides every visual and returns the pooled board on both
 * enter and leave, so each showing starts from the same state. The nextState and isFirstPackClear
 * values chosen in OnEnterPopup steer both animations and every button handler, and isClick blocks
 * repeat taps until a popup switch is issued.
 */
using Data;
using Holoville.HOTween;
using System.Collections;
using Context = PriveLio.Context;
using UnityEngine;

public class ClearPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd, IPopupAnimation
{
    /// <summary>
    /// Converts the reward image's world position to a screen point for the coin animation in
    /// OnNextPack.
    /// </summary>
    [SerializeField] private Camera cam;
    [SerializeField] private GameObject curtain;
    /// <summary>
    /// Shrunk to 0.8 scale and moved down 2.5 units during entry, then returned to scale 1 at the
    /// origin on leave.
    /// </summary>
    [SerializeField] private Transform parent;
    /// <summary>
    /// Parent under which the pooled answer board is placed.
    /// </summary>
    [SerializeField] private Transform answerBoards;

    /// <summary>
    /// Its bounds set the area the answer board is scaled to fit inside.
    /// </summary>
    [SerializeField] private tk2dSprite bgPan;
    [SerializeField] private tk2dSprite textTitle;
    [SerializeField] private Transform title;
    [SerializeField] private tk2dSprite[] bgButtonUp;
    [SerializeField] private TMPro.TextMeshPro[] textButtonUp;
    [SerializeField] private tk2dSprite[] bgButtonDown;
    [SerializeField] private TMPro.TextMeshPro[] textButtonDown;
    [SerializeField] private GameObject particle;
    [SerializeField] private tk2dSprite star;
    [SerializeField] private GameObject light_l;
    [SerializeField] private GameObject light_m;
    /// <summary>
    /// Init disables these colliders and the entry sequence enables them, so a tap cannot land
    /// before the buttons have appeared.
    /// </summary>
    [SerializeField] private BoxCollider[] btn_nextCollider;

    [SerializeField] private GameObject rateObj;
    [SerializeField] private GameObject nonrateObj;
    /// <summary>
    /// levelClearObj and packClearObj are shown as alternatives; pack-clear objects appear only on
    /// the first clear of a pack's last level.
    /// </summary>
    [SerializeField] private GameObject[] levelClearObj;
    [SerializeField] private GameObject[] packClearObj;
    [SerializeField] private TMPro.TextMeshPro[] packRewardCoinText;
    /// <summary>
    /// OnEscape routes through the first of these buttons that is active in the hierarchy.
    /// </summary>
    [SerializeField] private tk2dUIItem[] nextPackButton;
    [SerializeField] private TMPro.TextMeshPro packRewardTitle;
    [SerializeField] private TMPro.TextMeshPro packRewardCoin;
    [SerializeField] private tk2dSprite packRewardImg;

    /// <summary>
    /// Pooled board for the cleared level, subscribed to theme changes while shown; Init
    /// unsubscribes it and gives it back to the pool.
    /// </summary>
    private AnswerBoard answerBoard;
    private Level curLevel;

    /// <summary>
    /// Every branch of OnEnterPopup assigns NEXTLEVEL, DONENEXTLEVEL or NEXTPACK, so NONE is only
    /// the value before the first entry, and OnNext then falls back to the main popup.
    /// </summary>
    private enum NEXTSTATE
    {
        NONE,
        NEXTLEVEL,
        DONENEXTLEVEL,
        NEXTPACK
    }

    /// <summary>
    /// Set by each button handler and cleared when the popup switch is issued or the ad closes; it
    /// rejects repeat taps in between.
    /// </summary>
    private bool isClick = false;
    /// <summary>
    /// True while the entry sequence runs; OnRate and OnEscape ignore input until its OnComplete
    /// clears it.
    /// </summary>
    private bool isAnimation = false;
    /// <summary>
    /// OnEscape clears this so the handlers it calls play no click sound; each entry sets it back
    /// to true.
    /// </summary>
    private bool isClickSound = true;
    private NEXTSTATE nextState;

    /// <summary>
    /// Ends the CoShineRotate loop; Init resets it to false.
    /// </summary>
    private bool isDone = false;

    /// <summary>
    /// True only when the final level of a pack is cleared for the first time; it selects the
    /// reward branch in both animations and the reward credit in OnEscape.
    /// </summary>
    bool isFirstPackClear = false;

    /// <summary>
    /// For a non-pack clear, one entry is picked at random to form the title sprite name
    /// "text_&lt;entry&gt;".
    /// </summary>
    private readonly string[] spriteName = new string[] { "awsome", "excellent", "wellmade", "wonderful" };

    public void DoDataExchange () { }

    /// <summary>
    /// The param argument is expected to be the cleared Level; it is cast with as.
    /// </summary>
    public void OnEnterPopup (object param)
    {
        PlaySceneHandler.CurrentScene = PlaySceneHandler.SCENE.CLEAR;

        // Init also clears curLevel, so it has to run before curLevel is assigned below.
        Init();

        isClickSound = true;

        rateObj.SetActive(false);
        nonrateObj.SetActive(false);

        for(int i = 0;i < levelClearObj.Length;i++)
        {
            levelClearObj[i].SetActive(false);
            packClearObj[i].SetActive(false);
        }

        curLevel = param as Level;
        Pack packData = DataContainer<Root>.Data.packs[curLevel.packIndex];

        // Example: in a pack of 20 levels, clearing levelIndex 19 gives 20, which is not below the
        // length, so the final-level branch runs.
        int nextLevelIndex = curLevel.levelIndex + 1;
        if (packData.levels.Length <= nextLevelIndex)
        {
            if (curLevel.record.isClear == false)
            {
                // The saved position moves to level 0 of the next pack unless it is already
                // further on. For example, stored pack 3 after clearing pack 2 gives 3 <= 3, so it
                // is set to 3/0; stored pack 5 is left unchanged.
                if (DataContainer<Root>.Data.gameData.record.currentPackIndex <= curLevel.packIndex + 1)
                {
                    DataContainer<Root>.Data.gameData.record.currentPackIndex = curLevel.packIndex + 1;
                    DataContainer<Root>.Data.gameData.record.currentLevelIndex = 0;
                }

                // 클리어 안한경우 savedata초기화
                DataContainer<Root>.Data.gameData.record.levelSaveData = null;
                DataContainer<Root>.Data.gameData.SaveContext();
            }

            nextState = NEXTSTATE.NEXTPACK;

            // 팩 클리어 했다고 저장합니다.
            packData.record.isClearPack = true;
            // The pack is marked cleared and saved on replays too, not only on the first clear.
            packData.SaveContext();

            // A first clear shows the pack-clear objects and later the reward sequence; a replay
            // of the last level shows the ordinary level-clear objects.
            if (curLevel.record.isClear == false)
            {
                for(int i = 0;i < levelClearObj.Length; i++)
                {
                    packClearObj[i].SetActive(true);
                }

                isFirstPackClear = true;
            }
            else
            {
                for (int i = 0; i < levelClearObj.Length; i++)
                {
                    levelClearObj[i].SetActive(true);
                }

                isFirstPackClear = false;
            }
        }
        else
        {
            // Progress moves only when the cleared level belongs to the pack stored as current;
            // levels in other packs leave the record untouched.
            if (DataContainer<Root>.Data.gameData.record.currentPackIndex == curLevel.packIndex)
            {
                // The next index is raised only if the stored index is not already past it. Stored
                // 4 with cleared level 4 gives next 5 and 4 <= 5, so the result is NEXTLEVEL.
                // Stored 5 with cleared level 2 gives next 3 and 5 <= 3 is false, so the result is
                // DONENEXTLEVEL.
                if (DataContainer<Root>.Data.gameData.record.currentLevelIndex <= nextLevelIndex)
                {
                    DataContainer<Root>.Data.gameData.record.currentLevelIndex = nextLevelIndex;

                    nextState = NEXTSTATE.NEXTLEVEL;

                    // The in-progress save data is discarded only for a level cleared for the
                    // first time.
                    if (curLevel.record.isClear == false)
                    {
                        DataContainer<Root>.Data.gameData.record.levelSaveData = null;
                        DataContainer<Root>.Data.gameData.SaveContext();
                    }
                }
                else
                {
                    nextState = NEXTSTATE.DONENEXTLEVEL;
                }

                for (int i = 0; i < levelClearObj.Length; i++)
                {
                    levelClearObj[i].SetActive(true);
                }
            }
            else
            {
                nextState = NEXTSTATE.DONENEXTLEVEL;

                for (int i = 0; i < levelClearObj.Length; i++)
                {
                    levelClearObj[i].SetActive(true);
                }
            }
        }

        // Saves the game data once more, whatever branch ran above.
        DataContainer<Root>.Data.gameData.SaveContext();

        // The reward text is filled on every entry, even when the reward is never faded in.
        for (int i = 0; i < packRewardCoinText.Length; i++)
        {
            packRewardCoinText[i].text = string.Format("+{0}", packData.reward);
        }
        packRewardCoin.text = string.Format("{0} Coins", packData.reward);

        // A rating prompt is considered only on a pack's final level with pack index above 6. It
        // is shown unless the OPEN_RATE key exists, or unless "NOTHANKS" exists and the pack index
        // is at most 10. For example, pack 8 with NOTHANKS hides it, while pack 11 with NOTHANKS
        // shows it again.
        if (curLevel.packIndex > 6 && packData.levels.Length - 1 == curLevel.levelIndex)
        {
            if (UnityEngine.PlayerPrefs.HasKey(RatePopupHandler.OPEN_RATE) == false)
            {
                if (UnityEngine.PlayerPrefs.HasKey("NOTHANKS") && curLevel.packIndex <= 10)
                {
                    nonrateObj.SetActive(true);
                }
                else
                {
                    rateObj.SetActive(true);
                }
            }
            else
            {
                nonrateObj.SetActive(true);
            }
        }
        else
        {
            nonrateObj.SetActive(true);
        }

        // This is set only after the branches above, because they read isClear to tell a first
        // clear from a replay.
        curLevel.record.isClear = true;
        curLevel.SaveContext();

        // Needs curLevel assigned, because the board is filled from it.
        CreateAnswerBoard();

        OnEnterPopupAnimation();

        PlaySceneHandler.PlayBGM();
    }

    public void OnLeavePopup ()
    {
        // isDone must be set after Init, which resets it to false; only then does the shine
        // coroutine stop.
        Init();

        isDone = true;
    }

    /// <summary>
    /// Spins the two lights in opposite directions at 10 degrees per second, scaled by frame time,
    /// until isDone turns true; the entry sequence starts it at 3.1s.
    /// </summary>
    private IEnumerator CoShineRotate ()
    {
        float radian = 1.0f;

        particle.SetActive(true);
        while (isDone == false)
        {
            light_l.transform.Rotate(0, 0, radian * 10f * Time.deltaTime);
            light_m.transform.Rotate(0, 0, -radian * 10f * Time.deltaTime);

            yield return new WaitForEndOfFrame();
        }
    }

    private void Init ()
    {
        if (answerBoard != null)
        {
            // Unsubscribing before abandoning keeps theme changes from reaching a board that has
            // gone back to the pool.
            Singleton<ThemeHandler>.Instance.OnChangeTheme -= answerBoard.ChangeTheme;

            BMPool.Abandon(answerBoard.gameObject);
            answerBoard = null;
        }

        curLevel = null;

        parent.localScale = Vector3.one;
        parent.localPosition = Vector3.zero;

        // White at zero alpha is the hidden state for the reward image, the up buttons and their
        // text; the entry tweens take each one to full white.
        Color color = Color.white;
        color.a = 0;
        packRewardImg.color = color;

        Color color1 = packRewardTitle.color;
        color1.a = 0;
        packRewardTitle.color = color1;
        packRewardCoin.color = color1;

        // The same index reads bgButtonDown, textButtonUp and textButtonDown, so those arrays must
        // be at least as long as bgButtonUp.
        for (int i = 0; i < bgButtonUp.Length; i++)
        {
            bgButtonUp[i].color = color;

            Color color2 = bgButtonDown[i].color;
            color2.a = 0;
            bgButtonDown[i].color = color2;

            textButtonUp[i].color = color;
            // The gray 0.8 with zero alpha matches the colour the entry tween fades these texts up
            // to.
            textButtonDown[i].color = new Color(0.8f, 0.8f, 0.8f, color.a);
        }

        particle.SetActive(false);
        // Zero scale lets the EaseOutBack tweens grow the lights and star from nothing; the star's
        // 0.3 alpha is tweened up to white.
        light_l.transform.localScale = Vector3.zero;
        light_m.transform.localScale = Vector3.zero;
        star.transform.localScale = Vector3.zero;
        Color starColor = Color.white;
        starColor.a = 0.3f;
        star.color = starColor;

        for (int i = 0; i < btn_nextCollider.Length; i++)
        {
            btn_nextCollider[i].enabled = false;
        }

        isDone = false;
    }

    public void OnEnterPopupAnimation ()
    {
        // Timeline: at 1.1s the parent shrinks and drops over 1s; at 2.1s the star grows and fades
        // in with the arrival sound; at 2.6s the lights and title grow with the clear sound. A
        // first pack clear then fades the board at 3.6s, shows the reward at 4.5s and the buttons
        // at 5s; any other clear shows the buttons at 3.1s. The "<instanceId>enter" id lets the
        // leave animation complete this sequence.
        string tweenId = string.Format("{0}enter", GetInstanceID());
        float duration = 1f;

        Sequence sequence = new Sequence(new SequenceParms().Id(tweenId).OnComplete(() =>
        {
            isAnimation = false;
        }));

        TweenParms parms = null;

        Vector3 targetScale = Vector3.one * 0.8f;
        parms = new TweenParms().Prop("localScale", targetScale).Ease(EaseType.EaseOutCubic);
        sequence.Insert(1.1f, HOTween.To(parent, duration, parms));

        Vector3 targetPos = new Vector3(0f, -2.5f, 0f);
        parms = new TweenParms().Prop("localPosition", targetPos).Ease(EaseType.EaseOutCubic);
        sequence.Insert(1.1f, HOTween.To(parent, duration, parms));

        sequence.InsertCallback(2.1f, () =>
        {
            BMSoundHelper.Play("panarrive", false, 1f);
        });

        // One parms object is shared by the star and both lights, so all three grow to scale 1
        // with the same easing.
        parms = new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack);
        sequence.Insert(2.1f, HOTween.To(star.transform, 0.5f, parms));
        sequence.Insert(2.6f, HOTween.To(light_l.transform, 0.5f, parms));
        sequence.Insert(2.6f, HOTween.To(light_m.transform, 0.5f, parms));

        sequence.InsertCallback(2.6f, () =>
        {
            BMSoundHelper.Play("levelclear", false, 1f);
        });

        // Takes the star from the 0.3 alpha set in Init to opaque white.
        parms = new TweenParms().Prop("color", Color.white);
        sequence.Insert(2.1f, HOTween.To(star, 0.5f, parms));

        if (nextState == NEXTSTATE.NEXTPACK)
        {
            textTitle.spriteName = "text_packageclear";
        }
        else
        {
            textTitle.spriteName = string.Format("text_{0}", spriteName[UnityEngine.Random.Range(0, spriteName.Length)]);
        }

        title.localScale = Vector3.zero;
        parms = new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack);
        sequence.Insert(2.6f, HOTween.To(title, duration, parms));

        // The reward branch runs only on a first pack clear; a replayed final level uses the
        // shorter button reveal in the else branch.
        if (nextState == NEXTSTATE.NEXTPACK && isFirstPackClear)
        {
            sequence.InsertCallback(3.1f, () =>
            {
                StartCoroutine(CoShineRotate());
            });

            sequence.InsertCallback(3.6f, () =>
            {
                // The board fades to make room for the reward image that appears at 4.5s.
                answerBoard.FadeOut(0.5f);
            });

            Color rewardColor = Color.white;
            parms = new TweenParms().Prop("color", rewardColor);
            sequence.Insert(4.5f, HOTween.To(packRewardImg, 0.5f, parms));

            rewardColor = packRewardTitle.color;
            rewardColor.a = 1f;
            parms = new TweenParms().Prop("color", rewardColor);
            sequence.Insert(4.5f, HOTween.To(packRewardTitle, 0.5f, parms));
            sequence.Insert(4.5f, HOTween.To(packRewardCoin, 0.5f, parms));

            sequence.InsertCallback(4.5f, () =>
            {
                BMSoundHelper.Play("packreward", false, 1f);
            });

            // Colliders come on at 5s, the moment the buttons start fading in.
            sequence.InsertCallback(5f, () =>
            {
                for (int i = 0; i < btn_nextCollider.Length; i++)
                {
                    btn_nextCollider[i].enabled = true;
                }
            });

            Color buttonColor = Color.white;
            parms = new TweenParms().Prop("color", buttonColor);
            for (int i = 0; i < bgButtonUp.Length; i++)
            {
                sequence.Insert(5f, HOTween.To(bgButtonUp[i], duration, parms));
                sequence.Insert(5f, HOTween.To(textButtonUp[i], duration, parms));
            }

            for (int i = 0; i < bgButtonDown.Length; i++)
            {
                // The down-button sprites keep their own RGB and only their alpha is raised to 1.
                rewardColor = bgButtonDown[i].color;
                rewardColor.a = 1f;
                parms = new TweenParms().Prop("color", rewardColor);
                sequence.Insert(5f, HOTween.To(bgButtonDown[i], duration, parms));
            }

            buttonColor = new Color(0.8f, 0.8f, 0.8f, 1f);
            parms = new TweenParms().Prop("color", buttonColor);
            for (int i = 0; i < textButtonDown.Length; i++)
            {
                sequence.Insert(5f, HOTween.To(textButtonDown[i], duration, parms));
            }
        }
        else
        {
            // Without a reward, the shine and the button colliders start together at 3.1s,
            // alongside the button fade-in.
            sequence.InsertCallback(3.1f, () =>
            {
                StartCoroutine(CoShineRotate());

                for (int i = 0; i < btn_nextCollider.Length; i++)
                {
                    btn_nextCollider[i].enabled = true;
                }
            });

            Color buttonColor = Color.white;
            parms = new TweenParms().Prop("color", buttonColor);
            for (int i = 0; i < bgButtonUp.Length; i++)
            {
                sequence.Insert(3.1f, HOTween.To(bgButtonUp[i], duration, parms));
                sequence.Insert(3.1f, HOTween.To(textButtonUp[i], duration, parms));
            }

            for (int i = 0; i < bgButtonDown.Length; i++)
            {
                Color downColor = bgButtonDown[i].color;
                downColor.a = 1f;
                parms = new TweenParms().Prop("color", downColor);
                sequence.Insert(3.1f, HOTween.To(bgButtonDown[i], duration, parms));
            }

            buttonColor = new Color(0.8f, 0.8f, 0.8f, 1f);
            parms = new TweenParms().Prop("color", buttonColor);
            for (int i = 0; i < textButtonDown.Length; i++)
            {
                sequence.Insert(3.1f, HOTween.To(textButtonDown[i], duration, parms));
            }
        }

        // Stays true until the sequence's OnComplete, which ends at about 4.1s or 6s depending on
        // the branch.
        isAnimation = true;
        sequence.Play();
    }

    /// <summary>팝업 애니메이션 = 닫기</summary>
    public void OnLeavePopupAnimation (System.Action _callback)
    {
        string tweenId = string.Format("{0}enter", GetInstanceID());
        // Forces the entry sequence to its end state first, so its pending tweens and callbacks
        // cannot run alongside the exit tweens.
        HOTween.Complete(tweenId);

        tweenId = string.Format("{0}leave", GetInstanceID());
        float duration = 1f;

        PlayOverlayHandler.ButtonLock = true;

        // The lights are hidden instantly at start; the callback runs when the last parent tween
        // ends, at about 2.1s.
        Sequence sequence = new Sequence(new SequenceParms().Id(tweenId).OnStart(() =>
        {
            light_l.transform.localScale = Vector3.zero;
            light_m.transform.localScale = Vector3.zero;
        }).OnComplete(() =>
        {
            if (_callback != null)
            {
                _callback();
            }
        }));

        TweenParms parms = null;

        Color color = Color.white;
        color.a = 0f;
        parms = new TweenParms().Prop("color", color);
        for (int i = 0; i < bgButtonUp.Length; i++)
        {
            sequence.Insert(0.1f, HOTween.To(bgButtonUp[i], duration, parms));
            sequence.Insert(0.1f, HOTween.To(textButtonUp[i], duration, parms));
            // Down-button text is faded to transparent white from its gray; the loop is bounded by
            // bgButtonUp's length.
            sequence.Insert(0.1f, HOTween.To(textButtonDown[i], duration, parms));
        }

        for (int i = 0; i < bgButtonDown.Length; i++)
        {
            Color downColor = bgButtonDown[i].color;
            downColor.a = 0f;
            parms = new TweenParms().Prop("color", downColor);
            sequence.Insert(0.1f, HOTween.To(bgButtonDown[i], duration, parms));
        }

        parms = new TweenParms().Prop("localScale", Vector3.zero).Ease(EaseType.EaseInBack);
        sequence.Insert(0.1f, HOTween.To(star.transform, 0.5f, parms));

        // Returns the star to the 0.3 alpha that Init sets.
        color.a = 0.3f;
        parms = new TweenParms().Prop("color", color);
        sequence.Insert(0.1f, HOTween.To(star, 0.5f, parms));

        parms = new TweenParms().Prop("localScale", Vector3.zero).Ease(EaseType.EaseInBack);
        sequence.Insert(0.1f, HOTween.To(title, duration, parms));

        // On a first pack clear the board already faded during entry, so the reward fades out
        // instead; otherwise the board fades here.
        if (nextState == NEXTSTATE.NEXTPACK && isFirstPackClear)
        {
            Color rewardColor = Color.white;
            rewardColor.a = 0f;
            parms = new TweenParms().Prop("color", rewardColor);
            sequence.Insert(0.4f, HOTween.To(packRewardImg, 0.5f, parms));

            rewardColor = packRewardTitle.color;
            rewardColor.a = 0f;
            parms = new TweenParms().Prop("color", rewardColor);
            sequence.Insert(0.4f, HOTween.To(packRewardTitle, 0.5f, parms));
            sequence.Insert(0.4f, HOTween.To(packRewardCoin, 0.5f, parms));
        }
        else
        {
            sequence.InsertCallback(0.4f, () =>
            {
                answerBoard.FadeOut(0.5f);
            });
        }

        // The parent goes back to scale 1 and the origin, undoing the entry shrink and drop.
        Vector3 targetScale = Vector3.one;
        parms = new TweenParms().Prop("localScale", targetScale).Ease(EaseType.EaseOutQuint);
        sequence.Insert(1.1f, HOTween.To(parent, duration, parms));

        Vector3 targetPos = Vector3.zero;
        parms = new TweenParms().Prop("localPosition", targetPos).Ease(EaseType.EaseOutQuint);
        sequence.Insert(1.1f, HOTween.To(parent, duration, parms));

        sequence.InsertCallback(1.1f, () =>
        {
            particle.SetActive(false);
        });

        sequence.Play();
    }

    /// <summary>배경 컨테이너 이펙트를 위한 세팅</summary>
    private void CreateAnswerBoard ()
    {
        GameObject answerObj = null;
        AnswerBoard board = null;

        // Takes a board from the pool under answerBoards and resets its transform before it is
        // measured.
        answerObj = BMPool.GetItem("AnswerBoard", answerBoards);
        if (answerObj != null)
        {
            board = answerObj.GetComponent<AnswerBoard>();
            answerObj.transform.localPosition = Vector3.zero;
            answerObj.transform.localScale = Vector3.one;
            answerObj.transform.eulerAngles = Vector3.zero;
        }
        
        if (board != null)
        {
            board.SetInfo(curLevel);
        }

        // Picks the smaller of the width and height ratios so the board fits inside the pan, then
        // shrinks it to 85%. Example: a 10x8 pan and a 5x5 board give 2 and 1.6, so 1.6 × 0.85 =
        // 1.36.
        Bounds ansBounds = Scene.GetBound(answerObj);
        float scaleTarget = (bgPan.GetBounds().size.x / ansBounds.size.x);
        float sY = (bgPan.GetBounds().size.y / ansBounds.size.y);
        if (scaleTarget > sY)
        {
            scaleTarget = sY;
        }
        scaleTarget *= 0.85f;
        answerObj.transform.localScale = Vector3.one * scaleTarget;

        answerBoard = board;
        // This subscription is paired with the removal in Init.
        Singleton<ThemeHandler>.Instance.OnChangeTheme += answerBoard.ChangeTheme;

        if (board != null)
        {
            board.ShowAll();
            BMSoundHelper.Play("finishplay", false, 1f);
        }
    }

    #region EVENT
    /// <summary>
    /// Opens the level list for the cleared pack. When an interstitial can be shown, the switch
    /// waits for its close callback and isClick stays set until then.
    /// </summary>
    private void GoToLevel ()
    {
        if (isClick)
            return;

        isClick = true;

        Pack curPackData = DataContainer<Root>.Data.packs[curLevel.packIndex];
        if (PriveLio.Context.AdManager.IsPossibleToShowInterstitial("YTIME", true))
        {
            PriveLio.Context.AdManager.ShowInterstitial("YTIME", true, (close) =>
            {
                isClick = false;
                PlaySceneHandler.PopupCloseAndShow("ClearPopup", "LevelPopup", curPackData);
            });
        }
        else
        {
            isClick = false;
            PlaySceneHandler.PopupCloseAndShow("ClearPopup", "LevelPopup", curPackData);
        }
    }

    /// <summary>다음버튼</summary>
    private void OnNext ()
    {
        if (isClick)
        {
            return;
        }

        if (isClickSound)
        { 
            BMSoundHelper.Play("btn_click", false, 1f);
        }

        isClick = true;

        if (nextState == NEXTSTATE.NEXTPACK)
        {
            Pack curPackData = DataContainer<Root>.Data.packs[curLevel.packIndex];
            if (PriveLio.Context.AdManager.IsPossibleToShowInterstitial("YTIME", true))
            {
                isClick = false;
                PriveLio.Context.AdManager.ShowInterstitial("YTIME", true, (close) =>
                {
                    PlaySceneHandler.PopupCloseAndShow("ClearPopup", "PackagePopup", curPackData);
                });
            }
            else
            {
                isClick = false;
                PlaySceneHandler.PopupCloseAndShow("ClearPopup", "PackagePopup", curPackData);
            }
        }
        else if (nextState == NEXTSTATE.NEXTLEVEL)
        {
            // OnEnterPopup has already advanced these record indices to the newly reached level.
            int packIndex = DataContainer<Root>.Data.gameData.record.currentPackIndex;
            int levelIndex = DataContainer<Root>.Data.gameData.record.currentLevelIndex;
            Level nextLevelData = DataContainer<Root>.Data.packs[packIndex].levels[levelIndex];
            if (PriveLio.Context.AdManager.IsPossibleToShowInterstitial("YTIME", true))
            {
                PriveLio.Context.AdManager.ShowInterstitial("YTIME", true, (close) =>
                {
                    isClick = false;
                    PlaySceneHandler.PopupCloseAndShow("ClearPopup", "PlayPopup", nextLevelData);
                });
            }
            else
            {
                OnLeavePopupAnimation(() =>
                {
                    isClick = false;
                    PlaySceneHandler.PopupCloseAndShow("ClearPopup", "PlayPopup", nextLevelData);
                });
            }
        }
        else if (nextState == NEXTSTATE.DONENEXTLEVEL)
        {
            // DONENEXTLEVEL is assigned only when levelIndex + 1 is below the pack's level count,
            // so this index stays inside the pack.
            int packIndex = curLevel.packIndex;
            int levelIndex = curLevel.levelIndex + 1;
            Level nextLevelData = DataContainer<Root>.Data.packs[packIndex].levels[levelIndex];
            if (PriveLio.Context.AdManager.IsPossibleToShowInterstitial("YTIME", true))
            {
                PriveLio.Context.AdManager.ShowInterstitial("YTIME", true, (close) =>
                {
                    isClick = false;
                    PlaySceneHandler.PopupCloseAndShow("ClearPopup", "PlayPopup", nextLevelData);
                });
            }
            else
            {
                OnLeavePopupAnimation(() =>
                {
                    isClick = false;
                    PlaySceneHandler.PopupCloseAndShow("ClearPopup", "PlayPopup", nextLevelData);
                });
            }
        }
        else
        {
            if (PriveLio.Context.AdManager.IsPossibleToShowInterstitial("YTIME", true))
            {
                PriveLio.Context.AdManager.ShowInterstitial("YTIME", true, (close) =>
                {
                    isClick = false;
                    PlaySceneHandler.PopupCloseAndShow("ClearPopup", "MainPopup", null);
                });
            }
            else
            {
                isClick = false;
                PlaySceneHandler.PopupCloseAndShow("ClearPopup", "MainPopup", null);
            }
        }
    }

    /// <summary>
    /// Plays the coin animation from the reward image, then credits the pack reward and opens the
    /// pack list, waiting for an interstitial close when one can be shown.
    /// </summary>
    private void OnNextPack (tk2dUIItem item)
    {
        if (isClick)
        {
            return;
        }

        if (isClickSound)
        {
            BMSoundHelper.Play("btn_click", false, 1f);
        }

        isClick = true;

        // The reward image's world position is converted with cam to a screen point before it is
        // passed on.
        Vector3 pos = packRewardImg.transform.position;
        pos = cam.WorldToScreenPoint(pos);
        PlayOverlayHandler.ButtonLock = true;
        PlayOverlayHandler.CoinAnimation(pos, () =>
        {
            Pack packdata = DataContainer<Root>.Data.packs[curLevel.packIndex];

            PlayOverlayHandler.OnUpdateCoin(packdata.reward, "PackReward");

            Pack curPackData = DataContainer<Root>.Data.packs[curLevel.packIndex];

            if (PriveLio.Context.AdManager.IsPossibleToShowInterstitial("YTIME", true))
            {
                PriveLio.Context.AdManager.ShowInterstitial("YTIME", true, (close) =>
                {
                    isClick = false;
                    PlaySceneHandler.PopupCloseAndShow("ClearPopup", "PackagePopup", curPackData);
                });
            }
            else
            {
                isClick = false;
                PlaySceneHandler.PopupCloseAndShow("ClearPopup", "PackagePopup", curPackData);
            }
        }, 3);
    }

    /// <summary>
    /// Opens the store and swaps the rate prompt for the plain variant so it is not offered twice
    /// on this popup. isClick is released when the RatePopup callback fires.
    /// </summary>
    private void OnRate ()
    {
        if (isAnimation)
        {
            return;
        }

        if (isClick)
        {
            return;
        }

        isClick = true;

        BMSoundHelper.Play("btn_click", false, 1f);

        PriveLio.Store.UncleBill.OpenStore(null, true);
        rateObj.SetActive(false);
        nonrateObj.SetActive(true);

        Scene.ShowPopup("RatePopup", "thanks", (data) =>
        {
            isClick = false;
        });
    }

    /// <summary>
    /// Ignored during the entry animation or while another tap is pending. It clears isClickSound
    /// so the handlers it calls stay silent.
    /// </summary>
    private void OnEscape ()
    {
        if (isAnimation)
        {
            return;
        }

        if (isClick)
        {
            return;
        }

        isClickSound = false;

        // In the pack state, the first active reward button is handled exactly like a tap on it,
        // with the coin animation and the reward credit.
        if (nextState == NEXTSTATE.NEXTPACK)
        {
            tk2dUIItem item = null;

            for (int i = 0; i < nextPackButton.Length; i++)
            {
                if (nextPackButton[i].gameObject.activeInHierarchy)
                {
                    item = nextPackButton[i];
                    break;
                }
            }

            // With no reward button active, the pack reward is credited here directly before going
            // to the level list, on a first pack clear only.
            if (item == null)
            {
                if (isFirstPackClear)
                {
                    Pack packdata = DataContainer<Root>.Data.packs[curLevel.packIndex];
                    PlayOverlayHandler.OnUpdateCoin(packdata.reward, "PackReward");
                }
                GoToLevel();
            }
            else
            {
                OnNextPack(item);
            }
        }
        else
        {
            // Other states go to the level list, not to the next level.
            GoToLevel();
        }
    }
    #endregion
}
