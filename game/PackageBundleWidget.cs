/*
 * Builds one bundle card in the pack list. The card has a title, a description and a collection
 * image, plus a vertical column of pooled pack widgets for a range of pack indices. When it is
 * given a pack whose clear animation has not yet been shown, it plays that pack's clear animation
 * and the next pack's unlock animation, and records this in the pack's saved record. The
 * background height comes from the number of pack widgets, and a clear badge appears when every
 * pack in the range is cleared. Release returns the pack widgets to the pool.
 */
using UnityEngine;
using System.Collections.Generic;

using PriveLio;

using Holoville.HOTween;
using TMPro;

public class PackageBundleWidget : BMRecycler
{
    #region public fields
    // -- end public
    #endregion

    #region private fields

    [SerializeField]
    private Transform packs;

    [SerializeField] private TextMeshPro title;
    [SerializeField] private TextMeshPro desc;

    [SerializeField] private tk2dSlicedSprite bg;
    [SerializeField] private GameObject clearBadge;

    [SerializeField] private Renderer bg_renderer;

    [SerializeField] private tk2dSprite img_collection;

    [SerializeField] private GameObject xmasSantaSock;

    // -- end private fields

    private bool isCameraVisible = false;

    /// <summary>
    /// Refreshed only by CheckViewOnCamera.
    /// </summary>
    public bool IsCameraVisible
    {
        get
        {
            return isCameraVisible;
        }
    }

    public bool IsClearBundle
    {
        get;
        private set;
    }

    /// <summary>
    /// Read back from the title label, so it holds the bundleName last passed to SetInfo.
    /// </summary>
    public string BundleName
    {
        get
        {
            return title.text;
        }
    }


    /// <summary>
    /// The pack widgets taken from the pool for this card, returned in Release.
    /// </summary>
    List<PackageWidget> packWidgetList = new List<PackageWidget>();


    #endregion

    // -- end private



    #region public methods

    /// <summary>
    /// Sets the info.
    /// </summary>
    /// <param name="_data">Data.</param>
    /// <param name="_startIndex">Start index.</param>
    /// <param name="_endIndex">End index.</param>
    public void SetInfo(Data.Pack _data, string bundleName, string bundleDesc, int _startIndex, int _endIndex)
    {
        GameObject go = null;
        PackageWidget packScript = null;

        // Vertical spacing between pack widgets in local units. Widget n sits at y = -2.3 * n, so
        // the third widget is at -4.6.
        float widgetPosY = 2.3f;

        title.text = bundleName;
        desc.text = bundleDesc;

        // The collection sprite is looked up by the lower-cased bundle name.
        img_collection.spriteName = bundleName.ToLower();

        int childIndex = 0;

        // Covers indices from _startIndex up to, but not including, _endIndex.
        for (int i = _startIndex; i < _endIndex; i++)
        {
            go = BMPool.GetItem("Package", packs);

            if (go != null)
            {
                go.transform.localPosition = Vector3.one;
                go.transform.localScale = Vector3.one;
                go.transform.eulerAngles = Vector3.zero;

                packScript = go.GetComponent<PackageWidget>();
            }

            if (packScript != null)
            {
                // With no pack to animate, every widget just shows its static state from the
                // global pack list.
                if (_data == null)
                {
                    packScript.SetInfo(DataContainer<Data.Root>.Data.packs[i]);
                }
                else
                {

                    // 색칠 애니메이션
                    if (i >= _data.index && !_data.record.isClearAnimation)// 해금 된 패키지의 색칠 애니메이션. 색칠 끝나면 락 패키지 제거 
                    {
                        // This branch is reached only until the pack's clear animation flag is
                        // set. The cleared pack plays ClearAnimation, the pack after it plays
                        // UnlockAnimation, and later packs show their static state. Sound is muted
                        // when the pair spans two cards: a cleared pack at _endIndex - 1 animates
                        // silently here, and the unlocked pack at the next card's _startIndex does
                        // too. Example: for a card covering 0 to 5, a cleared pack 2 plays both
                        // animations with sound, while a cleared pack 4 clears silently.
                        if (_data.index == i)
                        {
                            bool isSound = _data.index == _endIndex - 1 ? false : true;
                            packScript.ClearAnimation(DataContainer<Data.Root>.Data.packs[i], isSound);

                        }
                        else if (_data.index + 1 == i)
                        {
                            bool isSound = _data.index + 1 == _startIndex ? false : true;
                            packScript.UnlockAnimation(DataContainer<Data.Root>.Data.packs[i], isSound);


                            // The flag is saved only when the next pack falls in this card's
                            // range, so the pair of animations plays once. If the cleared pack is
                            // the last one on its card, the flag stays unset until the next card
                            // builds its first widget.
                            _data.record.isClearAnimation = true;
                            _data.SaveContext();


                        }
                        else
                        {
                            packScript.SetInfo(DataContainer<Data.Root>.Data.packs[i]);
                        }
                    }
                    else
                    {
                        packScript.SetInfo(DataContainer<Data.Root>.Data.packs[i]);
                    }

                }

                packWidgetList.Add(packScript);
            }
            // childIndex counts the placed widgets and sets both their position and the background
            // height below.
            go.transform.localPosition = new Vector3(0, -widgetPosY * childIndex++, -0.1f);
        }


        // bg resize
        Bounds b = Scene.GetRenderBound(gameObject);

        Rect r = BoundsToScreenRect(b);

        float height = r.height;


        float distanceTop = 160;
        float widgetDistance = 145;

        // The background height is 145 per pack widget plus 160 at the top. For example, 4 widgets
        // give 145 * 4 + 160 = 740.
        height = widgetDistance * childIndex + distanceTop;


        // Only the height changes; the width stays as set on the sprite.
        bg.dimensions = new Vector2(bg.dimensions.x, height);



        // Starts as true, so an empty range counts as cleared.
        bool isClearAllPackage = true;
        for (int i = _startIndex; i < _endIndex; i++)
        {
            if(!DataContainer<Data.Root>.Data.packs[i].record.isClearPack)
            {
                isClearAllPackage = false;
            }
        }

        clearBadge.SetActive(isClearAllPackage);

        IsClearBundle = isClearAllPackage;

        xmasSantaSock.SetActive(!isClearAllPackage); // 모든 패키지를 클리어 해서 번들이 공개되기전에
                                                   // 산타양말로 패키지가 가려져 있는 이미지.
    }



    public void SetCollection(bool _isOn)
    {
        // When on, the image is shown in full color; otherwise it is tinted black at alpha 96/255.
        if (_isOn)
        {
            img_collection.color = Color.white;
        }
        else
        {
            Color filterColor = Color.black;
            filterColor.a = 96 / 255f;
            img_collection.color = filterColor;
        }
    }


    public Vector3 CollectionPos()
    {
        // Takes the image's world position and converts it with the popup camera, returning screen
        // pixel coordinates.
        Vector3 localPos = img_collection.transform.position;
        Vector3 screenPos = Scene.PopupCamera.WorldToScreenPoint(localPos);

        return screenPos;
    }


    public void CheckViewOnCamera()
    {
        isCameraVisible = bg_renderer.isVisible;
    }


    Rect BoundsToScreenRect(Bounds bounds)
    {
        // Get min and max xy coordinate of rectangle in screen space
        Vector3 p1 = Camera.main.WorldToScreenPoint(new Vector3(bounds.min.x, bounds.max.y, 0));
        Vector3 p2 = Camera.main.WorldToScreenPoint(new Vector3(bounds.max.x, bounds.min.y, 0));
        // Uses the top-left and bottom-right world corners. The y value is flipped so the rect's
        // origin is the top of the screen: a top corner at screen y 900 on a 1000 pixel tall
        // screen gives a rect y of 100.
        return new Rect(p1.x, Screen.height - p1.y, p2.x - p1.x, p1.y - p2.y);
    }


    #endregion

    // === end public methods

    #region private methods

    public override void Release()
    {
        // Returns every pack widget to the pool and empties the list before the base class
        // releases the card itself.
        for (int i = 0; i < packWidgetList.Count; i++)
        {
            BMPool.Abandon(packWidgetList[i].gameObject);
        }

        packWidgetList.Clear();

        base.Release();
    }

    #endregion
    // === end private methods
}
