/*
 * Shows a scrollable column of pack-bundle widgets, one per configured bundle name, taken from
 * BMPool on entry and returned to it by Init. CreatePackages stacks the widgets, saves the newest
 * fully cleared bundle, picks the bundle to scroll to and sets hasClearPackBundle.
 * OnEnterPopupAnimation then slides the widgets in. If a new clear was found, it also shows
 * PackageClearPopup and scrolls on to the next bundle. isDoneClearBundle blocks the collection,
 * back and escape handlers until that sequence ends, and isClick blocks repeat presses while the
 * leave animation runs. Scrolling is turned off during tweens and turned back on in their
 * completion callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Data;

public class PackagePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd, IPopupAnimation
{
  [SerializeField]
  Camera cam;
  [SerializeField]
  GameObject curtain;
  [SerializeField]
  tk2dUIScrollableArea scrollArea;
  [SerializeField]
  Transform contentContainer;

  /// <summary>
  /// Set by OnBack and OnEscape before the leave animation and cleared in its callback, so a second
  /// press during the slide-out is ignored.
  /// </summary>
  bool isClick = false;
  /// <summary>
  /// Bundle that holds the current pack, or the bundle count once every pack is past; when a new
  /// clear exists, the bundle just before it is treated as the one just cleared.
  /// </summary>
  int currentBundleIndex = 0;
  /// <summary>
  /// True only when CreatePackages found a cleared bundle with a higher index than the saved
  /// lastClearBundle.
  /// </summary>
  bool hasClearPackBundle = false;

  List<PackageBundleWidget> bundleWidgetList = new List<PackageBundleWidget>();

  // 보너스 팩 번들 모두 클리어시 컷씬이 출력중이면 대기시키기 위한 플래그
  bool isDoneClearBundle = true;

  public void DoDataExchange () { }

  /// <summary>
  /// Init must run before CreatePackages so the widgets from the previous visit go back to the
  /// pool. If param is not a Data.Pack, null is passed on to every widget.
  /// </summary>
  public void OnEnterPopup (object param)
  {
    scrollArea.enabled = true;
    PlaySceneHandler.CurrentScene = PlaySceneHandler.SCENE.PACKAGE;
    Init ();
    Data.Pack data = param as Data.Pack;
    CreatePackages (data);

    OnEnterPopupAnimation ();

    PlaySceneHandler.PlayBGM ();
  }

  public void OnLeavePopup ()
  {
    Init ();
  }

  public void OnEnterPopupAnimation ()
  {
    // Completing both tween IDs first snaps any running enter or leave sequence of this instance
    // to its end, so the new slide starts from settled positions. The instance ID in each tween ID
    // keeps it apart from the tweens of other popups.
    scrollArea.enabled = false;
    string tweenID = string.Format ("{0}leave", GetInstanceID ());
    HOTween.Complete (tweenID);

    tweenID = string.Format ("{0}enter", GetInstanceID ());
    HOTween.Complete (tweenID);

    float duration = 1.0f;

    Sequence seq = new Sequence (new SequenceParms ().Id (tweenID).OnComplete ((() => {
      scrollArea.enabled = true;
    })));

    TweenParms parms = null;
    int animationCount = 0;



    // enter animation
    for (int i = 0; i < bundleWidgetList.Count; i++) {
      // Each widget moves from its off-screen x (±12, set in CreatePackages) to x 0 and keeps its
      // y; all of them start together at time 0.
      parms = new TweenParms ().Prop ("localPosition", new Vector3 (0.0f, bundleWidgetList [i].transform.localPosition.y, -0.1f)).Ease (EaseType.EaseOutBack, 0.5f);
      seq.Insert (0.0f, HOTween.To (bundleWidgetList [i].transform, 0.7f, parms));

      if (currentBundleIndex - 1 < i) {
        animationCount++;
      }
    }

    // The container is jumped so the cleared bundle sits at the top. Widget y values are negative,
    // hence Abs: a bundle at y -8.5 puts the container at y 8.5.
    if (hasClearPackBundle) {
      scrollArea.enabled = false;
      float locp = bundleWidgetList [currentBundleIndex - 1].transform.localPosition.y;
      contentContainer.localPosition = new Vector3 (0.0f, Mathf.Abs (locp), 0.0f);

      // Fires at 0.8s, just after the 0.7s slide-in, unlocks the overlay buttons and shows the
      // clear popup with the bundle's name and collection position.
      seq.InsertCallback (0.8f, (() => {
        PlayOverlayHandler.ButtonLock = false;
        object[] param = new object[] {
          bundleWidgetList [currentBundleIndex - 1].BundleName,
          bundleWidgetList [currentBundleIndex - 1].CollectionPos ()
        };

        // Reveal 클리어 컷씬 출력
        Scene.ShowPopup ("PackageClearPopup", param, (_data => {
          // Reveal 클리어 컷씬에서 넘어왔을때
          bundleWidgetList [currentBundleIndex - 1].SetCollection (true);


          // When the last bundle was the one just cleared there is nothing to scroll to, so
          // scrolling and the buttons come back at once.
          if (currentBundleIndex < bundleWidgetList.Count) {
            // 현재 클리어할 팩 번들이 있다면 이동
            locp = bundleWidgetList [currentBundleIndex].transform.localPosition.y;
            // Scrolls to the next uncleared bundle after a 0.8s delay. The handlers stay blocked
            // until this scroll completes.
            HOTween.To (contentContainer, 0.7f, new TweenParms ().Prop ("localPosition", new Vector3 (0.0f, Mathf.Abs (locp), 0.0f)).Delay (0.8f)
              .OnComplete (delegate() {
                scrollArea.enabled = true;
                this.isDoneClearBundle = true;
              })
            );
          }
          else {
            scrollArea.enabled = true;
            this.isDoneClearBundle = true;
          }
        }));
      }));
    }

    seq.Play ();
  }

  public void OnLeavePopupAnimation (System.Action _callback)
  {
    StartCoroutine (CoLeavePopupAnimation (_callback));
  }

  IEnumerator CoLeavePopupAnimation (System.Action _callback)
  {
    // Scrolling is disabled for the whole slide-out; nothing in this method turns it back on.
    scrollArea.enabled = false;

    string tweenID = string.Format ("{0}enter", GetInstanceID ());
    HOTween.Complete (tweenID);

    tweenID = string.Format ("{0}leave", GetInstanceID ());
    HOTween.Complete (tweenID);

    float duration = 1.0f;

    // CheckViewOnCamera runs on each widget only after the end of the current frame, before the
    // leave tweens are built.
    yield return new WaitForEndOfFrame ();

    for (int i = 0; i < bundleWidgetList.Count; i++) {
      bundleWidgetList [i].CheckViewOnCamera ();
    }


    Sequence seq = new Sequence (new SequenceParms ().Id (tweenID).OnComplete (() => {
      if (_callback != null) {
        _callback ();
      }
    }));

    TweenParms parms = null;
    int animationCount = 0;

    // Widgets leave to the right (+12) unless the next scene comes after PLAY in enum order, in
    // which case they leave to the left. CreatePackages applies the same rule with PreScene to
    // pick the entry side.
    float posx = 12.0f;
    if (PlaySceneHandler.PostScene > PlaySceneHandler.SCENE.PLAY) {
      posx = -posx;
    }
    // leave animation
    for (int i = 0; i < bundleWidgetList.Count; i++) {
      parms = new TweenParms ().Prop ("localPosition", new Vector3 (posx, bundleWidgetList [i].transform.localPosition.y, -0.1f)).Ease (EaseType.EaseInBack, 0.5f);
      seq.Insert (0.0f, HOTween.To (bundleWidgetList [i].transform, 0.7f, parms));
    }

    seq.Play ();
  }

  /// <summary>
  /// Returns every widget to the pool and clears the list and the clear flag; currentBundleIndex is
  /// reset later by CreatePackages.
  /// </summary>
  void Init ()
  {
    for (int i = 0; i < bundleWidgetList.Count; i++) {
      BMPool.Abandon (bundleWidgetList [i].gameObject);
    }

    bundleWidgetList.Clear ();

    hasClearPackBundle = false;
  }

  void CreatePackages (Data.Pack _data)
  {
    GameObject go = null;

    PackageBundleWidget p = null;
    float posy = 0;
    int startIndex = 0;
    int endIndex = 0;

    float posx = 12.0f;
    if (PlaySceneHandler.PreScene > PlaySceneHandler.SCENE.PLAY) {
      posx = -posx;
    }

    // Bundle i covers bundlecount[i] consecutive packs as the half-open range [startIndex,
    // endIndex). With counts {10, 15}, bundle 0 gets 0..10 and bundle 1 gets 10..25.
    for (int i = 0; i < DataContainer<Data.Root>.Data.packBundle.bundlenames.Length; i++) {
      go = BMPool.GetItem ("PackageBundle", contentContainer);
      if (go != null) {
        go.transform.localPosition = new Vector3 (posx, -posy, -0.1f);
        go.transform.localScale = Vector3.one;
        go.transform.eulerAngles = Vector3.zero;

        p = go.GetComponent<PackageBundleWidget> ();
      } // end if

      if (p != null) {
        startIndex = endIndex;
        endIndex = startIndex + DataContainer<Data.Root>.Data.packBundle.bundlecount [i];
        p.SetInfo (_data, DataContainer<Data.Root>.Data.packBundle.bundlenames [i], DataContainer<Data.Root>.Data.packBundle.bundledesc [i], startIndex, endIndex);

        // A cleared bundle newer than the saved record is saved immediately and triggers the clear
        // sequence. Bundles cleared on earlier visits are marked collected at once. An uncleared
        // bundle is shown as not collected.
        if (p.IsClearBundle) {
          if (DataContainer<Data.Root>.Data.packBundle.record.lastClearBundle < i) {
            DataContainer<Data.Root>.Data.packBundle.record.lastClearBundle = i;
            DataContainer<Data.Root>.Data.packBundle.SaveContext ();

            hasClearPackBundle = true;

            {
              // 클리어 랩 애니에서 끝날때까지 버튼 못누르게
              PlayOverlayHandler.ButtonLock = true;
            }
          } // end if
          else {
            p.SetCollection (true);
          }
        } // end if
        else {
          p.SetCollection (false);
        }

        bundleWidgetList.Add (p);
      } // end if

      // The next widget goes at the container's total rendered height plus a gap of 1, so widgets
      // stack downward. The last value plus 1.5 becomes the scroll length.
      Bounds bound = Scene.GetRenderBound (contentContainer.gameObject);
      posy = bound.size.y + 1.0f;
    }

    scrollArea.ContentLength = posy + 1.5f;
    int count = 0;
    currentBundleIndex = 0;

    // 클리어 팩의 위치로 스크롤 이동
    if (DataContainer<Data.Root>.Data.gameData.record.currentPackIndex >= DataContainer<Data.Root>.Data.packs.Length) {
      currentBundleIndex = DataContainer<Data.Root>.Data.packBundle.bundlecount.Length;
    }
    else {
      for (int i = 0; i < DataContainer<Data.Root>.Data.packBundle.bundlecount.Length; i++) {
        count += DataContainer<Data.Root>.Data.packBundle.bundlecount [i];

        if (count - 1 >= DataContainer<Data.Root>.Data.gameData.record.currentPackIndex) {
          currentBundleIndex = i;
          break;
        }
      } // end for
    }

    // 클리어 애니가 없을때 팩 이동시키기
    if (!hasClearPackBundle) {
      // With no clear animation, an index past the list (all packs done) falls back to the first
      // bundle before the container jumps there.
      if (currentBundleIndex >= bundleWidgetList.Count) {
        currentBundleIndex = 0;
      }

      float locp = bundleWidgetList [currentBundleIndex].transform.localPosition.y;
      contentContainer.localPosition = new Vector3 (0.0f, Mathf.Abs (locp), 0.0f);
    }

    // Stays false while a clear sequence is pending; the clear popup's callback sets it back to
    // true.
    isDoneClearBundle = !hasClearPackBundle;
  }

  void OnCollection ()
  {
    // Unlike back and escape, this does not set isClick, so it only respects a leave animation
    // that is already running.
    if (isDoneClearBundle) {
      if (isClick) {
        return;
      }

      BMSoundHelper.Play ("btn_click", false, 1.0f);

      Scene.ShowPopup ("CollectionPopup");
    }
  }

  void OnBack ()
  {
    if (isDoneClearBundle) {
      if (isClick) {
        return;
      }

      BMSoundHelper.Play ("btn_click", false, 1.0f);
      isClick = true;

      // PostScene must be set before the leave animation, because CoLeavePopupAnimation reads it
      // to choose the exit side.
      PlaySceneHandler.PostScene = PlaySceneHandler.SCENE.MAIN;
      OnLeavePopupAnimation (() => {
        isClick = false;
        PlaySceneHandler.PopupCloseAndShow ("PackagePopup", "MainPopup");
      });
    }
  }

  /// <summary>
  /// Same as OnBack but without the click sound.
  /// </summary>
  void OnEscape ()
  {
    if (isDoneClearBundle) {
      if (isClick) {
        return;
      }

      isClick = true;

      PlaySceneHandler.PostScene = PlaySceneHandler.SCENE.MAIN;
      OnLeavePopupAnimation (() => {
        isClick = false;
        PlaySceneHandler.PopupCloseAndShow ("PackagePopup", "MainPopup");
      });
    }
  }
}
