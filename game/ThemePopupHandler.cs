/*
 * Shows the theme picker. Entering stores OPEN_THEME, which hides the settings badge, refreshes
 * the overlay and selects the toggle for the current theme. ChangeTheme applies the index the
 * toggle group selects.
 */
using PriveLio;
using UnityEngine;

public class ThemePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
    [SerializeField]
    private Camera cam = null;
    [SerializeField]
    private GameObject curtain;
	[SerializeField]
	private tk2dUIToggleButtonGroup toggleGroup;



    public void DoDataExchange()
    {
    }

    public void OnEnterPopup (object param)
    {
		PlayerPrefs.SetInt ("OPEN_THEME", 1);
		PlayOverlayHandler.OnUpdateUI();
		toggleGroup.SelectedIndex = ThemeHandler.Instance.GetThemeIndex ();
    }

    public void OnLeavePopup ()
    {

    }

    private void OnEscape()
    {
        Scene.ClosePopup ("ThemePopup");
    }

    private void OnClose()
    {
        BMSoundHelper.Play ("btn_click");
        Scene.ClosePopup ("ThemePopup");
    }

	void ChangeTheme(tk2dUIToggleButtonGroup item)
	{
		// The toggle index is used directly as the theme index.
		ThemeHandler.Instance.SetTheme (item.SelectedIndex);
	}
}
