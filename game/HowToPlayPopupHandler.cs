/*
 * Four-page how-to-play popup with left and right arrows, working the same way as the two-page
 * extra-word guide. Opening resets to page 0 with no animation. The IScrollPage callbacks keep
 * pageIndex in step with the scroll page, and only a finished page change restyles the arrows.
 */
using UnityEngine;

public class HowToPlayPopupHandler : MonoBehaviour, IScrollPage, IHandlerBase, IPopupWnd
{
    const int PAGECOUNT = 4;

    [SerializeField] Camera cam;
    [SerializeField] GameObject curtain;

    [SerializeField] tk2dUIScrollPage scrollPage;
    [SerializeField] tk2dSprite right;
    [SerializeField] tk2dSprite left;
    [SerializeField] BoxCollider colliderRight;
    [SerializeField] BoxCollider colliderLeft;

    int pageIndex;

    #region IHandlerBase, IPopupWnd

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        scrollPage.ChangePage(0, false);
        // pageIndex is reset together with the jump, so UpdateButton sees page 0 straight away.
        pageIndex = 0;
        UpdateButton();
    }

    public void OnLeavePopup()
    {

    }

    #endregion

    #region IScrollPage

    public void OnChangedPage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex)
    {
        this.pageIndex = pageIndex;
        UpdateButton();
    }

    public void OnUpdatePage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex)
    {
        this.pageIndex = pageIndex;
    }

    #endregion

    void OnClose()
    {
        BMSoundHelper.Play("btn_click");
        Scene.ClosePopup("HowToPlayPopup");
    }

    /// <summary>
    /// Only requests the move; pageIndex and the arrows change when OnChangedPage is called back.
    /// </summary>
    void OnRight()
    {
        BMSoundHelper.Play("btn_click");

        scrollPage.GoToNextPage();
    }

    void OnLeft()
    {
        BMSoundHelper.Play("btn_click");

        scrollPage.GoToPrevPage();
    }

    void OnEscape()
    {
        Scene.ClosePopup("HowToPlayPopup");
    }

    void UpdateButton()
    {
        Color c = Color.white;

        if (pageIndex <= 0) {
            c.a = 0.5f;
            left.color = c;
            colliderLeft.enabled = false;
        }
        else {
            c.a = 1f;
            left.color = c;
            colliderLeft.enabled = true;
        }


        // PAGECOUNT - 1 is the last index, 3, where the right arrow is set to half alpha and its
        // collider is disabled.
        if (pageIndex >= (PAGECOUNT-1)) {
            c.a = 0.5f;
            right.color = c;
            colliderRight.enabled = false;
        }
        else {
            c.a = 1f;
            right.color = c;
            colliderRight.enabled = true;
        }
    }
}
