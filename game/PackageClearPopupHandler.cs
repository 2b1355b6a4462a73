/*
 * Celebrates a finished pack. OnEnterPopup expects an object array whose first item is the pack
 * name and whose second is a Vector3 screen position. The Animation sequence grows the pack's
 * collection image with a shine and fanfare. Claim or escape then flies the image to that screen
 * point, converted to world space, and closes the popup. isAnimation makes claim and escape do
 * nothing while either sequence is playing.
 */
using UnityEngine;
using PriveLio;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using System;

public class PackageClearPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
    #region "public variable"
    [SerializeField]
    Camera cam;
    [SerializeField]
    GameObject curtain;
    [SerializeField]
    GameObject background;
    [SerializeField]
    tk2dSprite img_collection;
    [SerializeField]
    TMPro.TextMeshPro desc;
    [SerializeField]
    GameObject shine;
    [SerializeField]
    GameObject shineCharge;
    [SerializeField]
    GameObject fanfare;
    [SerializeField]
    GameObject body;
    #endregion

    #region "private variables"
    bool isOpen = false;
    bool isAnimation = false;
    private Vector3 targetPos = Vector3.zero;
    #endregion

    #region "implemented interface methods"
    public void DoDataExchange()
    {
    }
    public void OnEnterPopup(object param)
    {
        Init();
        BMSoundHelper.Play("fanfare", false, 1f);
        object[] datas = param as object[];

        string packName = datas[0] as string;
        // The sprite name is the pack name in lower case, so each pack needs a collection sprite
        // of that name.
        img_collection.spriteName = packName.ToLower();
        desc.text = string.Format("You passed {0} course!", packName);

        // This screen-space point is converted to world space only when the claim animation
        // starts.
        targetPos = (Vector3)datas[1];

        img_collection.transform.localPosition = new Vector3(0f, 0f, -3f);
        shine.transform.localPosition = Vector3.zero;
        isOpen = true;

        Animation();
    }

    /// <summary>
    /// The charge effect turns on at 0.7 s. At 1.7 s the image scales from zero to 1.4 and the
    /// shine to 1 over 0.2 s, and the fanfare turns on.
    /// </summary>
    private void Animation()
    {
        Sequence seq = new Sequence(new SequenceParms().Id("packclear").OnComplete(() =>
        {
            isAnimation = false;
        })

            );

        seq.InsertCallback(0.7f
            , () => {
                shineCharge.SetActive(true);
            }
        );

        TweenParms parms = new TweenParms().Prop("localScale", Vector3.one * 1.4f);
        seq.Insert(1.7f, HOTween.To(img_collection.transform, 0.2f, parms));
        parms = new TweenParms().Prop("localScale", Vector3.one);
        seq.Insert(1.7f, HOTween.To(shine.transform, 0.2f, parms));

        seq.InsertCallback(1.7f
            , () =>
            {
                fanfare.SetActive(true);
            }
        );

        isAnimation = true;
        seq.Play();
    }

    public void OnLeavePopup()
    {
        // Init also clears the fanfare and restores the background; the charge effect is turned
        // off separately here.
        Init();
        isOpen = false;
        shineCharge.SetActive(false);
    }
    #endregion

    #region "MonoEvent's Button Callback"
    void OnClaim()
    {
        if (isAnimation)
        {
            return;
        }

        BMSoundHelper.Play("btn_click", false, 1f);
        ClaimAnimation();
    }

    void OnEscape()
    {
        if (isAnimation)
            return;

        ClaimAnimation();
    }

    /// <summary>
    /// The image follows a linear two-point path that starts 0.1 left of and 0.1 above the target
    /// and ends on it, while shrinking to 0.6. Meanwhile the body slides to y = -20. The shine
    /// hides at the start and reappears at the target at half scale at 0.8 s. A 1 s interval then
    /// delays the close to about 1.8 s.
    /// </summary>
    private void ClaimAnimation()
    {
        Sequence seq = new Sequence(new SequenceParms().Id("packclearclaim")
            .OnStart(() =>
            {
                background.SetActive(false);
            })
            .OnComplete(() =>
            {
                isAnimation = false;
                Scene.ClosePopup("PackageClearPopup", null);
            })
            );

        // targetPos is overwritten with the world point, fixed at z = -30 so it is nearer the
        // camera than the popup.
        targetPos = cam.ScreenToWorldPoint(targetPos);
        targetPos = new Vector3(targetPos.x, targetPos.y, -30f);

        Vector3[] path = new[]{
            new Vector3(targetPos.x - 0.1f, targetPos.y + 0.1f, targetPos.z),
            targetPos
        };
        TweenParms parms = new TweenParms().Prop("position", new PlugVector3Path(path, PathType.Linear));

        seq.Insert(0f, HOTween.To(img_collection.transform, 0.8f, parms));
        TweenParms parms2 = new TweenParms().Prop("localScale", Vector3.one * 0.6f);
        seq.Insert(0f, HOTween.To(img_collection.transform, 0.8f, parms2));
        TweenParms parms3 = new TweenParms().Prop("localPosition", new Vector3(0, -20, 0));
        seq.Insert(0f, HOTween.To(body.transform, 0.8f, parms3));

        seq.InsertCallback(0f
            , () =>
            {
                shine.SetActive(false);
            }
        );

        seq.InsertCallback(0.8f
            , () =>
            {
                // The shine sits 0.1 further along z than the image.
                shine.transform.position = new Vector3(targetPos.x, targetPos.y, targetPos.z + 0.1f);

                shine.transform.localScale = Vector3.one * 0.5f;
                shine.SetActive(true);
            }
        );

        seq.AppendInterval(1f);

        isAnimation = true;
        seq.Play();
    }

    /// <summary>
    /// The image and shine are reset to zero scale so that Animation grows them from nothing.
    /// </summary>
    private void Init()
    {
        body.transform.localPosition = Vector3.zero;
        background.SetActive(true);
        fanfare.SetActive(false);
        shine.transform.localScale = Vector3.zero;
        img_collection.transform.localScale = Vector3.zero;
    }
    #endregion
}
