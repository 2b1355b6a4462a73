/*
 * Rating popup with three views (rate, feedback and thanks), each a group of objects that UpdateUI
 * switches on after hiding everything. A rating of four or more stars opens the store and moves to
 * thanks, and a lower rating moves to feedback. Claiming from thanks plays a coin animation, then
 * grants 100 coins, sets OPEN_RATE and closes. The popup parameter picks the starting view and,
 * when it is "APPLE" or "PUMPKIN", serves as the event name prefix.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Context;
using PriveLio.Store;

public class RatePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
  [SerializeField]
  Camera cam;
  [SerializeField]
  GameObject curtain;

  [SerializeField]
  GameObject[] rate;
  [SerializeField]
  GameObject[] feedback;
  [SerializeField]
  GameObject[] thanks;
  [SerializeField]
  tk2dSprite[] stars;
  [SerializeField]
  Transform aniStartPos;

  public static readonly string OPEN_RATE = "OPEN_RATE";

  /// <summary>
  /// Reset by CloseAll on every view change, so each return to the rate view starts at zero stars.
  /// </summary>
  int starCount = 0;

  enum STATE {
    RATE,
    FEEDBACK,
    THANKS
  };

  STATE curState = STATE.RATE;

  string data;

  public void DoDataExchange () { }

  public void OnEnterPopup (object param)
  {
    // "thanks" opens straight on the thanks view; null or any other string starts on the rate
    // view.
    data = param as string;

    if (string.IsNullOrEmpty (data)) {
      UpdateUI (STATE.RATE);
    } 
    else if (data.Equals ("thanks")) {
      UpdateUI (STATE.THANKS);
    }
    else {
      UpdateUI (STATE.RATE);
    }
  }

  public void OnLeavePopup ()
  {

  }

  void UpdateUI(STATE _state)
  {
    curState = _state;
    // CloseAll also hides all stars and zeroes starCount before the chosen group is shown.
    CloseAll ();

    GameObject[] rateActive = null;

    if (_state == STATE.RATE) {
      rateActive = rate;
    }
    else if (_state == STATE.FEEDBACK) {
      rateActive = feedback;
    }
    else if (_state == STATE.THANKS) {
      rateActive = thanks;
    }
    else {
      rateActive = rate;
    }

    for (int i = 0 ; i < rateActive.Length ; i ++) {
      rateActive [i].SetActive (true);
    }
  }

  void CloseAll()
  {
    for (int i = 0 ; i < rate.Length ; i ++) {
      rate [i].SetActive (false);
    }
    for (int i = 0 ; i < feedback.Length ; i ++) {
      feedback [i].SetActive (false);
    }
    for (int i = 0 ; i < thanks.Length ; i ++) {
      thanks [i].SetActive (false);
    }
    for (int i = 0 ; i < stars.Length ; i ++) {
      stars [i].gameObject.SetActive (false);
    }

    starCount = 0;
  }

  void OnClose()
  {
    BMSoundHelper.Play ("btn_click", false, 1.0f);
    // Closing from the rate view moves to feedback instead of closing the popup.
    if (curState == STATE.RATE) {
      UpdateUI (STATE.FEEDBACK);
    }
    else {
      Scene.ClosePopup ("RatePopup");
    }
  }

  void OnEscape()
  {
    if (curState == STATE.RATE) {
      UpdateUI (STATE.FEEDBACK);
    }
    else if (curState == STATE.THANKS) {
      Vector3 sp = cam.WorldToScreenPoint (aniStartPos.position);
      PlayOverlayHandler.CoinAnimation (sp, () => {
        PlayerPrefs.SetInt (OPEN_RATE, 1);
        PlayOverlayHandler.OnUpdateCoin (100, "RateReward");
        Scene.ClosePopup ("RatePopup");
      }, 3);
    }
    else {
      Scene.ClosePopup ("RatePopup");
    }
  }

  void OnStars(tk2dUIItem _item)
  {
    BMSoundHelper.Play ("btn_click", false, 1.0f);
    for (int i = 0 ; i < stars.Length ; i ++) {
      stars [i].gameObject.SetActive (false);
    }

    // The star count comes from the pressed item's object name, which must be a number no larger
    // than stars.Length. A name of "3" lights stars 0 to 2.
    starCount = int.Parse (_item.name);

    for (int i = 0 ; i < starCount ; i ++) {
      stars [i].gameObject.SetActive (true);
    }
  }

  void OnRate ()
  {
    BMSoundHelper.Play ("btn_click", false, 1.0f);
    // Four or more stars count as positive. The event is logged only for the two named parameter
    // values.
    if (starCount >= 4) {
      // To store
      UncleBill.OpenStore (null, true);

      if (!string.IsNullOrEmpty (data)) {
        if (data.Equals("APPLE") || data.Equals("PUMPKIN")) {
          DWATTHelper.logEvent (string.Format ("{0}_RATE_POSITIVE", data), 1);
        }
      }

      UpdateUI (STATE.THANKS);
    }
    else {
      if (!string.IsNullOrEmpty (data)) {
        if (data.Equals("APPLE") || data.Equals("PUMPKIN")) {
          DWATTHelper.logEvent (string.Format ("{0}_RATE_NEGATIVE", data), 1);
        }
      }

      UpdateUI (STATE.FEEDBACK);
    }
  }

  void OnNothanks()
  {
    BMSoundHelper.Play ("btn_click", false, 1.0f);
    Scene.ClosePopup ("RatePopup");

    // Closes first, then saves the NOTHANKS flag at once.
    PlayerPrefs.SetInt ("NOTHANKS", 1);
    PlayerPrefs.Save ();
  }

  void OnSendFeedback()
  {
    BMSoundHelper.Play ("btn_click", false, 1.0f);
    string ADID = Profile.ADID;
    string version = NativeInterface.GetBundleVersion ();
    string os = Application.platform.ToString ();
    string appid = BMPlatform.appID.Replace (" ", string.Empty);
    // The support link carries the ad ID, the app ID with spaces removed, the bundle version and
    // the platform name.
    string url = string.Format("http://help.example/new/?adid={0}&appid={1}&app_version={2}&os={3}", ADID, appid, version, os);

    // The recover point is set before the browser opens.
    Platform.SetRecoverPoint ("support");

    Application.OpenURL (url);
    UpdateUI (STATE.THANKS);
  }

  void OnClaim ()
  {
    BMSoundHelper.Play ("btn_click", false, 1.0f);
    Vector3 sp = cam.WorldToScreenPoint (aniStartPos.position);
    // The coin animation starts from aniStartPos projected to screen space. The reward, the
    // OPEN_RATE flag and the close happen only in its completion callback.
    PlayOverlayHandler.CoinAnimation (sp, () => {
      PlayerPrefs.SetInt (OPEN_RATE, 1);
      PlayOverlayHandler.OnUpdateCoin (100, "RateReward");
      Scene.ClosePopup ("RatePopup");
    }, 3);
  }
}
