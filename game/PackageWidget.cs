/*
 * Shows one pack entry as solved, playable or locked, based on the saved current pack index. A tap
 * moves from the pack popup to the level popup for that pack. ClearAnimation and UnlockAnimation
 * are alternatives to SetInfo that animate a pack into the cleared or unlocked state. Each tween
 * sequence has an id unique to the instance, so a restart first completes the sequence that is
 * already running. Taps are blocked while the pack is locked and, through a static flag, while any
 * pack transition is pending.
 */
using UnityEngine;
using Holoville.HOTween;
using PriveLio;

using TMPro;

public class PackageWidget : BMRecycler
{
    #region public

    public void SetInfo(Data.Pack _data)
    {
        // 해당 package의 데이터
        packData = _data;

        // Reset on each call because widgets are reused. This flag controls both tapping and press
        // scaling.
        isLocked = false;

        Color filterColor = new Color(67 / 255f, 32 / 255f, 22 / 255f);
        text.text = _data.name;
        text.color = filterColor;

        // Resets the colors and scales that the clear and unlock animations leave changed, since
        // the widgets are reused from a pool.
        img_lock.color = Color.white;
        img_play.color = Color.white;
        img_solved.color = Color.white;
        img_lock.transform.localScale = Vector3.one;
        img_play.transform.localScale = Vector3.one;
        img_solved.transform.localScale = Vector3.one;

        locked.SetActive(false);
        play.SetActive(false);
        solved.SetActive(false);


        int currentPackageIndex = DataContainer<Data.Root>.Data.gameData.record.currentPackIndex;

        // Packs before the saved current index are solved, packs after it are locked, and the
        // current pack is playable. With a current index of 3, pack 2 is solved, pack 3 is
        // playable and pack 4 is locked.
        if (currentPackageIndex > _data.index)
        {
            solved.SetActive(true);

        }
        else if (currentPackageIndex < _data.index)
        {
            // Locked packs show the text color at half alpha.
            filterColor.a = 0.5f;
            text.color = filterColor;
            isLocked = true;
            locked.SetActive(true);
        }
        else
        {
            play.SetActive(true);

        }

        scaleUpDown.enabled = !isLocked;
    }
    // -- end public
    #endregion

    #region private

    [SerializeField] private GameObject locked;

    [SerializeField] private GameObject play;
    [SerializeField] private GameObject solved;

    [SerializeField] private TextMeshPro text;

    /// <summary>
    /// The data container reference. Data
    /// </summary>
    private Data.Pack packData = null;

    /// <summary>
    /// Shared by all pack widgets. It is set by the first widget to wake, from whichever popup is
    /// current at that time.
    /// </summary>
    static IPopupAnimation ani;

    /// <summary>
    /// The sprites on the three marker objects, fetched in Awake so the animations can tint and
    /// scale them.
    /// </summary>
    tk2dSprite img_lock;
    tk2dSprite img_play;
    tk2dSprite img_solved;

    private bool isLocked;

    tk2dUIScaleUpDown scaleUpDown = null;

    void Awake()
    {
        // locked, play and solved must already be assigned in the inspector, because their sprites
        // are read from them here.
        if (img_lock == null)
        {
            img_lock = locked.GetComponent<tk2dSprite>();
        }

        if (img_play == null)
        {
            img_play = play.GetComponent<tk2dSprite>();
        }

        if (img_solved == null)
        {
            img_solved = solved.GetComponent<tk2dSprite>();
        }

        if (ani == null)
        {
            ani = Scene.CurrentPopup().GetComponent<PackagePopupHandler>();
        }

        if(scaleUpDown == null)
        {
            scaleUpDown = gameObject.GetComponent<tk2dUIScaleUpDown>();
        }
    }


    public void ClearAnimation(Data.Pack _data, bool isSound)
    {
        // Completing an earlier run first snaps it to its end state, so a restart never leaves two
        // sequences driving the same sprites.
        string id = string.Format("{0}clear", GetInstanceID());
        HOTween.Complete(id);

        Color filterColor = new Color(67 / 255f, 32 / 255f, 22 / 255f);
        text.color = filterColor;


        packData = _data;
        text.text = _data.name;
        isLocked = false;
        scaleUpDown.enabled = !isLocked;

        // Both play and solved are active so that the play icon can fade out while the solved icon
        // appears over it.
        locked.SetActive(false);
        play.SetActive(true);
        solved.SetActive(true);

        img_play.color = Color.white;

        Color alphaColor = Color.white;
        alphaColor.a = 0;
        img_solved.color = alphaColor;

        // The solved icon starts transparent at 1.3 scale and is revealed at 1.5 s.
        img_solved.transform.localScale = Vector3.one * 1.3f;

        var seq = new Sequence(new SequenceParms().Id(id));

        TweenParms tp = null;
        // Timeline: from 0 to 1 s the play icon grows to 1.2. From 1 to 2 s it shrinks to zero,
        // and it fades out between 1 and 1.5 s. From 1.5 s the solved icon turns opaque and
        // settles to scale 1 over 1 s with an overshooting ease.
        tp = new TweenParms().Prop("localScale", Vector3.one * 1.2f);
        seq.Insert(0, HOTween.To(img_play.transform, 1f, tp));
        tp = new TweenParms().Prop("localScale", Vector3.zero);
        seq.Insert(1, HOTween.To(img_play.transform, 1f, tp));
        tp = new TweenParms().Prop("color", alphaColor);
        seq.Insert(1, HOTween.To(img_play, 0.5f, tp));

        tp = new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack);
        seq.Insert(1.5f, HOTween.To(img_solved.transform, 1f, tp));
        seq.InsertCallback(1.5f, () => {
            img_solved.color = Color.white;
            // The clear sound plays only when the caller asks for it.
            if (isSound == true)
                BMSoundHelper.Play("packclear", false);
        }

        );


        seq.Play();
    }

    public void UnlockAnimation(Data.Pack _data, bool isSound)
    {
        string id = string.Format("{0}unlock", GetInstanceID());
        HOTween.Complete(id);

        packData = _data;
        text.text = _data.name;

        // Lock and play are both active, with play made transparent, so that the lock can vanish
        // and reveal it.
        locked.SetActive(true);
        play.SetActive(true);
        solved.SetActive(false);

        img_lock.color = Color.white;

        Color alphaColor = Color.white;
        alphaColor.a = 0;
        img_play.color = alphaColor;

        // Taps come back only when the whole sequence finishes, at about 3.8 s.
        var seq = new Sequence(new SequenceParms().Id(id).OnComplete(() => {
            isLocked = false;
            scaleUpDown.enabled = !isLocked;
        }));

        TweenParms tp = null;
        // Timeline: the lock grows to 1.2 from 1.5 to 2.5 s, then shrinks to zero from 2.5 to 3.5
        // s while fading out by 3.0 s. The whole widget pulses up to 1.05 from 2.8 to 3.3 s and
        // returns to 1 by 3.8 s.
        tp = new TweenParms().Prop("localScale", Vector3.one * 1.2f);
        seq.Insert(1.5f, HOTween.To(img_lock.transform, 1f, tp));
        tp = new TweenParms().Prop("localScale", Vector3.zero);
        seq.Insert(2.5f, HOTween.To(img_lock.transform, 1f, tp));
        tp = new TweenParms().Prop("color", alphaColor);
        seq.Insert(2.5f, HOTween.To(img_lock, 0.5f, tp));


        tp = new TweenParms().Prop("localScale", Vector3.one * 1.05f);
        seq.Insert(2.8f, HOTween.To(transform, 0.5f, tp));
        tp = new TweenParms().Prop("localScale", Vector3.one);
        seq.Insert(3.3f, HOTween.To(transform, 0.5f, tp));

        seq.InsertCallback(2.8f, () => {

            // At 2.8 s the text goes back to full alpha and the play icon becomes visible.
            Color filterColor = new Color(67 / 255f, 32 / 255f, 22 / 255f);
            text.color = filterColor;

            img_play.color = Color.white;

            if (isSound == true)
                BMSoundHelper.Play("packunlock", false);

        });

        // 클릭 잠금
        isLocked = true;
        scaleUpDown.enabled = !isLocked;

        seq.Play();
    }
    // -- end private
    #endregion

    /// <summary>
    /// 클릭 중복 방지
    /// </summary>
    static bool isClick = false; // 터치 막는 용.

    void OnClick()
    {
        // Locked packs ignore taps. isClick is shared by every pack widget and drops taps until
        // the pending transition finishes.
        if (isLocked) return;

        if (isClick) return;

        BMSoundHelper.Play("btn_click", false);


        isClick = true;

        // Records LEVEL as the next scene before the popups switch.
        PlaySceneHandler.PostScene = PlaySceneHandler.SCENE.LEVEL;

        if (ani != null)
        {
            // When a handler exists, the popups switch after its leave animation; otherwise they
            // switch at once. isClick is cleared on both paths.
            ani.OnLeavePopupAnimation(
                () => {

                    isClick = false;

                    // Opens LevelPopup with this pack's data.
                    PlaySceneHandler.PopupCloseAndShow("PackagePopup", "LevelPopup", packData);
                }
            );
        }
        else
        {
            isClick = false;
            PlaySceneHandler.PopupCloseAndShow("PackagePopup", "LevelPopup", packData);
        }

    }
}
