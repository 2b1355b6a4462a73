/*
 * Two-page how-to popup for extra words, with left and right arrows. Opening jumps to page 0
 * without animation, and the scroll page reports page changes back through the IScrollPage
 * callbacks, which keep pageIndex in step. Arrow taps only ask the scroll page to move; the
 * arrows' look and colliders update when it reports a finished change.
 */
using UnityEngine;

public class HowToExtraWordPopupHandler : MonoBehaviour, IScrollPage, IHandlerBase, IPopupWnd
{
    const int PAGECOUNT = 2;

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

    /// <summary>
    /// Tracks the page during a swipe but leaves the arrows alone until OnChangedPage.
    /// </summary>
    public void OnUpdatePage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex)
    {
        this.pageIndex = pageIndex;
    }

    #endregion

    void OnClose()
    {
        BMSoundHelper.Play("btn_click");
        Scene.ClosePopup("HowToExtraWordPopup");
    }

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
        Scene.ClosePopup("HowToExtraWordPopup");
    }

    /// <summary>
    /// On the first page the left arrow is set to half alpha and its collider is disabled; on the
    /// last page the right arrow is. Between the two, both arrows are opaque with colliders
    /// enabled.
    /// </summary>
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


        if (pageIndex >= (PAGECOUNT - 1)) {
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
