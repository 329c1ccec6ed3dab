/*
 * Extends a message-box content with a second icon and title, a grayscale switch for the main
 * icon, an animated counter and an optional particle burst. Init must run before
 * SetMonochrome(false), because it saves the icon's original shader. The counter and the particles
 * are tied to the parent's slide-in. StepNumber hooks OnSliderInEvent, which requires the parent
 * to be a Slider_MsgBox. OnSliderIn plays the particles only if SetParticle(true) was called.
 */
using System;
using UnityEngine;
using LitJson;

public class RoulettePrizeMsgContent : MessageBoxContent
{
    public UITexture m_pobjTexture2;
    public StringIDLabel m_pobjTitle2;
    public TweenNumber m_pobjNumber;
    public ParticleSystem m_pobjParticle;

    private bool m_bEnableParticle = false;

    private Shader m_pobjShaderOrigin;          // 用于恢复图片材质
    public void Init(MessageBox parent)
    {
        base.Init(parent);

        m_pobjShaderOrigin = m_pobjTextureIcon.shader;
    }

    /// <summary>
    /// A null or empty path hides the second texture. Otherwise the texture loads asynchronously
    /// and the sprite icon, if there is one, is hidden.
    /// </summary>
    public void SetTexture2(string iconPath)
    {
        if (string.IsNullOrEmpty(iconPath))
        {
            m_pobjTexture2.gameObject.SetActive(false);
            return;
        }
        else
        {
            m_pobjTexture2.gameObject.SetActive(true);
            ResourceSystem.Load(iconPath,
            delegate(UnityEngine.Object asset)
            {
                m_pobjTexture2.mainTexture = asset as Texture;
            });
        }
        if (m_pobjSpriteIcon != null)
            m_pobjSpriteIcon.gameObject.SetActive(false);
    }

    public void ShowTexture2(bool bShow)
    {
        m_pobjTexture2.gameObject.SetActive(bShow);
    }

    /// <summary>
    /// Grayscale swaps in a loaded shader; turning it off restores the shader that Init saved.
    /// </summary>
    public void SetMonochrome(bool bMono)
    {
        if (bMono)
        {
            ResourceSystem.Load("Shaders/Unlit - ColorGrayed",
            delegate(UnityEngine.Object shader) {
                m_pobjTextureIcon.shader = shader as Shader;
            });
        }
        else
        {
            m_pobjTextureIcon.shader = m_pobjShaderOrigin;
        }
    }

    public void SetTitle2(string stringID)
    {
        if (string.IsNullOrEmpty(stringID))
        {
            m_pobjTitle2.gameObject.SetActive(false);
            return;
        }

        m_pobjTitle2.gameObject.SetActive(true);
        m_pobjTitle2.stringID = stringID;
    }

    public void FillTitle2(string[] paramList)
    {
        m_pobjTitle2.Format(paramList);
    }

    public void StepNumber(Int32 to)
    {
        // The counter resets to 0 with a maximum of 100. It then runs to the target over 2 seconds
        // once the parent slides in. Each call adds another handler.
        m_pobjNumber.SetCurrent(0);

        m_pobjNumber.SetMax(100);

        (m_pobjParent as Slider_MsgBox).OnSliderInEvent += delegate()
        {
            m_pobjNumber.StepTo(to, 2.0f, null);
        };
    }

    public void SetParticle(bool bEnable)
    {
        m_bEnableParticle = bEnable;
    }

    /// <summary>
    /// Plays the particles on slide-in only when SetParticle enabled them.
    /// </summary>
    void OnSliderIn()
    {
        if (m_bEnableParticle)
        {
            m_pobjParticle.Play();
        }
    }
}
