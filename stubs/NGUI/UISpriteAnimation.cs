// Stand-in for UISpriteAnimation (NGUI 2.x): plays an atlas's frames. The blank atlas holds no frames, so a
// one-shot animation is over at its first update; a looping one plays on.
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
    public bool loop = true;
    private bool m_bActive = true;

    public bool isPlaying
    {
        get { return m_bActive; }
    }

    void Update()
    {
        if (!loop)
        {
            m_bActive = false;
        }
    }
}
