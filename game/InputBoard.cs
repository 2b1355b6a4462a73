/*
 * Shows the word being spelled as pooled letter sprites, centred on a background that is sized to
 * the word. On a verdict it tints the background, fades everything out and returns the letters to
 * the pool. GameManager calls SetWord on every selection change, and the word is rebuilt from
 * scratch each time. Right, MultiplyRight, Wrong and Extra each start the fade sequence under the
 * shared tween id "inputboard". Reset completes that sequence first; its OnComplete abandons the
 * current letters at once, so a pending fade never touches letters created afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class InputBoard : MonoBehaviour
{
    [SerializeField]
    private tk2dSlicedSprite bg;
    [SerializeField]
    private Transform wordParent;
           
    private Transform myTransform;
    
    List<InputWord> wordList = new List<InputWord>();

    private void Awake()
    {
        this.myTransform = this.transform;

    }

    public void SetWord(string _name)
    {
        if (TutorialPopupHandler.IsTutorial)
        {
            // During a tutorial the board sits at z -17 instead of -3.
            myTransform.localPosition = new Vector3(0f, -0.08f, -17f);
        }
        else
        {
            myTransform.localPosition = new Vector3(0f, -0.08f, -3f);
        }

        Reset();
        
        if (_name.Length > 5)
        {
            float scale = 1.0f - (float)(_name.Length - 5) * 0.1f;
            scale = Mathf.Max(0.5f, scale);
            wordParent.localScale = Vector3.one * scale;
            bg.scale = Vector3.one * scale;
        }
        else
        {
            wordParent.localScale = Vector3.one;
            bg.scale = Vector3.one * 0.8f;
        }

        wordParent.localScale = UnityEngine.Vector3.one;
        bg.scale = UnityEngine.Vector3.one * 0.8f;

        GameObject go = null;
        InputWord inputWord = null;
        float posX = 0f;

        // Letters are laid left to right, each gap being the sum of the two neighbours' half
        // widths plus 0.1. Half widths of 0.3 and 0.4 put the second letter at x 0.8.
        for (int i = 0; i < _name.Length; ++i)
        {
            go = BMPool.GetItem("InputWord", this.wordParent);
            if (go != null)
            {
                inputWord = go.GetComponent<InputWord>();
                go.transform.localScale = Vector3.one;
                go.transform.eulerAngles = Vector3.zero;
            }

            if (inputWord != null)
            {
                inputWord.SetWord(_name[i].ToString());
                wordList.Add(inputWord);
            }

            if (i > 0)
            {
                float extend0 = this.wordList[i-1].Img_word.GetBounds().extents.x;
                float extend1 = this.wordList[i].Img_word.GetBounds().extents.x;
                posX += extend0 + extend1 + 0.1f;
            }

            go.transform.localPosition = new Vector3(posX, 0f, -1f);
        }

        // Shifting the parent left by the bounds centre puts the row in the middle of the board.
        Bounds bounds = GetRenderBound(wordParent.gameObject);
        this.wordParent.localPosition = new Vector3(-bounds.center.x, 0f, 0f);

        // The width comes from a base that shrinks by 3.5 for each extra letter, scaled by the
        // letter row's width relative to the background, with a floor. With 3 letters the base is
        // 71 - 7 = 64.
        float newExtendsX = bounds.size.x / bg.GetBounds().size.x;
        float newDimensionX = (71.0f - (_name.Length - 1) * 3.5f) * newExtendsX;
        
        newDimensionX = Mathf.Max(51.70652f, newDimensionX);

        bg.dimensions = new Vector2(newDimensionX, 50f);
        bg.color = new Color(235.0f / 255.0f, 237.0f / 255.0f, 203.0f / 255.0f);
    }

    /// <summary>
    /// Completes any pending verdict sequence, returns the remaining letters to the pool, hides the
    /// background at zero size and recentres the letter row.
    /// </summary>
    public void Reset()
    {
        HOTween.Complete("inputboard");
        for (int i=0; i<this.wordList.Count; ++i)
        {
            BMPool.Abandon(this.wordList[i].gameObject);
        }
        this.wordList.Clear();

        Color clr = new Color(235.0f / 255.0f, 237.0f / 255.0f, 203.0f / 255.0f);
        clr.a = 0f;
        bg.color = clr;
        bg.dimensions = new Vector2(0f, 0f);
        wordParent.localPosition = Vector3.zero;
    }

    public void Right()
    {
        Color rightColor = new Color(59.0f / 255.0f, 173.0f / 255.0f, 10.0f / 255.0f, 1f);        
        StartCoroutine(CoLineColor(rightColor, true));
    }

    public void MultiplyRight()
    {
        Color rightColor = new Color(250.0f / 255.0f, 152.0f / 255.0f, 2.0f / 255.0f, 1f);
        StartCoroutine(CoLineColor(rightColor, false));
    }

    public void Wrong()
    {
        Color wrongColor = new Color(232.0f / 255.0f, 41.0f / 255.0f, 41.0f / 255.0f, 1f);
        StartCoroutine(CoLineColor(wrongColor, true));
    }

    public void Extra()
    {
        Color extraColor = new Color(61.0f / 255.0f, 193.0f / 255.0f, 242.0f / 255.0f, 1f);
        StartCoroutine(CoLineColor(extraColor, true));
    }

    /// <summary>
    /// The sequence waits 0.3s, then tweens to the verdict colour in 0.1s (MultiplyRight sets it
    /// instantly instead), then fades alpha to 0 in 0.3s. Each letter fades on its own over 0.3s
    /// after a 0.3s delay, and the OnComplete returns the letters to the pool.
    /// </summary>
    private IEnumerator CoLineColor(Color clr, bool isColorChange)
    {
        HOTween.Complete("inputboard");

        Sequence mySequence = new Sequence(new SequenceParms().Id("inputboard").OnComplete(delegate()
        {
            for (int i = 0; i < wordList.Count; ++i)
            {
                BMPool.Abandon(this.wordList[i].gameObject);
            }
            wordList.Clear();

        })
        );

        mySequence.AppendInterval(0.3f);

        float time = 0.5f;
        if (isColorChange)
        {
            time += 0.1f;
            mySequence.Append(HOTween.To(bg, 0.1f, new TweenParms().Prop("color", clr)));
        }
        else
        {
            bg.color = clr;
        }

        clr.a = 0f;        
        mySequence.Append(HOTween.To(bg, 0.3f, new TweenParms().Prop("color", clr)));

        for (int i = 0; i < wordList.Count; ++i)
        {
            wordList[i].FadeOut();
        }

        mySequence.Play();

        yield return null;
    }

    /// <summary>
    /// Starts from the object's position with zero size, so the result always contains that point;
    /// renderers that are inactive in the hierarchy are ignored.
    /// </summary>
    private Bounds GetRenderBound(GameObject go)
    {
        Bounds bounds = new Bounds(go.transform.position, Vector3.zero);
        Renderer[] renderAry = go.GetComponentsInChildren<Renderer>();
        foreach (Renderer render in renderAry)
        {
            if (render.gameObject.activeInHierarchy)
            {
                bounds.Encapsulate(render.bounds);
            }
        }
        return bounds;
    }
        
}
