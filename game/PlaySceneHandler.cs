/*
 * Scene handler for the play scene, plus static helpers that track scene state, switch popups,
 * choose background music and log stage events. Setting CurrentScene moves the old value into
 * PreScene and refreshes the overlay UI. StartStageEvent and EndStageEvent share the LogEvent
 * flag: each start is logged once, and an end is logged only after a start. OnEnterScene clears
 * this flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PlaySceneHandler : MonoBehaviour, IHandlerBase, IGameScene
{
	public enum SCENE
	{
		MAIN=0,
		PACKAGE,
		LEVEL,
		PLAY,
		CLEAR
	}

	static SCENE preScene;
	public static SCENE PreScene { get { return preScene; } }

	static SCENE postScene;
	public static SCENE PostScene { get { return postScene; } set { postScene = value; } }

	static SCENE currentScene;
	public static SCENE CurrentScene
	{
		get
		{
			return currentScene;
		}
		
		set
		{	
			preScene = currentScene;
			currentScene = value;
			PlayOverlayHandler.OnUpdateUI();			
		}
	}

	private const string KEY = "FIRST_PLAY";

	[SerializeField]
	private Camera cam;

	[SerializeField]
	private GameObject curtain;

	private static Dictionary<string, IPopupAnimation> popupAniCaChe = new Dictionary<string, IPopupAnimation>();

	private static bool LogEvent = false;

	public void DoDataExchange()
	{
	}
	
	public void OnEnterScene( object param )
	{
		Scene.ShowOverlay("PlayOverlay", null);
		LogEvent = false;
		//// 맨 처음단계일 때
		if (PlayerPrefs.HasKey (KEY))
		{
			Scene.ShowPopup ("MainPopup", param);
		}
		else 
		{	
			PlayerPrefs.SetInt (KEY, 1);
			Data.Level level = DataContainer<Data.Root>.Data.packs[0].levels[0];
			Scene.ShowPopup ("PlayPopup", level);
		}
	}
	
	public void OnLeaveScene()
	{		
		Scene.CloseOverlay("PlayOverlay");
	}	

	public static void PopupCloseAndShow(string closeName, string openName, object openParam = null)
	{
		Scene.ClosePopup (closeName);
		PlayOverlayHandler.ButtonLock = false;		
		Scene.ShowPopup (openName, openParam);
	}

	public static void PopupCloseWithAnimationAndShow(string closeName, string openName, object openParam)
	{
		//// CurrentPopup은 Overlay가 아닌 Popup임을 잊지 말자,,,
		IPopupAnimation animation = null;
		// Animations are cached by popup name, a null result included, so GetComponent runs once
		// per name. Without an animation, nothing is closed or opened.
		if(popupAniCaChe.ContainsKey (Scene.CurrentPopup().name) == true)
		{
			animation = popupAniCaChe[Scene.CurrentPopup().name];
		}
		else
		{
			animation = Scene.CurrentPopup().GetComponent<IPopupAnimation>();
			popupAniCaChe.Add (Scene.CurrentPopup().name, animation);
		}	
		if(animation != null)
		{
			animation.OnLeavePopupAnimation (delegate {
				Scene.ClosePopup (closeName);
				PlayOverlayHandler.ButtonLock = false;
				Scene.ShowPopup (openName, openParam);
			});
		}		
	}

	public static void PlayBGM()
	{
		string main = "bgm_lobby";		
		string sub = "bgm_play";

		// 크리스마스 에디션 
		if (PlayerPrefs.GetInt ("THEME_KEY", 0) == 0)
		{
			main = string.Format ("{0}_winter", main);
			sub = string.Format ("{0}_winter", sub);
		}

		if (CurrentScene == SCENE.MAIN || CurrentScene == SCENE.PACKAGE || CurrentScene == SCENE.LEVEL)
		{
			if (false == BMSoundHelper.IsPlaying(main))
			{
				BMSoundHelper.StopBGM(0, false, 0.5f);
				BMSoundHelper.PlayBGM(main, 0, true);
			}
		}
		else
		{
			if (false == BMSoundHelper.IsPlaying(sub))
			{
				BMSoundHelper.StopBGM(0, false, 0.5f);

				// 크리스마스 에디션
				if (sub.Contains ("winter"))
				{
					BMSoundHelper.PlayBGM(sub, 0, false);
				}
				else
				{
					BMSoundHelper.PlayBGM(sub, 0, true);
				}
			}
		}
	}

	public static void StartStageEvent(Data.Level level)
	{
		if (LogEvent)
		{
			return;
		}

		LogEvent = true;

		string lvl = string.Empty;
		int packIndex = level.packIndex;
		int levelIndex = level.levelIndex;

		// Builds a label such as 01_<pack name>_03 for pack index 0 and level index 2: both
		// indices are shown one-based and zero-padded to two digits.
		lvl = string.Format ("{0:D2}_{1}_{2:D2}", packIndex + 1, DataContainer<Data.Root>.Data.packs[packIndex].name, levelIndex + 1);
		DWATTHelper.startStageEvent (lvl);
	}

	public static void EndStageEvent(bool state, int starCount = -1)
	{
		if (LogEvent == false)
		{
			return;
		}

		LogEvent = false;
		DWATTHelper.endStageEvent (state, starCount);
	}

}
