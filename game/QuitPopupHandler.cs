/*
 * Exit confirmation titled with the name of the bundle that holds the current pack. Close, stay
 * and escape only close the popup, and quit ends the application.
 */
using UnityEngine;
using TMPro;

public class QuitPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
  [SerializeField]
  Camera cam;
  [SerializeField]
  GameObject curtain;
  [SerializeField]
  TextMeshPro title;

  public void DoDataExchange () { }

  public void OnEnterPopup (object param)
  {

    int endIndex = 0;
    string pname = string.Empty;

    // Same cumulative search as the package list: the first bundle whose running pack total passes
    // currentPackIndex supplies the name.
    for (int i = 0; i < DataContainer<Data.Root>.Data.packBundle.bundlecount.Length; i++) {
      endIndex += DataContainer<Data.Root>.Data.packBundle.bundlecount[i];

      if (endIndex - 1 >= DataContainer<Data.Root>.Data.gameData.record.currentPackIndex) {
        pname = DataContainer<Data.Root>.Data.packBundle.bundlenames[i];
        break;
      }
    } // end for

    title.text = string.Format("{0} Patissier!", pname);

  }

  public void OnLeavePopup ()
  {
  }

  void OnEscape ()
  {
    Scene.ClosePopup ("QuitPopup");
  }

  void OnClose ()
  {
    BMSoundHelper.Play ("btn_click", false, 1.0f);
    Scene.ClosePopup ("QuitPopup");
  }

  void OnStay ()
  {
    BMSoundHelper.Play ("btn_click", false, 1.0f);
    Scene.ClosePopup ("QuitPopup");
  }

  void OnQuit ()
  {
    BMSoundHelper.Play ("btn_click", false, 1.0f);
    Application.Quit ();
  }
}
