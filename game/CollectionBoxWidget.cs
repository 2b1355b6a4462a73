/*
 * A pooled box that shows a collection item's name and sprite. The box is drawn in full color when
 * the item is open and dimmed when it is not, and SetComingSoon turns it into a locked "Coming
 * soon" placeholder instead.
 */
using UnityEngine;
using PriveLio;

using TMPro;

public class CollectionBoxWidget : BMRecycler
{
    [SerializeField] private TextMeshPro name;
    [SerializeField] private tk2dSprite item;

    public void SetInfo(string _name, bool _isOpen)
    {

        name.textContainer.anchorPosition = TextContainerAnchors.Middle;

        Color filterColor = new Color(67 / 255f, 32 / 255f, 22 / 255f);
        name.text = _name;
        name.color = filterColor;
        // The sprite is looked up by the lower-cased name, so a name like "Star" needs a sprite
        // called "star".
        item.spriteName = _name.ToLower();

        if (_isOpen)
        {
            item.color = Color.white;
        }
        else
        {
            // A closed item keeps the same text color at half alpha, and its sprite is tinted
            // black at alpha 96/255, which makes it read as a silhouette.
            filterColor.a = 0.5f;
            name.color = filterColor;

            Color itemColor = Color.black;
            itemColor.a = 96 / 255f;
            item.color = itemColor;
        }

        // A recycled box may still have the 0.8 label scale that SetComingSoon sets, so the scale
        // is put back to 1 here.
        name.transform.localScale = Vector3.one;
    }

    public void SetComingSoon()
    {
        name.textContainer.anchorPosition = TextContainerAnchors.Middle;

        item.spriteName = "btn_lock";
        item.color = Color.white;
        name.text = "Coming soon";
        Color filterColor = new Color(67 / 255f, 32 / 255f, 22 / 255f);
        filterColor.a = 0.5f;
        name.color = filterColor;

        name.transform.localScale = Vector3.one * 0.8f;
    }
}
