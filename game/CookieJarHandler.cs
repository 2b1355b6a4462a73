using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Jack's cookie jar on the play screen, where extra words go. Every level after the first has it;
/// it looks full when a jar reward can be claimed.
/// </summary>
public class CookieJarHandler : MonoBehaviour
{
    [SerializeField]
    private GameObject cookieJar;
    [SerializeField]
    private tk2dSprite img_jar;

    public bool HasCookieJar { get; private set; }

    public void SetCookieJar(Data.Level level)
    {
        HasCookieJar = level.packIndex > 0 || level.levelIndex > 0;
        cookieJar.SetActive(HasCookieJar);
    }

    public void ShowSetCookieJarImage()
    {
        img_jar.spriteName = ExtraWordPopupHandler.CanGetCookieJarReward() ? "img_cookiejar_full" : "img_cookiejar";
    }

    /// <summary>
    /// A new extra word went in: the jar shakes and shows its state.
    /// </summary>
    public void AlarmCookieJar()
    {
        ShowSetCookieJarImage();

        HOTween.Complete("cookiejar");
        Sequence seq = new Sequence(new SequenceParms().Id("cookiejar"));
        seq.Append(HOTween.To(cookieJar.transform, 0.15f, new TweenParms().Prop("localScale", Vector3.one * 1.2f)));
        seq.Append(HOTween.To(cookieJar.transform, 0.15f, new TweenParms().Prop("localScale", Vector3.one)));
        seq.Play();
    }
}
