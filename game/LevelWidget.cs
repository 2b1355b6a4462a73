/*
 * Shows one level tile in a level list. It compares the level's pack and level index with the
 * saved progress record to show the tile as solved, playable or locked, and it lays out pooled
 * spelling words around the tile. A tap on the tile starts the play screen. Spelling widgets are
 * taken from the pool in SetInfo, and Release returns them and empties the list. The click guard
 * and the popup animation handler are static, so every tile shares them.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using PriveLio;

using TMPro;


public class LevelWidget : BMRecycler
{
    #region private

    [SerializeField] private GameObject solved;
    [SerializeField] private GameObject play;
    [SerializeField] private GameObject locked;

    [SerializeField] private TextMeshPro text;

    [SerializeField] private Transform words;

    [SerializeField] private Renderer bg_renderer;

    private Data.Level levelData = null;

    /// <summary>
    /// Shared by all tiles. The first tile to wake takes it from whichever popup is current at that
    /// moment, and later tiles reuse it.
    /// </summary>
    private static IPopupAnimation ani;

    private bool isLocked;

    /// <summary>
    /// This is updated only by CheckViewOnCamera, so it reflects the last check rather than the
    /// current frame.
    /// </summary>
    private bool isCameraVisible = false;

    public bool IsCameraVisible
    {
        get
        {
            return isCameraVisible;
        }
    }

    private Transform myTransform = null;

    /// <summary>
    /// The spelling widgets currently placed on this tile, kept so that Release and ChangeTheme can
    /// reach them.
    /// </summary>
    List<LevelWord> wordList = new List<LevelWord>();


    tk2dUIScaleUpDown scaleUpDown = null;

    #endregion

    // -- end private
    void Awake()
    {
        if (ani == null)
        {
            ani = Scene.CurrentPopup().GetComponent<LevelPopupHandler>();
        }

        if(scaleUpDown == null)
        {
            scaleUpDown = gameObject.GetComponent<tk2dUIScaleUpDown>();
        }

        myTransform = transform;
    }

    /// <summary>
    /// Sets the info.
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="_data">Data.</param>
    public void SetInfo(int index, Data.Level _data)
    {
        // 현재 데이터 갱신
        levelData = _data;

        // Reset because the same tile is reused for other levels. This flag decides tap handling
        // and also whether press scaling is enabled at the end.
        isLocked = false;
        Color filterColor = new Color(67 / 255f, 32 / 255f, 22 / 255f);
        text.text = string.Format("Level {0}", index + 1);
        text.color = filterColor;

        // All three markers are hidden first so that exactly one is switched on by the branches
        // below.
        solved.SetActive(false);
        play.SetActive(false);
        locked.SetActive(false);

        int currentPackageIndex = DataContainer<Data.Root>.Data.gameData.record.currentPackIndex;
        int currentLevelIndex = DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex;

        // Order of progress: a level in an earlier pack than the record is solved, a level in a
        // later pack is locked, and within the current pack the level index decides. Example: with
        // the record at pack 2, level 5, a level in pack 1 is solved, pack 2 level 3 is solved,
        // pack 2 level 5 is playable, and pack 2 level 6 or anything in pack 3 is locked.
        if (currentPackageIndex > _data.packIndex)
        {
            solved.SetActive(true);

        }
        else if (currentPackageIndex < _data.packIndex)
        {
            // Locked tiles show the text color at half alpha.
            filterColor.a = 0.5f;
            text.color = filterColor;
            isLocked = true;
            locked.SetActive(true);
        }
        else
        {
            if (currentPackageIndex == _data.packIndex)
            {
                if (currentLevelIndex > _data.levelIndex)
                {
                    solved.SetActive(true);

                }
                else if (currentLevelIndex < _data.levelIndex)
                {
                    filterColor.a = 0.5f;
                    text.color = filterColor;

                    isLocked = true;
                    locked.SetActive(true);
                }
                else
                {
                    if (currentLevelIndex == _data.levelIndex)
                    {
                        play.SetActive(true);

                    }
                }
            }
        }


        #region 스펠링 배치
        LevelWord wordGo = null;

        // Spreads the spellings evenly over 360. For 4 spellings the offsets passed on are 0, 90,
        // 180 and 270. With no spellings the loop does not run.
        float pos_step = 360f / _data.spellings.Length;

        for (int i = 0; i < _data.spellings.Length; i++)
        {
            float posDelta = pos_step * i;

            // Pool items are parented under the words transform. A null result from the pool is
            // skipped.
            wordGo = BMPool.GetItem<LevelWord>("levelword", words);


            if (wordGo != null)
            {
                wordGo.SetWord(_data.spellings[i], posDelta );

                wordList.Add(wordGo);
            }
        }



        #endregion



        // Locked tiles get no press-scale feedback.
        scaleUpDown.enabled = !isLocked;

    }


    public void CheckViewOnCamera()
    {
        // Renderer.isVisible is true when any camera renders the background, and in the editor
        // this includes scene view cameras.
        isCameraVisible = bg_renderer.isVisible;
    }

    public void ChangeTheme()
    {
        if (wordList != null)
        {
            for (int i = 0; i < wordList.Count; i++)
            {
                wordList[i].ChangeTheme();
            }
        }
    }

    public override void Release()
    {
        for (int i = 0; i < wordList.Count; i++)
        {
            // Returns every spelling to the pool before the base class releases the tile itself.
            BMPool.Abandon(wordList[i].gameObject);
        }

        wordList.Clear();

        base.Release();
    }

    /// <summary>
    /// 터치 막는 용.
    /// </summary>
    static bool isClick = false;

    /// <summary>
    /// On the click.
    /// </summary>
    void OnClick()
    {
        // Locked tiles ignore taps. The static isClick also ignores taps on every tile while a
        // transition started from any tile is still pending.
        if (isLocked) return;

        if (isClick) return;


        BMSoundHelper.Play("btn_click", false);

        isClick = true;

        // Records PLAY as the next scene before the popups switch.
        PlaySceneHandler.PostScene = PlaySceneHandler.SCENE.PLAY;

        if (ani != null)
        {
            // When a handler exists, its leave animation plays first, and the popups switch and
            // the click guard is freed only when the animation finishes. Without a handler, both
            // happen at once.
            ani.OnLeavePopupAnimation(
                () => {

                    isClick = false;

                    // Closes LevelPopup and opens PlayPopup, passing it this tile's level data.
                    PlaySceneHandler.PopupCloseAndShow("LevelPopup", "PlayPopup", levelData);
                }
            );
        }
        else
        {
            isClick = false;
            PlaySceneHandler.PopupCloseAndShow("LevelPopup", "PlayPopup", levelData);
        }

    }

}
