/*
 * Shows the extra words the player found and the cookie jar reward they add up to. Words arrive as
 * a list of strings through OnEnterPopup and are laid out two per pooled row in a list that opens
 * and closes with a scale tween. Jar progress is derived rather than stored: the total jar count
 * minus the goals of every reward already claimed, compared with the goal of the next reward. When
 * progress meets that goal, a claim button pays coins through a coin animation, raises the claimed
 * count and saves. Otherwise a close button and a progress text are shown.
 */
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class ExtraWordPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
    [SerializeField] Camera cam;
    [SerializeField] GameObject curtain;

    [SerializeField] Transform listBg;
    [SerializeField] tk2dUIScrollableArea scrollableArea;
    [SerializeField] GameObject btn_claim;
    [SerializeField] GameObject btn_close;

    [SerializeField] GameObject scroll;
    [SerializeField] GameObject contents;

    [SerializeField] GameObject img_rewardCoin;
    [SerializeField] TMPro.TextMeshPro textRewardCoin;

    [SerializeField] GameObject rewardCount;
    [SerializeField] TMPro.TextMeshPro text_rewardCount;

    [SerializeField] tk2dSprite img_jack;
    [SerializeField] GameObject cookie_full;
    [SerializeField] GameObject cookie_half;

    bool isScrollOpen;
    bool isAnimation;

    /// <summary>
    /// Word goal for each successive jar reward. Past the end, CalcCookieJarRewardCount keeps using
    /// the last goal, 60.
    /// </summary>
    static int[] goalExtraWords = {
        5,
        5,
        10,
        15,
        15,
        20,20,20,20,20,
        30,30,30,
        40,40,40,40,
        50,50,50,50,
        60
    };

    /// <summary>
    /// Coin payout per claimed jar, in the same order as the goals. Indices past the end use the
    /// last value, 45.
    /// </summary>
    static int[] srewardCoins = {
        10,
        15,
        20,
        20,
        20,
        25,25,25,25,25,
        30,30,30,
        35,35,35,35,
        40,40,40,40,
        45
    };

    /// <summary>
    /// Awake points this field at the shared static array; it is a reference to that array, not a
    /// separate table.
    /// </summary>
    int[] rewardCoin;


    /// <summary>
    /// Pooled word rows from the current opening; Init returns them to the pool and clears the
    /// list.
    /// </summary>
    List<GameObject> extraWordList = new List<GameObject>();
    
    void Awake()
    {
        rewardCoin = srewardCoins;
    }

    #region IHandlerBase, IPopupWnd

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        Init();

        btn_claim.SetActive(false);
        btn_close.SetActive(false);

        isAnimation = false;

        BMSoundHelper.Play("bowwow");

        int index = 0;
        if (CanGetCookieJarReward()) {

            btn_claim.SetActive(true);

            rewardCount.SetActive(false);
            img_rewardCoin.SetActive(true);
            img_jack.spriteName = "img_jack";

            cookie_full.SetActive(true);
            cookie_half.SetActive(true);

            // The claimed count picks the payout, clamped to the last entry, so with 25 claims the
            // text shows 45.
            index = DataContainer<Data.Root>.Data.gameData.record.cookieJarRewardCount;
            if (index >= rewardCoin.Length) {
                index = (rewardCoin.Length - 1);
            }

            textRewardCoin.text = string.Format("{0}", rewardCoin[index]);
        }
        else
        {
            btn_close.SetActive(true);

            rewardCount.SetActive(true);
            img_rewardCoin.SetActive(false);

            // Progress toward the next reward. With 12 jars and 2 claims, 12 - 5 - 5 = 2, shown as
            // "2/10" against the third goal.
            int countRewardCount = DataContainer<Data.Root>.Data.gameData.record.totalCookieJarCount;

            if (DataContainer<Data.Root>.Data.gameData.record.cookieJarRewardCount > 0) {
                for (int i = 0; i < DataContainer<Data.Root>.Data.gameData.record.cookieJarRewardCount; i++) {
                    index = CalcCookieJarRewardCount(i);
                    countRewardCount -= goalExtraWords[index];
                }
            }

            cookie_full.SetActive(false);
            cookie_half.SetActive(false);

            index = CalcCookieJarRewardCount(DataContainer<Data.Root>.Data.gameData.record.cookieJarRewardCount);
            text_rewardCount.text = string.Format("{0}/{1}", countRewardCount, goalExtraWords[index]);

            img_jack.spriteName = "img_jack_full";

            // The half cookie appears only once some progress toward the next goal exists.
            if(countRewardCount > 0)
            {
                cookie_half.SetActive(true);
            }

        }

        AnimationDog();

        List<string> datas = param as List<string>;
        if (datas != null) {

            GameObject extraWordGo = null;
            ExtraWordWidget extraWord = null;

            // Even indices start a new row and fill its first text; odd indices fill the second
            // text of that row.
            for (int i = 0; i < datas.Count; i++) {
                if (i % 2 == 0) {
                    extraWordGo = BMPool.GetItem("ExtraWord", contents.transform);
                    if (extraWordGo != null) {
                        extraWord = extraWordGo.GetComponent<ExtraWordWidget>();
                        // Rows are placed by their even index, so i = 4 puts the third row at y =
                        // -2.
                        extraWordGo.transform.localPosition = new Vector3(0f, i * -0.5f, -1f);
                        extraWordGo.transform.localScale = Vector3.one;
                        extraWordGo.transform.eulerAngles = Vector3.zero;
                        extraWordList.Add(extraWordGo);
                    }

                    if (extraWord != null) {
                        extraWord.SetText1(datas[i]);
                        extraWord.SetText2(string.Empty);
                    }
                }
                else {
                    // Uses the row widget kept from the preceding even index.
                    extraWord.SetText2(datas[i]);
                }
            }

            // Two words share a row and rows sit 1 unit apart, so each word adds 0.5 to the scroll
            // length.
            scrollableArea.ContentLength = 1 * datas.Count * 0.5f;
        }

        // Applies the current open or closed state without animation, since isScrollOpen carries
        // over between openings.
        UpdateScroll();
    }

    public void OnLeavePopup()
    {
        Init();
    }

    #endregion

    /// <summary>
    /// Uses the same progress sum as the closed view in OnEnterPopup and returns true once progress
    /// reaches the next goal. With 20 jars and 2 claims, 20 - 10 = 10 meets the third goal of 10.
    /// </summary>
    public static bool CanGetCookieJarReward()
    {
        int countRewardCount = DataContainer<Data.Root>.Data.gameData.record.totalCookieJarCount;
        int index = 0;
        if (DataContainer<Data.Root>.Data.gameData.record.cookieJarRewardCount > 0) {
            for (int i = 0; i < DataContainer<Data.Root>.Data.gameData.record.cookieJarRewardCount; i++) {
                index = CalcCookieJarRewardCount(i);
                countRewardCount -= goalExtraWords[index];
            }
        }

        index = CalcCookieJarRewardCount(DataContainer<Data.Root>.Data.gameData.record.cookieJarRewardCount);

        if (countRewardCount >= goalExtraWords[index]) {
            return true;
        }

        return false;
    }

    void OnClose()
    {
        BMSoundHelper.Play("btn_click");
        Scene.ClosePopup("ExtraWordPopup");
    }

    void OnEscape()
    {
        Scene.ClosePopup("ExtraWordPopup");
    }

    void OnClaim()
    {
        if (isAnimation) {
            return;
        }

        BMSoundHelper.Play("btn_click");

        // Checked again at tap time, so the payout only starts while the jar is still full.
        if (CanGetCookieJarReward()) {
            isAnimation = true;

            Vector3 worldPos = cam.WorldToScreenPoint(img_rewardCoin.transform.position);
            PlayOverlayHandler.CoinAnimation(worldPos, delegate
            {
                // The payout is read before the claimed count goes up, so the first claim pays 10
                // and the second pays 15.
                int rewardCoinIdx = DataContainer<Data.Root>.Data.gameData.record.cookieJarRewardCount;
                if (rewardCoinIdx >= rewardCoin.Length)
                {
                    rewardCoinIdx = (rewardCoin.Length - 1);
                }
                PlayOverlayHandler.OnUpdateCoin(rewardCoin[rewardCoinIdx], "ExtraWordReward");
                DataContainer<Data.Root>.Data.gameData.record.cookieJarRewardCount++;

                DataContainer<Data.Root>.Data.gameData.SaveContext();
                Scene.ClosePopup("ExtraWordPopup");
            }, (int)PlayOverlayHandler.CoinAnimationType.ExtraWordReward);
        }
    }

    void OnHowTo()
    {
        if (isAnimation) {
            return;
        }

        BMSoundHelper.Play("btn_click");
        Scene.ShowPopup("HowToExtraWordPopup");
    }

    void OnScroll()
    {
        if (isAnimation) {
            return;
        }

        BMSoundHelper.Play("btn_click");
        AnimationScroll();
    }

    /// <summary>
    /// While the list is open, both buttons stay hidden; closed, exactly one of claim or close is
    /// shown, depending on the jar.
    /// </summary>
    void UpdateScroll()
    {
        if (isScrollOpen) {
            btn_claim.SetActive(false);
            btn_close.SetActive(false);

            listBg.localScale = Vector3.one;
            scroll.transform.localScale = Vector3.one;
            contents.SetActive(true);
        }
        else {

            btn_claim.SetActive(false);
            btn_close.SetActive(false);

            if (CanGetCookieJarReward()) {
                btn_claim.SetActive(true);
            }
            else {
                btn_close.SetActive(true);

            }


            listBg.localScale = new Vector3(1f, 0f, 1f);
            scroll.transform.localScale = Vector3.zero;
            contents.SetActive(false);
        }
    }

    void AnimationScroll()
    {
        // The id is tied to this instance, so each toggle can find a tween still running from this
        // popup's previous toggle.
        string id = string.Format("{0}scroolAni", GetInstanceID());

        // Finishing the previous tween runs its OnComplete, so buttons and contents match the
        // state it left before this toggle flips isScrollOpen.
        HOTween.Complete(id);

        Vector3 newScale;
        if (isScrollOpen) {
            newScale = new Vector3(1f, 0f, 1f);
            isScrollOpen = false;
            // Closing hides the scroll and words at once, before the background shrinks. Opening
            // shows them only in OnComplete, after the background has grown.
            scroll.transform.localScale = Vector3.zero;
            contents.SetActive(false);
        }
        else {
            newScale = Vector3.one;
            isScrollOpen = true;
            btn_claim.SetActive(false);
            btn_close.SetActive(false);
        }

        TweenParms tp = new TweenParms().Prop("localScale", newScale).Id(id).OnComplete(delegate {
            if (isScrollOpen) {
                scroll.transform.localScale = Vector3.one;
                contents.SetActive(true);
            }
            else {
                if (CanGetCookieJarReward()) {
                    btn_claim.SetActive(true);
                }
                else {
                    btn_close.SetActive(true);
                }
            }
        });

        HOTween.To(listBg, 0.5f, tp);
    }

    void AnimationDog()
    {
        // Builds a looping squash-and-stretch on the dog sprite: a 0.5 s pause, five 0.25 s scale
        // steps, then another 0.5 s pause. Killing by id first stops repeated openings from
        // stacking loops.
        string id = string.Format("{0}dogani", GetInstanceID());
        HOTween.Kill(id);

        img_jack.transform.localScale = Vector3.one;
        Sequence s = new Sequence(new SequenceParms().Id(id).Loops(-1));

        s.AppendInterval(0.5f);

        TweenParms tp = new TweenParms().Prop("localScale", new Vector3(1f, 1.02f, 1f));
        s.Append(HOTween.To(img_jack.transform, 0.25f, tp));

        tp = new TweenParms().Prop("localScale", new Vector3(1f, 0.985f, 1f));
        s.Append(HOTween.To(img_jack.transform, 0.25f, tp));

        tp = new TweenParms().Prop("localScale", new Vector3(1f, 1.01f, 1f));
        s.Append(HOTween.To(img_jack.transform, 0.25f, tp));

        tp = new TweenParms().Prop("localScale", new Vector3(1f, 0.99f, 1f));
        s.Append(HOTween.To(img_jack.transform, 0.25f, tp));

        tp = new TweenParms().Prop("localScale", Vector3.one);
        s.Append(HOTween.To(img_jack.transform, 0.25f, tp));

        s.AppendInterval(0.5f);

        s.Play();

    }

    private void Init()
    {
        if (extraWordList != null) {
            for (int i = 0; i < extraWordList.Count; i++) {
                BMPool.Abandon(extraWordList[i]);
            }
            extraWordList.Clear();
        }

        // The dog sequence loops forever (Loops(-1)), so it is killed here when the popup closes
        // or reopens.
        string id = string.Format("{0}dogani", GetInstanceID());
        HOTween.Kill(id);
    }

    /// <summary>
    /// Clamps a claim count to a valid goalExtraWords index; the table has 22 entries, so 30
    /// becomes 21.
    /// </summary>
    private static int CalcCookieJarRewardCount(int count)
    {
        int index = count;
        if (index >= goalExtraWords.Length) {
            index = (goalExtraWords.Length - 1);
        }
        return index;
    }
}
