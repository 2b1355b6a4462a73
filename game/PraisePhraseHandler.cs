/*
 * Init clears any reservation and hides the phrase. Show runs once per reservation: it plays the
 * praise sound and pops a random phrase to full size over 0.3 seconds. The phrase stays for 1
 * second, and then the sequence hides it.
 */
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// A praise word over the board. A praise is reserved when earned and shown once at the next Show.
/// </summary>
public class PraisePhraseHandler : MonoBehaviour
{
    private static readonly string[] phrases = { "text_great", "text_awesome", "text_excellent", "text_wonderful" };

    [SerializeField]
    private tk2dSprite phrase;

    private bool isReserved;

    public void Init()
    {
        isReserved = false;
        HOTween.Kill("praise");
        phrase.gameObject.SetActive(false);
    }

    public void ReserveShow()
    {
        isReserved = true;
    }

    public void Show()
    {
        if (!isReserved)
        {
            return;
        }
        isReserved = false;

        BMSoundHelper.Play("praise");
        // The integer Random.Range excludes its upper bound, so the index is always 0 to 3.
        phrase.spriteName = phrases[Random.Range(0, phrases.Length)];
        phrase.gameObject.SetActive(true);
        phrase.transform.localScale = Vector3.zero;

        HOTween.Kill("praise");
        Sequence seq = new Sequence(new SequenceParms().Id("praise").OnComplete(() => phrase.gameObject.SetActive(false)));
        seq.Append(HOTween.To(phrase.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack)));
        seq.AppendInterval(1f);
        seq.Play();
    }
}
