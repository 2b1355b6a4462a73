/*
 * Menu popup whose buttons play a click sound and open either the general how-to-play popup or the
 * extra-word how-to popup. Close plays the click and closes, while escape closes without a sound.
 */
using UnityEngine;

public class HowToPlayMenuPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
    [SerializeField] Camera cam;
    [SerializeField] GameObject curtain;

    #region IHandlerBase, IPopupWnd

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {

    }

    public void OnLeavePopup()
    {

    }

    #endregion

    void OnClose()
    {
        BMSoundHelper.Play("btn_click");
        Scene.ClosePopup("HowToPlayMenuPopup");
    }

    void OnHowToPlay()
    {
        BMSoundHelper.Play("btn_click");
        Scene.ShowPopup("HowToPlayPopup");
    }

    void OnExtraWord()
    {
        BMSoundHelper.Play("btn_click");
        Scene.ShowPopup("HowToExtraWordPopup");
    }

    void OnEscape()
    {
        Scene.ClosePopup("HowToPlayMenuPopup");
    }
}
