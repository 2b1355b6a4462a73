/*
 * Runs the in-game overlay. It shows the coin count scaled to fit, plays a coin-fly animation into
 * the counter, toggles a new badge, and opens the settings and store popups. Awake copies the
 * serialized references into static fields so the static methods can be called from anywhere
 * without an instance. Those methods work only after an instance has woken, and they use the
 * references of the instance that woke most recently. Button events are kept from stacking by the
 * static ButtonLock, which is cleared on entering the overlay, together with a flag on each
 * instance that marks an open popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using PriveLio;

using TMPro;

public class PlayOverlayHandler : MonoBehaviour, IHandlerBase, IUIOverlay
{
    #region public

    // 버튼 이벤트 중첩 방지
    public static bool ButtonLock { get; set; }

    // How many coins CoinAnimation flies for each reward.
    public enum CoinAnimationType { DailyReward = 5, ExtraWordReward = 3 }

    #endregion

    #region private

    [SerializeField] private Camera cam;

    // 터치 받는 곳을 막는다.
    [SerializeField] private GameObject curtain;

    // 코인
    [SerializeField]
    TextMeshPro textCoin;

    [SerializeField]
    Transform coinParent;
    [SerializeField]
    Transform coinTrans;

    [SerializeField]
    Transform coin;
    [SerializeField]
    GameObject coinGetParticle;

    [SerializeField]
    GameObject newBadge;

    /// <summary>
    /// Static copies, filled in Awake, that the static methods below use.
    /// </summary>
    static Camera sCam;

    static Transform sCoinParent;
    static Transform sCoinTrans;

    static Transform scoin;
    static GameObject scoinGetParticle;
    static TextMeshPro staticTextCoin = null;

    static GameObject sNewBadge;

    /// <summary>
    /// True while a coin animation runs. A second request made during that time is dropped.
    /// </summary>
    static bool isPlayAni = false;

    /// <summary>
    /// Set while the settings or store popup is open, and cleared by that popup's close callback.
    /// </summary>
    bool isPopupOpen = false;

    #endregion
    // -- end private

    void Awake()
    {
        staticTextCoin = textCoin;

        sCam = cam;

        sCoinParent = coinParent;
        sCoinTrans = coinTrans;

        scoin = coin;
        scoinGetParticle = coinGetParticle;

        sNewBadge = newBadge;
    }

    public void DoDataExchange()
    {

    }

    public void OnEnterUIOveray( object param)
    {
        // 터치 잠금 풀기.
        ButtonLock = false;

        textCoin.textContainer.anchorPosition = TextContainerAnchors.Middle;

        var coinCount = PriveLio.Wallet.GetItemCount("coin");

        // The "#,###" pattern writes nothing for zero, so zero is formatted plainly. For other
        // values, 12345 becomes "12,345" using the current culture's group separator.
        if (coinCount == 0)
        {
            textCoin.text = string.Format("{0}", coinCount);
        }
        else
            textCoin.text = string.Format("{0:#,###}", coinCount);

        // The scale is reset before ForceMeshUpdate so that the bounds measured next belong to the
        // text at full size.
        textCoin.transform.localScale = Vector3.one;

        textCoin.ForceMeshUpdate();

        float limitHPos = 1.238331f;
        // Shrinks long numbers to fit: scale = 1.238331 / diagonal * 1.4646984, capped at 1. A
        // bounds diagonal of 3 gives about 0.605, while a diagonal of 1 gives about 1.81, which is
        // capped to 1.
        float scale = limitHPos / textCoin.bounds.size.magnitude;
        scale *= 1.4646984f;
        scale = scale > 1 ? 1 : scale;

        textCoin.transform.localScale = Vector3.one * scale;


        // coin anim
        isPlayAni = false;

        // Clears the flag left by any unfinished coin animation and puts the counter coin back at
        // z -3, the same depth CoinAnimation restores when it is done.
        coin.localPosition = new Vector3(coin.localPosition.x,coin.localPosition.y,-3f);
    }

    public void OnLeaveUIOveray()
    {
    }


    public static void MoveCoinZ(float z = -3f)
    {
        // Only the counter coin's z changes; its x and y stay the same.
        scoin.localPosition = new Vector3(scoin.localPosition.x, scoin.localPosition.y, z);
    }


    
    /// <summary>
    /// new badge. setting 들어가면 게임 업데이트사항 있음을 알림.
    /// </summary>
    public static void OnUpdateUI()
    {

        // The badge is hidden during the play and clear scenes, and permanently once the
        // OPEN_THEME key exists in PlayerPrefs. In any other scene without that key it is shown.
        if((PlaySceneHandler.CurrentScene == PlaySceneHandler.SCENE.PLAY ||
            PlayerPrefs.HasKey("OPEN_THEME") ||
            PlaySceneHandler.CurrentScene == PlaySceneHandler.SCENE.CLEAR))
        {
            sNewBadge.SetActive(false);
        }
        else
        {
            sNewBadge.SetActive(true);
        }


    }

    /// <summary>
    /// 안에 돈 갱신.
    /// </summary>
    /// <param name="_count">Count.</param>
    /// <param name="where">Where.</param>
	public static void OnUpdateCoin(int _count, string where)
    {

        // 지갑에 돈을 갱신한다.
        if (_count > 0)
            Wallet.Gain("coin", _count, where);
        else if (_count < 0)
            Wallet.Use("coin", -_count, where);

        // A positive count is gained and a negative count is spent as its absolute value, both
        // tagged with where. A count of zero only refreshes the label, which uses the same format
        // and fit scaling as OnEnterUIOveray.
        var coinCount = PriveLio.Wallet.GetItemCount("coin");

        if (coinCount == 0)
        {
            staticTextCoin.text = string.Format("{0}", coinCount);
        }
        else
            staticTextCoin.text = string.Format("{0:#,###}", coinCount);

        staticTextCoin.transform.localScale = Vector3.one;

        staticTextCoin.ForceMeshUpdate();

        float limitHPos = 1.238331f;
        float scale = limitHPos / staticTextCoin.bounds.size.magnitude;
        scale *= 1.4646984f;
        scale = scale > 1 ? 1 : scale;

        staticTextCoin.transform.localScale = Vector3.one * scale;
    }


    /// <summary>
    /// 코인 애니메이션.
    /// </summary>
    /// <param name="startPos">Start position.</param>
    /// <param name="complete">Complete. 코인 애니가 끝나면, 복귀</param>
    public static void CoinAnimation(Vector3 startPos, Action complete = null, int count = 3)
    {

        // Only one coin animation runs at a time. Calls made while one is playing are dropped and
        // never call complete.
        if (isPlayAni) return;


        string id = string.Format("coinani");
        HOTween.Complete(id);

        // 결과 코인 파티클
        scoinGetParticle.SetActive(false);

        List<GameObject> coins = new List<GameObject>();

        // OnStart moves the counter coin to z -50, close to the flying coins' depth of -50.1, for
        // the length of the animation.
        var seq = new Sequence(new SequenceParms().Id(id).OnStart(
            () => {
                scoin.localPosition = new Vector3(scoin.localPosition.x, scoin.localPosition.y, -50f);
            }

        ).OnComplete(
            (data) => {

                // The coins list arrives as the first callback parameter. It is the same list that
                // is filled below after this sequence is built, so by the time the sequence
                // completes it holds every pooled coin.
                if(((object[])data.parms)[0] != null)
                {

                    var t_coins = ((object[])data.parms)[0] as List<GameObject>;

                    for(int i=0;i<t_coins.Count;i++)
                    {
                        BMPool.Abandon(t_coins[i]);
                    }
                }

                // After the coins are returned, this shows the pickup particle, restores the
                // counter coin to z -3, clears the flag and calls complete.
                scoinGetParticle.SetActive(true);

                scoin.localPosition = new Vector3(scoin.localPosition.x, scoin.localPosition.y, -3f);
                isPlayAni = false;
                if (complete != null)
                    complete();

            },
            coins
            )
        );

        GameObject newGo = null;

        startPos = sCam.ScreenToWorldPoint(startPos); ///대상이 ui일 경우 screen 좌표로 넘어온다.

        // Each coin follows a curve through a point one unit left of and one unit above the start,
        // ending at the counter's position.
        Vector3[] path = new[] {
                new Vector3(startPos.x - 1f, startPos.y + 1f, -50.1f),
                new Vector3(sCoinTrans.position.x, sCoinTrans.position.y, -50.1f)
            };

        for (int i = 0; i < count; i++)
        {
            newGo = BMPool.GetItem("coin", sCoinParent);

            if (newGo != null)
            {
                newGo.transform.position = new Vector3(startPos.x, startPos.y, -50.1f);
                newGo.transform.localScale = Vector3.one;
                newGo.transform.eulerAngles = Vector3.zero;

                coins.Add(newGo);

                // Coin i starts at 0.5 + 0.2 * i s and flies for 1 s. With the default count of 3,
                // the coins leave at 0.5, 0.7 and 0.9 s, and the last arrives at 1.9 s. A coin the
                // pool does not return is skipped.
                seq.Insert(i * 0.2f + 0.5f, HOTween.To(newGo.transform, 1f,
                    new TweenParms().Prop("position", new PlugVector3Path(path, EaseType.EaseOutCubic, PathType.Curved))));

            }

        }

        // The coin sound plays once, at 1.2 s, whatever the count.
        seq.InsertCallback(1.2f, () => { BMSoundHelper.Play("coin", false); });


        // Set just before Play so the guard at the top blocks overlapping calls until OnComplete
        // clears it.
        isPlayAni = true;
        seq.Play();

    }








    private void OnSetting()
    {
        // Ignored while a popup from this overlay is open, during the tutorial, while ButtonLock
        // is set, or once the play scene has reached the clear state.
        if (isPopupOpen == true) return;

        if (TutorialPopupHandler.IsTutorial == true) return;


        if (ButtonLock) return;
        if (PlaySceneHandler.CurrentScene == PlaySceneHandler.SCENE.PLAY &&
            GameManager.Instance.GameState == GameManager.GAME_STATE.CLEAR)   return;


        isPopupOpen = true;

        BMSoundHelper.Play("btn_click", false);

        // The current popup's name is passed along. The close callback receives an object array
        // holding the chosen action first and the page name second, and the page name is passed on
        // to the popup switch.
        Scene.ShowPopup("SettingPopup", Scene.CurrentPopup().name, (data) =>
        {
            isPopupOpen = false;

            var parms = data as object[];

            var action = string.Empty;
            var page = string.Empty;
            if (parms != null)
            {
                if (parms[0] != null)
                    action = parms[0] as string;

                if (parms[1] != null)
                    page = parms[1] as string;

                var show_popup = string.Empty;
                object data2 = null;
                if (!string.IsNullOrEmpty(action))
                {
                    // HOME ends the stage and goes to MainPopup. QUIT ends the stage and goes to
                    // LevelPopup for the current level's pack. Any other action leaves show_popup
                    // empty, so no popup switch happens.
                    if (action.Equals("HOME"))
                    {
                        PlaySceneHandler.EndStageEvent(false, -1);
                        show_popup = "MainPopup";
                    }
                    else if (action.Equals("QUIT"))
                    {
                        PlaySceneHandler.EndStageEvent(false, -1);
                        show_popup = "LevelPopup";
                        data2 = DataContainer<Data.Root>.Data.packs[GameManager.Instance.CurLevel.packIndex];
                    }
                }

                if (!string.IsNullOrEmpty(page) && !string.IsNullOrEmpty(show_popup))
                {
                    // Going to the level popup from the clear scene uses the plain switch; every
                    // other case uses the animated one.
                    if (show_popup.Equals("LevelPopup") && PlaySceneHandler.CurrentScene == PlaySceneHandler.SCENE.CLEAR)
                    {
                        PlaySceneHandler.PopupCloseAndShow(page, show_popup, data2);
                    }
                    else
                    {
                        PlaySceneHandler.PopupCloseWithAnimationAndShow(page, show_popup, data2);
                    }
                }
            }

        });
    }



    private void OnStore()
    {
        // Uses the same guards as OnSetting, and isPopupOpen is cleared when the store popup
        // closes.
        if (isPopupOpen == true) return;

        if (TutorialPopupHandler.IsTutorial == true) return;

        if (ButtonLock) return;
        if (PlaySceneHandler.CurrentScene == PlaySceneHandler.SCENE.PLAY &&
            GameManager.Instance.GameState == GameManager.GAME_STATE.CLEAR) return;


        isPopupOpen = true;
        BMSoundHelper.Play("btn_click", false);
        Scene.ShowPopup("StorePopup", null, (data) => { isPopupOpen = false; });
    }
}
