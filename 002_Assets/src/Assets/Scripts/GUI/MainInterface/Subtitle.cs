/*
 * Fades the global AudioListener volume. CloseSound or OpenSound adds a component and sets the
 * shared direction flag, Update steps the volume each frame, and the component removes itself at
 * the end. Fading out from 1 takes about 1 s; fading in from 0 takes about 2 s.
 */
using System;
using UnityEngine;

public class BlankingSound : MonoBehaviour
{
    /// <summary>
    /// Static, so a later call reverses the direction for every live instance.
    /// </summary>
    private static bool m_CO;
    private void Start()
    {
    }
    private void Update()
    {
        if (BlankingSound.m_CO)
        {
            if (AudioListener.volume < 1f)
            {
                AudioListener.volume += Time.deltaTime * 0.5f;
                return;
            }
            AudioSystem.BGMVolume = 1f;
            UnityEngine.Object.Destroy(this);
        }
        else
        {
            if (AudioListener.volume > 0f)
            {
                AudioListener.volume -= Time.deltaTime;
                return;
            }
            AudioSystem.BGMVolume = 0f;
            UnityEngine.Object.Destroy(this);
        }
    }
    public static void CloseSound(GameObject _g)
    {
        BlankingSound blankingSound = _g.AddComponent<BlankingSound>();
        BlankingSound.m_CO = false;
    }
    public static void OpenSound(GameObject _g)
    {
        BlankingSound blankingSound = _g.AddComponent<BlankingSound>();
        BlankingSound.m_CO = true;
    }
}
