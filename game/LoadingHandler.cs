/*
 * Loading screen that starts loading the Play scene asynchronously. While the screen is active, it
 * shows one randomly chosen content object and a looping wave of pulsing dots. The dot sequence
 * has the id "loading", so enabling the screen restarts it and disabling the screen kills it.
 */
using UnityEngine;
using Holoville.HOTween;

public class LoadingHandler : MonoBehaviour
{
    public GameObject[] contents;
    public Transform[] dot;



    void Start()
    {
        DWATTLight.logEvent("LoadCompleteTime", Time.realtimeSinceStartup.ToString(), "IN");
        Application.LoadLevelAsync("Play");
        Handheld.StartActivityIndicator();
        
    }
    

    void OnEnable()
    {
        Loading();
    }

    void OnDisable()
    {
        HOTween.Kill("loading");
    }

    void Reset()
    {
        for (int i = 0; i < dot.Length; i++)
        {
            dot[i].localScale = Vector3.one;
        }
        for (int i = 0; i < contents.Length; i++)
        {
            contents[i].SetActive(false);
        }
    }

    void Loading()
    {
        Reset();
        // Integer Random.Range excludes the upper bound, so any index of contents can be picked.
        // contents must have at least one entry.
        int idx = UnityEngine.Random.Range(0, contents.Length);

        contents[idx].SetActive(true);

        HOTween.Kill("loading");
        Sequence seq = new Sequence(new SequenceParms().Id("loading").Loops(-1));
        TweenParms tp = new TweenParms().Prop("localScale", Vector3.one * 1.3f);
        TweenParms tp2 = new TweenParms().Prop("localScale", Vector3.one);
        for (int i = 0; i < dot.Length; i++)
        {
            // Dot i grows to 1.3 starting at i*0.23 s and shrinks back starting at i*0.25+0.25 s.
            // For dot 2 that means growing from 0.46 to 0.71 s and shrinking from 0.75 to 1.0 s,
            // which gives a wave across the dots that repeats forever.
            seq.Insert(i * 0.23f, HOTween.To(dot[i], 0.25f, tp));
            seq.Insert(i * 0.25f + 0.25f, HOTween.To(dot[i], 0.25f, tp2));
        }

        seq.Play();
    }
}
