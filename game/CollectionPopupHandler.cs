/*
 * Shows a scrollable grid of collection boxes, one per pack bundle name, three to a row. Entering
 * the popup first returns any earlier boxes to the pool and resets the scroll, then builds the
 * grid from the shared pack bundle data. Leaving only does the reset. Boxes up to the last cleared
 * bundle index are marked as earned and counted, and the last row is padded with coming-soon
 * boxes. The scroll length is taken from the rendered bounds of the built contents, so it can only
 * be measured after every box is placed.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollectionPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
    [SerializeField] Camera cam;
    [SerializeField] GameObject curtain;

    [SerializeField] tk2dUIScrollableArea scrollArea;
    [SerializeField] Transform contents;
    [SerializeField] TMPro.TextMeshPro text;

    #region IHandlerBase, IPopupWnd

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        Init();
        CreateItem();
    }

    public void OnLeavePopup()
    {
        Init();
    }

    #endregion

    /// <summary>
    /// Boxes taken from the pool in the last build; Init hands each one back and empties the list.
    /// </summary>
    List<CollectionBoxWidget> widgetList = new List<CollectionBoxWidget>();

    void OnClose()
    {
        BMSoundHelper.Play("btn_click");
        Scene.ClosePopup("CollectionPopup");
    }

    void OnEscape()
    {
        Scene.ClosePopup("CollectionPopup");
    }

    void Init()
    {
        if (widgetList != null)
        {
            for (int i = 0; i < widgetList.Count; i++) {
                BMPool.Abandon(widgetList[i].gameObject);
            }
            widgetList.Clear();
        }

        // The scroll position and the contents offset are both reset, so a rebuilt grid starts at
        // the top.
        scrollArea.Value = 0f;
        contents.localPosition = Vector3.zero;
    }

    void CreateItem()
    {
        GameObject widgetGo = null;
        CollectionBoxWidget widget = null;

        int successCount = 0;
        for (int i = 0; i < DataContainer<Data.Root>.Data.packBundle.bundlenames.Length; i++) {
            //UI
            widget = null;
            widgetGo = BMPool.GetItem("CollectionBox", contents);
            if (widgetGo != null) {
                // The column is i % 3 and the row is i / 3. For i = 4, x = -3 + 1 * 3 = 0 and y =
                // -1 * 4.5 = -4.5.
                widgetGo.transform.localPosition = new Vector3(-3f + ((i % 3) * 3f), -(i / 3) * 4.5f, 0f);
                widgetGo.transform.localScale = Vector3.one;
                widgetGo.transform.eulerAngles = Vector3.zero;
                widget = widgetGo.GetComponent<CollectionBoxWidget>();
            }

            // widget is cleared each turn, so if GetItem returns null no box is filled.
            if (widget != null) {
                // Indices up to and including lastClearBundle count as cleared. With
                // lastClearBundle = 2, boxes 0, 1 and 2 are marked as earned.
                bool result = i <= DataContainer<Data.Root>.Data.packBundle.record.lastClearBundle;

                if (result)
                    successCount++;

                widget.SetInfo(DataContainer<Data.Root>.Data.packBundle.bundlenames[i], result);
                widgetList.Add(widget);
            }
        }

        // Pads the last row. With 7 names the remainder is 1, so 2 coming-soon boxes fill indices
        // 7 and 8.
        int remainder = (DataContainer<Data.Root>.Data.packBundle.bundlenames.Length % 3);
        if (remainder > 0) {
            int startIndex = DataContainer<Data.Root>.Data.packBundle.bundlenames.Length;
            int endIndex = 3 - remainder;
            for (int j = 0; j < endIndex; j++) {
                int index = startIndex + j;

                //UI
                widget = null;
                widgetGo = BMPool.GetItem("CollectionBox", contents);
                if (widgetGo != null) {
                    widgetGo.transform.localPosition = new Vector3(-3f + ((index % 3) * 3f), -(index / 3) * 4.5f, 0f);
                    widgetGo.transform.localScale = Vector3.one;
                    widgetGo.transform.eulerAngles = Vector3.zero;
                    widget = widgetGo.GetComponent<CollectionBoxWidget>();
                }

                if (widget != null) {
                    widget.SetComingSoon();
                    widgetList.Add(widget);
                }
            }
        }

        // This runs after all boxes exist, so the scroll length covers every row, padding
        // included.
        Bounds bounds = Scene.GetRenderBound(contents.gameObject);
        scrollArea.ContentLength = bounds.size.y;

        // Shows the cleared count over the total, with the total padded to two digits: 3 of 7
        // gives "3/07".
        text.text = string.Format("{0}/{1:D2}", successCount, DataContainer<Data.Root>.Data.packBundle.bundlenames.Length);
    }
}
