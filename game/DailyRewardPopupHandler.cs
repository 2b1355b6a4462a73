/*
 * Runs a seven-day login reward popup whose progress is kept in PlayerPrefs as the date of the
 * last claim and a count of claims. IsRewardDay must run before the popup opens, because it alone
 * loads that count into the static rewardDayCount. OnEnterPopup and the coin callback both index
 * with that value. Closing, claiming and escaping all start the same coin animation, and only its
 * callback grants coins, saves and closes the popup.
 */
using UnityEngine;

public class DailyRewardPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
    [SerializeField] Camera cam;
    [SerializeField] GameObject curtain;

    [SerializeField] GameObject[] todays;
    [SerializeField] GameObject[] checks;
    [SerializeField] tk2dSprite[] icon_coins;

    [SerializeField] Transform aniStartPos;

    /// <summary>
    /// Coin amount per day, indexed by rewardDayCount; day index 2 pays 30.
    /// </summary>
    int[] coins = new int[] { 20, 25, 30, 40, 50, 60, 70 };

    static int rewardDayCount = 0;
    /// <summary>
    /// Set by the first close, claim or escape, so further taps return early instead of starting a
    /// second coin animation and grant.
    /// </summary>
    bool isAnimation = false;

    #region IHandlerBase, IPopupWnd

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        isAnimation = false;
        // Highlights today's slot. Each earlier day gets a check mark and a coin icon at half
        // alpha.
        todays[rewardDayCount].SetActive(true);

        Color c = Color.white;
        c.a = 0.5f;

        for (int i = 0; i < rewardDayCount; i++) {
            checks[i].SetActive(true);
            icon_coins[i].color = c;
        }
    }

    public void OnLeavePopup()
    {

    }

    #endregion

    public static bool IsRewardDay()
    {
        bool result = true;

        // Days are compared as local date strings, so a claim counts once per calendar day
        // whatever the hour.
        string today = System.DateTime.Now.ToString("yyyy-MM-dd");
        string data = PlayerPrefs.GetString("REWARD_TODAY", string.Empty);

        if (today.Equals(data)) {
            result = false;
        }
        else {
            int count = PlayerPrefs.GetInt("REWARD_COUNT", 0);
            // After seven claims there are no more reward days, which also keeps rewardDayCount
            // inside the seven-entry coins array.
            if (count >= 7) {
                result = false;
            }
            else {
                rewardDayCount = count;
            }
        }

        return result;
    }

    void OnClose()
    {
        if (isAnimation) {
            return;
        }

        isAnimation = true;

        Vector3 worldPos = cam.WorldToScreenPoint(aniStartPos.position);
        PlayOverlayHandler.CoinAnimation(worldPos, delegate {

            PlayOverlayHandler.OnUpdateCoin(coins[rewardDayCount], "DailyReward");
            SaveData();
            Scene.ClosePopup("DailyRewardPopup");
        }, (int)PlayOverlayHandler.CoinAnimationType.DailyReward);
    }

    void OnClaim()
    {
        if (isAnimation) {
            return;
        }

        BMSoundHelper.Play("btn_click");

        isAnimation = true;

        Vector3 worldPos = cam.WorldToScreenPoint(aniStartPos.position);
        PlayOverlayHandler.CoinAnimation(worldPos, delegate {

            PlayOverlayHandler.OnUpdateCoin(coins[rewardDayCount], "DailyReward");
            SaveData();
            Scene.ClosePopup("DailyRewardPopup");
        }, (int)PlayOverlayHandler.CoinAnimationType.DailyReward);
    }

    void OnEscape()
    {
        if (isAnimation) {
            return;
        }

        isAnimation = true;

        Vector3 worldPos = cam.WorldToScreenPoint(aniStartPos.position);
        PlayOverlayHandler.CoinAnimation(worldPos, delegate {

            PlayOverlayHandler.OnUpdateCoin(coins[rewardDayCount], "DailyReward");
            SaveData();
            Scene.ClosePopup("DailyRewardPopup");
        }, (int)PlayOverlayHandler.CoinAnimationType.DailyReward);
    }

    void SaveData()
    {
        // The pre-increment stores the next day's index, so after claiming day 0 the saved count
        // is 1.
        PlayerPrefs.SetInt("REWARD_COUNT", ++rewardDayCount);
        PlayerPrefs.SetString("REWARD_TODAY", System.DateTime.Now.ToString("yyyy-MM-dd"));
    }
}
