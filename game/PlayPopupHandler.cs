/*
 * Opens a level. It writes the title as the pack name plus the 1-based level number, scales the
 * title to fit, has GameManager build the level and slides the shuffle and hint buttons into
 * place. Both animations work from the button positions captured in Awake: entry comes from 2
 * units below with a fade-in, and leaving returns there with a fade-out. The input handlers do
 * nothing during the tutorial or once the game state is CLEAR. Escape opens SettingPopup and acts
 * on the choice returned by its callback.
 */
using UnityEngine;
using Holoville.HOTween;
using PriveLio;
using PriveLio.Context;
using Data;
using TMPro;

public class PlayPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd, IPopupAnimation
{
  [SerializeField]
  Camera cam;
  [SerializeField]
  GameObject curtain;

  [SerializeField]
  TextMeshPro title;

  [SerializeField]
  Transform btnShuffle;
  [SerializeField]
  Transform btnHint;

  Vector3 btnShuffleOriginalPos;
  Vector3 btnHintOriginalPos;

  /// <summary>
  /// Captures the resting positions before any animation moves the buttons; every later offset is
  /// computed from these.
  /// </summary>
  void Awake ()
  {
    btnShuffleOriginalPos = btnShuffle.localPosition;
    btnHintOriginalPos = btnHint.localPosition;
  }

  public void DoDataExchange () { }

  public void OnEnterPopup (object param)
  {
    // On first run, stores the current update number under UpdatePopupHandler's key.
    if (BMPlatform.isFirstRun) {
      PlayerPrefs.SetInt (UpdatePopupHandler.UPDATE_KEY, UpdatePopupHandler.UpdateNum);
      PlayerPrefs.Save ();
    }

    PlaySceneHandler.CurrentScene = PlaySceneHandler.SCENE.PLAY;
    Data.Level data = param as Data.Level;

    title.textContainer.anchorPosition = TextContainerAnchors.Middle;
    // levelIndex is zero-based, so levelIndex 0 is shown as "Name - 1".
    title.text = string.Format ("{0} - {1}", DataContainer<Data.Root>.Data.packs [data.packIndex].name, data.levelIndex + 1);
    title.transform.localScale = Vector3.one;
    // Forces a mesh rebuild at scale 1 so the bounds measured next reflect the new text.
    title.ForceMeshUpdate ();

    float cmptXSize = 2.336471f;
    float renderXSize = title.bounds.size.magnitude;

    // Scale is the target width divided by the length of the bounds' diagonal (not only its x
    // size), clamped to 0.8–1.0. A diagonal of 2.6 gives about 0.9. A diagonal of 3.0 gives 0.78,
    // clamped to 0.8. A diagonal of 1.5 gives 1.56, clamped to 1.0.
    float calcedXScale = cmptXSize / renderXSize;
    calcedXScale = calcedXScale < 0.8f ? 0.8f : calcedXScale;
    calcedXScale = calcedXScale > 1.0f ? 1.0f : calcedXScale;

    title.transform.localScale = Vector3.one * calcedXScale;

    SingletonMonoBehaviour<GameManager>.Instance.MakeLevel (data);

    OnEnterPopupAnimation ();

    PlaySceneHandler.PlayBGM ();
  }

  public void OnLeavePopup ()
  {
    SingletonMonoBehaviour<GameManager>.Instance.LeaveGame ();
  }

  public void OnEnterPopupAnimation ()
  {
    SingletonMonoBehaviour<GameManager>.Instance.OnEnterAnimation ();

    string tweenID = string.Format ("{0}enter", GetInstanceID ());

    // Buttons are placed 2 units low and faded out instantly, then tween up over 0.5s; the hint
    // button starts 0.2s after the shuffle button.
    btnShuffle.localPosition = new Vector3 (btnShuffleOriginalPos.x, btnShuffleOriginalPos.y - 2.0f, btnShuffleOriginalPos.z);
    btnHint.localPosition = new Vector3 (btnHintOriginalPos.x, btnHintOriginalPos.y - 2.0f, btnHintOriginalPos.z);

    btnShuffle.gameObject.FadeOutRecursively (0.0f, false);
    btnHint.gameObject.FadeOutRecursively (0.0f, false);

    float duration = 1.0f;

    Sequence seq = new Sequence (new SequenceParms ().Id (tweenID));
    TweenParms parms = null;

    parms = new TweenParms ().Prop ("localPosition", btnShuffleOriginalPos);
    seq.Insert (0.0f, HOTween.To (btnShuffle, 0.5f, parms));
    seq.InsertCallback (0.0f, delegate() {
      btnShuffle.gameObject.FadeInRecursively (0.5f, 1.0f);
    });

    parms = new TweenParms ().Prop ("localPosition", btnHintOriginalPos);
    seq.Insert (0.2f, HOTween.To (btnHint, 0.5f, parms));
    seq.InsertCallback (0.2f, delegate() {
      btnHint.gameObject.FadeInRecursively (0.5f, 1.0f);
    });

    seq.Play ();
  }

  public void OnLeavePopupAnimation (System.Action _callback)
  {
    string tweenID = string.Format ("{0}enter", GetInstanceID ());
    // Finishes any running enter sequence first, so the leave tweens start from the resting
    // positions.
    HOTween.Complete (tweenID);

    SingletonMonoBehaviour<GameManager>.Instance.OnLeaveAnimation ();

    tweenID = string.Format ("{0}leave", GetInstanceID ());
    float duration = 1.0f;
    // Locks the overlay buttons for the leave; this class never unlocks them.
    PlayOverlayHandler.ButtonLock = true;

    // _callback runs only when the whole leave sequence completes, after the hint button's tween
    // ends at 0.7s.
    Sequence seq = new Sequence (new SequenceParms ().Id (tweenID).OnComplete (() => {
      if (_callback != null) {
        _callback ();
      }
    }));

    TweenParms parms = null;

    Vector3 start = new Vector3 (btnShuffleOriginalPos.x, btnShuffleOriginalPos.y - 2.0f, btnShuffleOriginalPos.z);
    parms = new TweenParms ().Prop ("localPosition", start);
    seq.Insert (0.0f, HOTween.To (btnShuffle, 0.5f, parms));
    seq.InsertCallback (0.0f, delegate() {
      btnShuffle.gameObject.FadeOutRecursively (0.5f, false);
    });

    start = new Vector3 (btnHintOriginalPos.x, btnHintOriginalPos.y - 2.0f, btnHintOriginalPos.z);
    parms = new TweenParms ().Prop ("localPosition", start);
    seq.Insert (0.2f, HOTween.To (btnHint, 0.5f, parms));
    seq.InsertCallback (0.2f, delegate() {
      btnHint.gameObject.FadeOutRecursively (0.5f, false);
    });


    seq.Play ();
  }

  void OnShuffle ()
  {
    // Shuffle, hint, cookie jar and escape all share this guard: no action during the tutorial or
    // after the level is cleared.
    if (TutorialPopupHandler.IsTutorial) {
      return;
    }

    if (SingletonMonoBehaviour<GameManager>.Instance.GameState == GameManager.GAME_STATE.CLEAR) {
      return;
    }

    SingletonMonoBehaviour<GameManager>.Instance.ShuffleSpellings ();
  }

  void OnHint ()
  {
    if (TutorialPopupHandler.IsTutorial) {
      return;
    }

    if (SingletonMonoBehaviour<GameManager>.Instance.GameState == GameManager.GAME_STATE.CLEAR) {
      return;
    }

    SingletonMonoBehaviour<GameManager>.Instance.HintSpelling ();
  }

  void OnCookiejar ()
  {
    if (TutorialPopupHandler.IsTutorial) {
      return;
    }

    if (SingletonMonoBehaviour<GameManager>.Instance.GameState == GameManager.GAME_STATE.CLEAR) {
      return;
    }

    BMSoundHelper.Play ("btn_click", false, 1.0f);
    SingletonMonoBehaviour<GameManager>.Instance.ShowExtraWordPopup ();
  }

  void OnCheat ()
  {
  }

  void OnEscape ()
  {
    if (TutorialPopupHandler.IsTutorial) {
      return;
    }

    if (SingletonMonoBehaviour<GameManager>.Instance.GameState == GameManager.GAME_STATE.CLEAR) {
      return;
    }

    // The current popup's name is passed in, and the callback expects an object[] of {selected
    // choice, previous popup}. "HOME" goes to MainPopup, and "QUIT" goes to LevelPopup for the
    // current level's pack. Any other choice, or an empty previous popup name, changes nothing
    // here.
    Scene.ShowPopup ("SettingPopup", Scene.CurrentPopup ().name, (data => {
      object[] param = data as object[];
      string selected = string.Empty;
      string prevPopup = string.Empty;

      if (param != null) {
        if (param [0] != null) {
          selected = param [0] as string;
        }
        if (param [1] != null) {
          prevPopup = param [1] as string;
        }

        string showPopup = string.Empty;
        object showParam = null;

        if (!string.IsNullOrEmpty (selected)) {
          if (selected.Equals ("HOME")) {
            showPopup = "MainPopup";
          }
          else if (selected.Equals ("QUIT")) {
            showPopup = "LevelPopup";
            showParam = DataContainer<Data.Root>.Data.packs [SingletonMonoBehaviour<GameManager>.Instance.CurLevel.packIndex];
          }
        } // end if

        if (!string.IsNullOrEmpty (prevPopup) && !string.IsNullOrEmpty (showPopup)) {
          PlaySceneHandler.PopupCloseWithAnimationAndShow (prevPopup, showPopup, showParam);
        }
      } // end if
    }));
  }
}
