/*
 * Drives the settings popup. OnEnterPopup takes the name of the popup that opened it, shows the
 * play group of settings objects when that name is "PlayPopup" and the other group otherwise, and
 * sets the SFX, BGM and notification toggles from their stored values. The button handlers flip
 * those values, close this popup or open other popups. The Home and Quit handlers pass the stored
 * caller name to ClosePopup. OnLeavePopup clears that name, so Home and Quit rely on OnEnterPopup
 * having run first.
 */
using PriveLio;
using UnityEngine;

public class SettingPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	/// <summary>
	/// PlayerPrefs key for the notification switch. A value of 1 means on and 0 means off, and a
	/// missing key reads as 1, so notifications start enabled.
	/// </summary>
	public const string NOTI_SET = "NOTI_SET";
	[SerializeField]
	private Camera cam = null;
	[SerializeField]
	private GameObject curtain;
	[SerializeField]
	tk2dUIToggleButton[] sound;
	[SerializeField]
	tk2dUIToggleButton[] bgm;
	[SerializeField]
	tk2dUIToggleButton[] noti;
	[SerializeField]
	GameObject[] playSettings;
	[SerializeField]
	GameObject[] otherSettings;
	[SerializeField]
	RenderTextureCamera renderTextureCamera = null;
	[SerializeField]
	GameObject[] themeNewBadge;

	private string currentPopupName;



	public void DoDataExchange()
	{
	}

	public void OnEnterPopup (object param)
	{
		// The param must be a string. Otherwise it becomes null here, and the Equals call below
		// would throw.
		this.currentPopupName = param as string;

		// Both groups are hidden first, so only the group switched on below is visible, whatever
		// an earlier opening showed.
		for (int i = 0; i < this.playSettings.Length; i++) {
			this.playSettings [i].SetActive (false);
		}
		for (int i = 0; i < this.otherSettings.Length; i++) {
			this.otherSettings [i].SetActive (false);
		}

		if (this.currentPopupName.Equals ("PlayPopup")) {
			for (int i = 0; i < this.playSettings.Length; i++) {
				this.playSettings [i].SetActive (true);
			}
		} else {
			for (int i = 0; i < this.otherSettings.Length; i++) {
				this.otherSettings [i].SetActive (true);
			}
		}

		for (int i = 0; i < this.sound.Length; i++) {
			this.sound [i].IsOn = BMSoundHelper.EnableSFX;
		}

		for (int i = 0; i < this.bgm.Length; i++) {
			this.bgm [i].IsOn = BMSoundHelper.EnableBGM;
		}
			
		int isNotiSet = PlayerPrefs.GetInt (NOTI_SET, 1);
		for (int i = 0; i < this.noti.Length; i++) {
			this.noti [i].IsOn = isNotiSet == 1 ? true : false;
		}

		for (int i = 0; i < this.themeNewBadge.Length; i++) {
			// The new badge shows until the OPEN_THEME key exists. ThemePopupHandler writes that
			// key when the theme popup is entered.
			themeNewBadge [i].SetActive (!PlayerPrefs.HasKey ("OPEN_THEME"));

		}
	}

	public void OnLeavePopup ()
	{
		this.currentPopupName = string.Empty;
	}

	void OnSound()
	{
		BMSoundHelper.EnableSFX = !BMSoundHelper.EnableSFX;
		BMSoundHelper.Play ("btn_click");
	}

	void OnBGM()
	{
		BMSoundHelper.EnableBGM = !BMSoundHelper.EnableBGM;
		BMSoundHelper.Play ("btn_click");

		if (BMSoundHelper.EnableBGM == true) {
			// Music is restarted only when it is switched back on.
			PlaySceneHandler.PlayBGM ();
		}
	}

	void OnNoti()
	{
		// Flips the stored flag: 1 (or a missing key) becomes 0, and any other value becomes 1.
		// Save writes it out before pushes are rescheduled.
		int isNotiSet = PlayerPrefs.GetInt (NOTI_SET, 1);
		PlayerPrefs.SetInt (NOTI_SET, isNotiSet == 1 ? 0 : 1);
		PlayerPrefs.Save ();

		BMSoundHelper.Play ("btn_click");

		// The value is read again after saving, so the branch follows the value just written.
		// Turning on registers the daily push; turning off logs the current pack's name and
		// removes all pushes.
		if (PlayerPrefs.GetInt (NOTI_SET, 1) == 1) {
			LocalPushNotification.RegisterDailyPush ();
		} else {
			
			DWATTHelper.logEvent ("NOTI_OFF", new object[]{ DataContainer<Data.Root>.Data.packs [DataContainer<Data.Root>.Data.gameData.record.currentPackIndex].name });

			LocalPushNotification.RemoveAllPush ();
		}
	}

	void OnHome()
	{
		// The first element names the action and the second names the popup that opened settings,
		// for example {"HOME", "PlayPopup"}.
		object[] param = new object[]
		{
			"HOME",
			currentPopupName
		};

		Scene.ClosePopup("SettingPopup", param);
		BMSoundHelper.Play ("btn_click");
	}
	
	void OnClose()
	{
		BMSoundHelper.Play ("btn_click");
		Scene.ClosePopup("SettingPopup");
	}

	void OnQuit()
	{
		BMSoundHelper.Play ("btn_click");

		object[] param = new object[]
		{
			"QUIT",
			currentPopupName
		};

		Scene.ClosePopup("SettingPopup", param);
	}

	void OnTheme()
	{
		BMSoundHelper.Play ("btn_click");

		for (int i = 0; i < this.themeNewBadge.Length; i++) {
			// The badges hide at once here. On later openings they stay hidden because the theme
			// popup stores OPEN_THEME.
			themeNewBadge [i].SetActive (false);
		}

		Scene.ShowPopup ("ThemePopup");
	}

	void OnRate()
	{
		BMSoundHelper.Play ("btn_click");

		PriveLio.Store.UncleBill.OpenStore ();
	}

	void OnHowToPlay()
	{
		BMSoundHelper.Play ("btn_click");
		Scene.ShowPopup ("HowToPlayMenuPopup");
	}

	void OnAskFriends()
	{
		BMSoundHelper.Play ("btn_click");


		// The capture is 400 pixels high and its width follows the camera aspect. For example,
		// aspect 0.5625 gives a width of 225.
		renderTextureCamera.height = 400;
		renderTextureCamera.width = (int)(400 * cam.aspect);

		var shareTexture2D = renderTextureCamera.BuildTexture2D();

		// If the render fails, no share sheet is shown.
		if (shareTexture2D == null)
			return;

		// 이미지에 alpha 값이 있는 경우 페이스북에서 share 오류. 그래서 변환.
		BMTool.ConvertToNonTransparent (shareTexture2D);

		string title = "Check my word cookies!";
		string description = "#WordcookiesCross";
		NativeInterface.ShowShare(title, description, shareTexture2D, OnCloseShare);
	}

	void OnCloseShare(bool result)
	{
	}

	void OnEscape()
	{
		Scene.ClosePopup("SettingPopup");
	}
}
