/*
 * Runs one word-puzzle level. MakeLevel clears the per-level state, lays the letter plates on a
 * circle and builds a scaled answer board, and LeaveGame returns those pooled objects. Pointer
 * events from the plates build an ordered selection, which Update draws as a line that ends at the
 * pointer. On release the spelled word goes to CheckWords, which grades it through the answer
 * board and plays feedback on the line and the input board. A word graded right starts
 * CoCheckClear, which blocks input through IsStateCheck until the board settles and then opens the
 * clear popup or saves progress. All input handlers and Update return early while checking,
 * clearing or animating, or when the tutorial rejects input.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using PriveLio;
using Data;

/// <summary>
/// The plates call the public mouse handlers, and while subscribed the answer board raises
/// OnUpdateSpecialCount into UpdateSpecialWordCount.
/// </summary>
public class GameManager : SingletonMonoBehaviour<GameManager>
{
    public enum DIRECTION
    {
        UP = 0,
        DOWN = 1,
        LEFT = 2,
        RIGHT = 3,
        LEFTUP = 4,
        LEFTDOWN = 5,
        RIGHTUP = 6,
        RIGHTDOWN = 7,

        COUNT = 8
    }
    /// <summary>
    /// PLAY accepts input. ANIMATION is set during a shuffle and whenever the board reports it is
    /// animating. CLEAR stops input for the rest of the level and skips the answer board fade in
    /// OnLeaveAnimation.
    /// </summary>
    public enum GAME_STATE
    {
        PLAY,
        CLEAR,
        ANIMATION
    }

    /// <summary>
    /// NONE until the first press. DOWN after pressing an unselected plate, DRAG once the pointer
    /// enters plates while held, UP on release; Update draws the trailing line only in DOWN or
    /// DRAG.
    /// </summary>
    public enum MOUSE_STATE
    {
        NONE,
        DOWN,
        DRAG,
        UP
    }

    [SerializeField]
    private Camera cam;
    [SerializeField]
    private Transform answerBoards;
    [SerializeField]
    private TMPro.TextMeshPro inputPlate;
    [SerializeField]
    private Transform LetterPlateBoard;
    [SerializeField]
    private tk2dSprite bgPan;
    [SerializeField]
    private CurvedLineRenderer linerenderer;
    [SerializeField]
    private InputBoard inputBoard;
    [SerializeField]
    private PraisePhraseHandler praiseHandler;

    [SerializeField]
    private CookieJarHandler cookieJarHandler;
    [SerializeField] 
    private tk2dSprite wordPad;

    /// <summary>
    /// Streak counters that CheckWords uses to decide when to reserve praise; MakeLevel sets both
    /// back to zero.
    /// </summary>
    private int continuousRight = 0;
    private int continuousWrong = 0;

    private AnswerBoard answerBoard = null;
    /// <summary>
    /// Selection order is the spelled order; a plate appears at most once because UpdateInputWords
    /// toggles membership.
    /// </summary>
    private List<LetterPlate> selectedPlate = new List<LetterPlate>();
    /// <summary>
    /// Scratch list of line points, rebuilt from selectedPlate each time the line is drawn.
    /// </summary>
    private List<Vector3> linePosList = new List<Vector3>();

    private List<LetterPlate> letterPlateList = new List<LetterPlate>();

    private MOUSE_STATE mouseState = MOUSE_STATE.NONE;
    private GAME_STATE gameState = GAME_STATE.PLAY;

    private Level curLevel = null;
    public GAME_STATE GameState { get { return gameState; } }

    public Level CurLevel { get { return curLevel; } }
    /// <summary>
    /// True while CoCheckClear runs; the input handlers and Update return early meanwhile, so no
    /// second word can be entered during a check.
    /// </summary>
    public bool IsStateCheck { get; private set; }

    /// <summary>
    /// Running sum of the counts reported by the answer board; it is logged with the clear event.
    /// </summary>
    private int specialCollectCount = 0;

    /// <summary>
    /// Both are set to half the spelling length, truncated, in CreateLetterPlate.
    /// </summary>
    public int PlateWidth { get; private set; }
    public int PlateHeight { get; private set; }

    /// <summary>
    /// Per-level state is reset before any objects are built. CreateAnswerBoard must stay ahead of
    /// LoadLevel and FindPushHintWord, which both use the new board.
    /// </summary>
    public void MakeLevel(Level _data)
    {
        curLevel = _data;
        
        PlaySceneHandler.StartStageEvent(curLevel);
        TutorialPopupHandler.CheckTutorial(curLevel);
        cookieJarHandler.SetCookieJar(curLevel);
        inputPlate.text = string.Empty;
        IsStateCheck = false;
        continuousRight = 0;
        continuousWrong = 0;
        praiseHandler.Init();

        selectedPlate.Clear();
        linePosList.Clear();
        specialCollectCount = 0;
        linerenderer.ResetPointsToLine();
        inputBoard.Reset();

        CreateLetterPlate();
        CreateAnswerBoard();
        if (cookieJarHandler.HasCookieJar)
        {            
            CreateExtraWords();
        }

        gameState = GAME_STATE.PLAY;

        // Saved board progress is restored only when this level is the one recorded as current
        // progress; replaying any other level starts with an empty board.
        if (this.curLevel.packIndex == DataContainer<Root>.Data.gameData.record.currentPackIndex && 
            this.curLevel.levelIndex == DataContainer<Root>.Data.gameData.record.currentLevelIndex)
        {
            answerBoard.LoadLevel();
        }        
        answerBoard.FindPushHintWord();

        if (TutorialPopupHandler.IsTutorial)
        {
            // The tutorial popup receives the level, the answer words and the plates.
            object[] parms = { curLevel, answerBoard.AnswerWordList, letterPlateList };
            Scene.ShowPopup("TutorialPopup", parms);
        }

        cookieJarHandler.ShowSetCookieJarImage();
		// Paired with the unsubscribe in LeaveGame; ChangeTheme forwards the change to the plates
		// and the board.
		Singleton<ThemeHandler>.Instance.OnChangeTheme += ChangeTheme;
	}

    /// <summary>
    /// The board's special-count handler is removed before the board goes back to the pool, so a
    /// recycled board no longer calls into this manager.
    /// </summary>
    public void LeaveGame()
    {
		Singleton<ThemeHandler>.Instance.OnChangeTheme -= ChangeTheme;

		if (answerBoard != null)
        {
            answerBoard.OnUpdateSpecialCount -= UpdateSpecialWordCount;
            BMPool.Abandon(answerBoard.gameObject);
            answerBoard = null;
        }

        if (letterPlateList != null)
        {
            for (int i = 0; i < letterPlateList.Count; ++i)
			{
				BMPool.Abandon(letterPlateList[i].gameObject);
			}
			letterPlateList.Clear();
        }
    }
    
    /// <summary>
    /// Gathers the plates, reorders the list and spreads them out from 0.4s; the state
    /// stays ANIMATION until the sequence completes, which blocks input.
    /// </summary>
    public void ShuffleSpellings()
    {
        // The id is per instance, so Complete jumps any shuffle still running to its end before a
        // new one is built.
        string tweenId = string.Format("{0}shuffle", GetInstanceID());
        HOTween.Complete(tweenId);

        // Only this OnComplete returns the state to PLAY; until the sequence finishes, input stays
        // blocked.
        Sequence sequence = new Sequence(new SequenceParms().Id(tweenId).OnComplete(() => { gameState = GAME_STATE.PLAY; }));

        for (int i = 0; i < letterPlateList.Count; ++i)
        {
            // Every plate receives -1 instead of an angle, and all of these tweens start together
            // at time 0.
            sequence.Insert(0.0f, letterPlateList[i].SetPositionWithAnimation(-1));
        }
        
        // 2. 섞기 (데이터 연산 부분)
        {
            for (int i = 0; i < letterPlateList.Count; ++i)
            {
                LetterPlate temp = letterPlateList[i];
                // The integer Range excludes its upper bound, so randomIndex lies in [i, Count-1];
                // this is a Fisher-Yates pass in which every order is equally likely.
                int randomIndex = UnityEngine.Random.Range(i, letterPlateList.Count);
                letterPlateList[i] = letterPlateList[randomIndex];
                letterPlateList[randomIndex] = temp;
            }
        }

        // 3. 벌리기
        float deltaAngle = 360.0f / letterPlateList.Count;
        // With 5 plates the step is 72 degrees, so the new slots are 0, 72, 144, 216 and 288.
        for (int i = 0; i < letterPlateList.Count; ++i)
        {
            float angle = deltaAngle * i;
            // Built after the reorder, so each plate spreads to the angle of its new place.
            sequence.Insert(0.4f, letterPlateList[i].SetPositionWithAnimation(angle));
        }

        // 실행
        gameState = GAME_STATE.ANIMATION;
        // The state is already ANIMATION before Play, so touches are rejected from the first frame
        // of the shuffle.
        BMSoundHelper.Play("shuffle");
        sequence.Play();
    }

    /// <summary>
    /// A hint costs 50 coins and is charged only when ShowHintWord reports that it revealed
    /// something; the level context is saved before the deduction. Below 50 coins the store popup
    /// opens instead.
    /// </summary>
    public void HintSpelling()
    {
        BMSoundHelper.Play("hint");

        int coin = PriveLio.Wallet.GetItemCount("coin");
        if (coin >= 50)
        {
            bool isShown = answerBoard.ShowHintWord();
            if (isShown)
            {
                curLevel.SaveContext();

                PlayOverlayHandler.OnUpdateCoin(-50, "Hint");
            }
        }
        else
        {
            Scene.ShowPopup("StorePopup");
        }
    }

    public void ShowExtraWordPopup()
    {
        // The close callback refreshes the cookie jar image once the popup is dismissed.
        Scene.ShowPopup("ExtraWordPopup", curLevel.record.extraWords, (object data) => {
            cookieJarHandler.ShowSetCookieJarImage();
        });
    }

    public void OnEnterAnimation()
    {
        answerBoard.FadeIn(0.5f);
        for(int i=0; i<letterPlateList.Count; ++i)
        {
            letterPlateList[i].FadeIn();            
        }
    }

    public void OnLeaveAnimation()
    {
        // After a clear the answer board is not faded here; the plates always are.
        if (gameState != GAME_STATE.CLEAR)
        {
            answerBoard.FadeOut(0.5f);
        }
        for (int i = 0; i < letterPlateList.Count; ++i)
        {
            letterPlateList[i].FadeOut();
        }
    }

    public void ChangeTheme()
    {        
        if (letterPlateList != null)
        {
            for (int i = 0; i < letterPlateList.Count; ++i)
            {
                letterPlateList[i].ChangeTheme();
            }
        }
        if (answerBoard != null)
        {
            answerBoard.ChangeTheme();
        }
    }

    /// <summary>
    /// Pressing a plate that is already selected does nothing. Otherwise the plate is added and the
    /// state moves to DOWN, which lets entered plates extend the word.
    /// </summary>
    public void OnMouseDownEvent(LetterPlate data)
    {
        if (IsStateCheck == true)
        {
            return;
        }

        if (gameState == GAME_STATE.CLEAR)
        {
            return;
        }

        if (gameState == GAME_STATE.ANIMATION)
        {
            return;
        }

        if (!TutorialPopupHandler.IsInputTutorial())
        {            
            return;
        }

        // 잠금 상태일때는 눌려도 리턴.
        if( TutorialPopupHandler.LockInput )
        {            
            return;
        }

        if (selectedPlate.Contains(data) == false)
        {
            UpdateInputWords(data);
            mouseState = MOUSE_STATE.DOWN;
        }
    }

    public void OnMouseEnterEvent(LetterPlate data)
    {
        if (IsStateCheck)
        {
            return;
        }

        if (gameState == GAME_STATE.CLEAR)
        {
            return;
        }

        if (gameState == GAME_STATE.ANIMATION)
        {
            return;
        }

        if (!TutorialPopupHandler.IsInputTutorial())
        {            
            return;
        }

		// 잠금 상태일때는 눌려도 리턴.
		if( TutorialPopupHandler.LockInput )
		{            
			return;
		}

        // Entering plates matters only while the pointer is held.
        if (mouseState == MOUSE_STATE.DOWN || mouseState == MOUSE_STATE.DRAG)
        {
            // 들어온 letterPlate를 입력할 단어에 추가
            if( selectedPlate.Contains( data ) == false )
            {
                UpdateInputWords( data );
            }
            // 지금까지 들어온 플레이트의 가장 마지막 전 정보가 동일하면(현재 들어온 plate 제외하고 가장 마지막 plate인데)
            // 다시 입력 단어에 추가 (빈 공간 추가로 터치된 상황 방지)
            else if( selectedPlate.Count >= 2 && selectedPlate[selectedPlate.Count - 2] == data )
            {
                // UpdateInputWords toggles membership, so passing the last plate removes it: with
                // A, B, C selected, re-entering B drops C and the word shrinks to AB.
                UpdateInputWords( selectedPlate[selectedPlate.Count-1] );
            }

            mouseState = MOUSE_STATE.DRAG;
        }
    }
    
    /// <summary>
    /// Grades the finished selection, plays the bounce or shrink on the chosen plates, and then
    /// clears the selection, the line points and the spelled text.
    /// </summary>
    public void OnMouseUpEvent(LetterPlate data)
    {
        if (IsStateCheck)
        {
            return;
        }

        if (gameState == GAME_STATE.CLEAR)
        {
            return;
        }

        if (gameState == GAME_STATE.ANIMATION)
        {
            return;
        }

        // A release with nothing selected, such as after a press that was rejected, does nothing.
        if( selectedPlate.Count <= 0 )
        {
            return;
        }

        if (!TutorialPopupHandler.IsInputTutorial())
        {            
            return;
        }

		// 잠금 상태일때는 눌려도 리턴.
		if( TutorialPopupHandler.LockInput )
		{            
			return;
		}

		mouseState = MOUSE_STATE.UP;
        // CheckWords reads inputPlate.text, so it must run before the text is cleared below.
        bool isRight = CheckWords();
        SelectedLetterPlateAnimation( isRight );

        selectedPlate.Clear();
        linePosList.Clear();
        inputPlate.text = string.Empty;

        if (isRight == true)
        {
            // Only WORD and BONUS results return true, so only they start the clear check.
            StartCoroutine(CoCheckClear());
        }
    }

    /// <summary>
    /// Reveals every answer and then runs the normal clear check.
    /// </summary>
    public void CheatClear()
    {
        answerBoard.ShowAll();
        StartCoroutine(CoCheckClear());
    }

    #region private methods
    /// <summary>
    /// Each frame, while the pointer is held, rebuilds the line from the selected plate positions
    /// plus the pointer's world point at z -1, so the last segment follows the pointer.
    /// </summary>
    private void Update()
    {
        if (IsStateCheck)
        {
            return;
        }

        if (gameState == GAME_STATE.CLEAR)
        {
            return;
        }

        if (gameState == GAME_STATE.ANIMATION)
        {
            return;
        }

        if (!TutorialPopupHandler.IsInputTutorial())
        {
            return;
        }

		// 잠금 상태일때는 눌려도 리턴.
		if( TutorialPopupHandler.LockInput )
		{
			return;
		}

        //when the finger or mouse is down on the canvas
        if (mouseState == MOUSE_STATE.DOWN || mouseState == MOUSE_STATE.DRAG)
        {
            //if there is some earlier input remapping, reset it
            linerenderer.ResetPointsToLine();

            linePosList.Clear();

            //create a temporary list of positions of the selected buttons
            Vector3[] positions = new Vector3[selectedPlate.Count];
            for (int i = 0; i < selectedPlate.Count; i++)
            {
                //store the button
                positions[i] = selectedPlate[i].transform.position;
            }

            linePosList.AddRange(positions);

            Vector3 mouseWorldPoint = cam.ScreenToWorldPoint(Input.mousePosition);
            linePosList.Add(new Vector3(mouseWorldPoint.x, mouseWorldPoint.y, -1));

            //display the line at the current time
            linerenderer.SetPointsToLine(linePosList, Color.white);
        }
    }

    /// <summary>
    /// Polls the board each frame until it stops animating. On CLEAR it waits for the tutorial to
    /// end and for PlayPopup to be the current popup, then logs, ends the stage and swaps to
    /// ClearPopup. Otherwise it shows any reserved praise and saves board progress for the
    /// current-progress level. The stage name is the pack name, an underscore and levelIndex + 1,
    /// so level index 0 gives "_1".
    /// </summary>
    private IEnumerator CoCheckClear()
    {
        IsStateCheck = true;
        // The board's state is written into gameState, so a board reporting ANIMATION also blocks
        // input through the usual guards.
        gameState = answerBoard.GetBoardState();
        while (gameState == GAME_STATE.ANIMATION)
        {            
            gameState = answerBoard.GetBoardState();
            yield return new WaitForEndOfFrame();
        }

        if (gameState == GAME_STATE.CLEAR)
        {
            while (TutorialPopupHandler.IsTutorial)
            {
                yield return new WaitForSeconds(0.1f);
            }
            string currentPopupName = Scene.CurrentPopup().name;
            while (!currentPopupName.Equals("PlayPopup"))
            {
                currentPopupName = Scene.CurrentPopup().name;
                yield return new WaitForSeconds(0.1f);
            }

            string stageName = string.Format("{0}_{1}", DataContainer<Root>.Data.packs[curLevel.packIndex].name, curLevel.levelIndex + 1);
            DWATTHelper.logEvent("LEVEL_CLEAR_DATA", stageName, specialCollectCount, curLevel.record.extraWords.Count);
            PlaySceneHandler.EndStageEvent(true, 1);
                        
            PlaySceneHandler.PopupCloseWithAnimationAndShow("PlayPopup", "ClearPopup", curLevel);
        }
        else
        {            
            praiseHandler.Show();
            if (this.curLevel.packIndex == DataContainer<Root>.Data.gameData.record.currentPackIndex && 
                this.curLevel.levelIndex == DataContainer<Root>.Data.gameData.record.currentLevelIndex)
            {
                answerBoard.SaveLevel();
            }            
        }
        IsStateCheck = false;
        yield return null;
    }

    bool CheckClear()
    {
        bool isClear = answerBoard.IsFinish();
        if (isClear)
        {
            BMPool.Abandon(answerBoard.gameObject);
            for (int i = 0; i < letterPlateList.Count; ++i)
            {
                BMPool.Abandon(letterPlateList[i].gameObject);
            }
        }
        return isClear;
    }

    /// <summary>
    /// Grades inputPlate.text. During a tutorial, a rejected action fails at once without
    /// consulting the answer board. MULTIPLYRIGHT and EXTRAWORD give feedback but return false, so
    /// no clear check follows them.
    /// </summary>
    bool CheckWords()
    {
        if (TutorialPopupHandler.IsTutorial)
        {
            bool ret = TutorialPopupHandler.OnActionCheck(inputPlate.text);
            if (ret == false)
            {
                linerenderer.WrongLine();
                inputBoard.Wrong();
                return false;
            }
        }

        bool isRight = false;
        AnswerBoard.CHECK_WORD checkResult = answerBoard.CheckWord(inputPlate.text);
        if (checkResult == AnswerBoard.CHECK_WORD.MULTIPLYRIGHT)
        {
            BMSoundHelper.Play("multiple");
            linerenderer.MultiplyRight();
            inputBoard.MultiplyRight();
        }
        else if (checkResult == AnswerBoard.CHECK_WORD.WORD)
        {
            ++continuousRight;
            // Praise is reserved on the first right word after 5 or more wrong words in a row, or
            // on every third right word in a row: right, right, right reserves on the third and
            // restarts the count at 0. The wrong-streak branch leaves continuousRight running.
            if( continuousWrong >= 5 )
            {
                praiseHandler.ReserveShow();
            }
            else if( continuousRight >= 3 )
            {
                praiseHandler.ReserveShow();
                continuousRight = 0;
            }
            // Any plain right word ends the wrong streak.
            continuousWrong = 0;
            linerenderer.RightLine();
            inputBoard.Right();

            isRight = true;
        }
        else if (checkResult == AnswerBoard.CHECK_WORD.BONUS)
        {
            BMSoundHelper.Play("bonusfind");
            praiseHandler.ReserveShow();

            linerenderer.RightLine();
            inputBoard.Right();
            isRight = true;
        }
        else if (checkResult == AnswerBoard.CHECK_WORD.EXTRAWORD)
        {
            linerenderer.ExtraLine();
            inputBoard.Extra();
            
            // The level context is saved first, then the global jar counter is incremented and
            // saved.
            curLevel.SaveContext();
            DataContainer<Root>.Data.gameData.record.totalCookieJarCount++;
            DataContainer<Root>.Data.gameData.SaveContext();

            // The cookie-jar tutorial appears only for the first jar word ever, in a level that
            // has a jar, and only once per device through the PlayerPrefs key; there the alarm
            // runs after the popup closes. Every other case alarms at once.
            if( cookieJarHandler.HasCookieJar && DataContainer<Root>.Data.gameData.record.totalCookieJarCount == 1 )
            {
                // 첫 번째 획득시 쿠키통열기 튜토리얼 추가.                            
                if( PlayerPrefs.HasKey( "cookijar" ) == false )
                {
                    PlayerPrefs.SetInt( "cookijar", 1 );

                        object[] parms = { "cookijar", answerBoard.AnswerWordList, letterPlateList};
                        Scene.ShowPopup("TutorialPopup", parms, delegate(object data)
                              {
                                  cookieJarHandler.AlarmCookieJar();
                              }
                        );
                }
                else
                {
                    cookieJarHandler.AlarmCookieJar();
                }                
            }
            else
            {
                cookieJarHandler.AlarmCookieJar();
            }
        }
        else
        {
            BMSoundHelper.Play("wrong");

            ++continuousWrong;
            // A wrong word breaks the right streak.
            continuousRight = 0;
            
            linerenderer.WrongLine();
            inputBoard.Wrong();
        }

        return isRight;
    }
    
    /// <summary>
    /// Handler for the board's OnUpdateSpecialCount; it plays a sound and adds the reported count.
    /// </summary>
    void UpdateSpecialWordCount(int _count)
    {
        BMSoundHelper.Play("flycatch");
        specialCollectCount += _count;
    }

    /// <summary>
    /// Toggles data in the selection, then rebuilds the line, the input board and inputPlate.text
    /// from the whole selection, joining each plate's Word in selection order.
    /// </summary>
    void UpdateInputWords(LetterPlate data)
    {
        if (selectedPlate.Contains(data))
        {
            data.ScaleDown();
            selectedPlate.Remove(data);
        }
        else
        {
            data.ScaleUp();
            selectedPlate.Add(data);
        }
        BMSoundHelper.Play("letterselect");

        //if there is some earlier input remapping, reset it
        linerenderer.ResetPointsToLine();

        inputBoard.Reset();

        linePosList.Clear();
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        for (int i = 0; i < selectedPlate.Count; ++i)
        {
            stringBuilder.Append(selectedPlate[i].Word);
            linePosList.Add(selectedPlate[i].transform.position);            
        }

        linerenderer.SetPointsToLine(linePosList, Color.white);

        inputBoard.SetWord(stringBuilder.ToString());

        inputPlate.text = stringBuilder.ToString();
    }

    /// <summary>
    /// Right plates bounce; on a wrong word they shrink back, since the selection is cleared right
    /// after.
    /// </summary>
    void SelectedLetterPlateAnimation( bool _isRight )
    {
        if (selectedPlate != null)
        {
            for( int i=0; i<selectedPlate.Count; ++i )
            {
                if( _isRight )
                {
                    selectedPlate[i].BounceAnimation();
                }
                else
                {
                    selectedPlate[i].ScaleDown();
                }
            }
        }
    }

    /// <summary>
    /// Takes one pooled plate per letter and places plate i at i * 360 / n degrees, so 6 letters
    /// sit 60 degrees apart. The plate board is then scaled to allow for the banner.
    /// </summary>
    void CreateLetterPlate()
    {
        char[] word = curLevel.spellings;
        letterPlateList.Clear();
        
        PlateWidth = PlateHeight = (int)(word.Length * 0.5f);

        GameObject go = null;
        LetterPlate letterPlate = null;
        
        float deltaAngle = 360.0f/word.Length;
        
        float distance = 2.4f;

        for (int i = 0; i < word.Length; ++i)
        {
            int tx = i % PlateWidth;
            int ty = i / PlateHeight;

            go = BMPool.GetItem("LetterPlate", LetterPlateBoard);
            if (go != null)
            {
                letterPlate = go.GetComponent<LetterPlate>();
            }

            if (letterPlate != null)
            {                
                letterPlate.SetInfo(word[i].ToString());
                float angle = deltaAngle * i;
                letterPlate.SetPosition(angle);
            }

            letterPlateList.Add(letterPlate);
        }

        // When banner ads are shown, the plate board is shrunk by the share of the camera
        // half-height left after the banner, times a constant, and capped at 1 so it never grows.
        // Without ads the scale is 1.
        if (PriveLio.Store.UncleBill.IsRich == false)
        {
            float adBanner = AdManagerV3.GetBannerHeightInPixel();
            float bannerWorldHeight = BMTool.ConvertPixelToWorldLength(cam, adBanner);

            tk2dCamera tkcam = this.cam.GetComponent<tk2dCamera>();
            // If the camera inherits a config, its screen extents are used instead.
            if (tkcam.InheritConfig != null)
            {
                tkcam = tkcam.InheritConfig;
            }
            Rect camExtent = tkcam.ScreenExtents;
            float camHeight = camExtent.height * 0.5f;
            float adjustableWorldHeight = camHeight - bannerWorldHeight;
            float ratio = adjustableWorldHeight / camHeight;

            ratio *= 1.1181103f;
            ratio = ratio > 1 ? 1 : ratio;

            LetterPlateBoard.localScale = Vector3.one * ratio;
        }
        else
        {
            LetterPlateBoard.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Any existing board is unsubscribed and returned to the pool before a new one is taken.
    /// </summary>
    void CreateAnswerBoard()
    {
        if (answerBoard != null)
        {
            answerBoard.OnUpdateSpecialCount -= UpdateSpecialWordCount;
            BMPool.Abandon(answerBoard.gameObject);
            answerBoard = null;
        }

        GameObject go = null;
        AnswerBoard board = null;

        go = BMPool.GetItem("AnswerBoard", answerBoards);
        if (go != null)
        {
            board = go.GetComponent<AnswerBoard>();
            // The pooled board is reset to the parent origin, unit scale and no rotation before it
            // is measured.
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.transform.eulerAngles = Vector3.zero;
        }

        if (board != null)
        {
            board.SetInfo(curLevel);
            board.OnUpdateSpecialCount += UpdateSpecialWordCount;
        }

        // Scales the board to fit inside bgPan on both axes at 85%. A 10x8 background and a 5x5
        // board give ratios of 2 and 1.6; the smaller, 1.6, times 0.85 gives 1.36.
        Bounds b = Scene.GetBound(go);

        float ratio = 0f;
        float ratio1 = (bgPan.GetBounds().size.x / b.size.x);
        float ratio2 = (bgPan.GetBounds().size.y / b.size.y);
        ratio = ratio1 > ratio2 ? ratio2 : ratio1;
        ratio *= 0.85f;
        go.transform.localScale = Vector3.one * ratio;
        answerBoard = board;
    }

    /// <summary>
    /// Asks Vocabulary for every ordered pair of letters, a letter paired with itself included:
    /// spelling "ab" loads "aa", "ab", "ba" and "bb", and n letters make n * n calls.
    /// </summary>
    void CreateExtraWords()
    {
        char[] word = curLevel.spellings;
        for(int i=0; i<word.Length; ++i)
        {
            for(int j=0; j<word.Length; ++j)
            {
                string extra = string.Format("{0}{1}", word[i], word[j]);
                SingletonMonoBehaviour<Vocabulary>.Instance.LoadVocabulary(extra);
            }
        }
    }    
    #endregion
}
