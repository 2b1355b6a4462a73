/*
 * Runs a minimal update-notice popup. Escape and every button close it; the buttons also play a
 * click and escape does not.
 */
using PriveLio;
using UnityEngine;

public class UpdatePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
    [SerializeField]
    private Camera cam = null;
    [SerializeField]
    private GameObject curtain;

	/// <summary>
	/// Public static fields that other code can read or change; this class never reads them.
	/// </summary>
	public static string UPDATE_KEY = "UPDATE_KEY";
	public static int UpdateNum = 1;

    public void DoDataExchange()
    {
    }

    public void OnEnterPopup (object param)
    {
    }

    public void OnLeavePopup ()
    {

    }

    private void OnEscape()
    {
        Scene.ClosePopup ("UpdatePopup");
    }

    private void OnClose()
    {
        BMSoundHelper.Play ("btn_click");
        Scene.ClosePopup ("UpdatePopup");
    }

    private void OnOK()
    {
        BMSoundHelper.Play ("btn_click");
        Scene.ClosePopup ("UpdatePopup");
    }
}
