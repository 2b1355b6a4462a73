/*
 * A pooled widget with two text labels, each set on its own by its setter.
 */
using UnityEngine;
using PriveLio;

using TMPro;

public class ExtraWordWidget : BMRecycler
{
    [SerializeField]
    TextMeshPro text1;
    [SerializeField]
    TextMeshPro text2;
    public void SetText1(string t1)
    {
        text1.text = t1;
    }

    public void SetText2(string t2)
    {
        text2.text = t2;
    }
}
