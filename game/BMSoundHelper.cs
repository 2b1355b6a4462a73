using UnityEngine;

/// <summary>
/// Sound effects and background music by clip name. Both switches are kept in PlayerPrefs, and
/// turning music off stops the track that plays.
/// </summary>
public static class BMSoundHelper
{
    private const string SFX_KEY = "SOUND_SFX";
    private const string BGM_KEY = "SOUND_BGM";

    private static string bgm;
    private static string sfx;

    public static bool EnableSFX
    {
        get { return PlayerPrefs.GetInt(SFX_KEY, 1) == 1; }
        set
        {
            PlayerPrefs.SetInt(SFX_KEY, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public static bool EnableBGM
    {
        get { return PlayerPrefs.GetInt(BGM_KEY, 1) == 1; }
        set
        {
            PlayerPrefs.SetInt(BGM_KEY, value ? 1 : 0);
            PlayerPrefs.Save();

            if (value == false)
            {
                StopBGM(0, false, 0f);
            }
        }
    }

    /// <summary>
    /// The music that plays now, or null.
    /// </summary>
    public static string CurrentBGM
    {
        get { return bgm; }
    }

    /// <summary>
    /// The last sound effect that played.
    /// </summary>
    public static string LastSFX
    {
        get { return sfx; }
    }

    public static void Play(string name, bool loop = false, float volume = 1f)
    {
        if (EnableSFX == false)
        {
            return;
        }
        sfx = name;
    }

    public static void PlayBGM(string name, int channel, bool loop)
    {
        if (EnableBGM == false)
        {
            return;
        }
        bgm = name;
    }

    public static void StopBGM(int channel, bool pause, float fadeTime)
    {
        bgm = null;
    }

    public static bool IsPlaying(string name)
    {
        return bgm == name;
    }
}
