/*
 * Records which background music is current and stores the player's volume settings, but plays no
 * audio. PlayMainSound loads the main theme through ResourceSystem and records it as looping
 * music.
 */
using UnityEngine;

public class AudioSystem
{
    public const string Sound_BGM_Main = "Sound/bgm_main";
    public const string Sound_BGM_Battle = "Sound/bgm_battle";
    public const string Sound_BGM_BattleWin = "Sound/bgm_battle_win";
    public const string Sound_BGM_BattleLose = "Sound/bgm_battle_lose";
    public const string Sound_BGM_LegionBattle = "Sound/bgm_legion_battle";

    private static AudioClip s_pobjBGM = null;
    private static string s_strBGMName = null;
    private static bool s_bBGMLoop = false;

    public static float BGMVolume
    {
        // Kept as a whole percent, default 100: setting 0.755 saves 75, which reads back as 0.75.
        get { return PlayerPrefs.GetInt("BGMVolume", 100) / 100f; }
        set { PlayerPrefs.SetInt("BGMVolume", (int)(value * 100)); PlayerPrefs.Save(); }
    }

    public static float SFXVolume
    {
        get { return PlayerPrefs.GetInt("SFXVolume", 100) / 100f; }
        set { PlayerPrefs.SetInt("SFXVolume", (int)(value * 100)); PlayerPrefs.Save(); }
    }

    public static void PlayBGM(AudioClip pobjClip, string strName)
    {
        PlayBGM(pobjClip, strName, true);
    }

    // The looping music already playing goes on; a new one replaces it. Nothing is heard here.
    public static void PlayBGM(AudioClip pobjClip, string strName, bool bLoop)
    {
        // Skips only when the current and the new music both loop under the same name; a
        // non-looping request always overwrites.
        if (bLoop && s_bBGMLoop && s_strBGMName == strName)
        {
            return;
        }
        s_pobjBGM = pobjClip;
        s_strBGMName = strName;
        s_bBGMLoop = bLoop;
    }

    public static void PlayMainSound()
    {
        ResourceSystem.Load(Sound_BGM_Main, delegate(Object asset)
        {
            // A missing asset, or one that is not an AudioClip, is recorded as null.
            PlayBGM(asset as AudioClip, Sound_BGM_Main);
        });
    }
}
