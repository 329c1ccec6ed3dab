// Stand-in for UITexture (NGUI 2.x): a widget showing a texture with a shader, NGUI's one default shader at first.
using UnityEngine;

public class UITexture : UIWidget
{
    private Texture m_pobjTexture;
    private static Shader s_pobjDefaultShader;
    private Shader m_pobjShader = s_pobjDefaultShader ??= new Shader();

    public Texture mainTexture
    {
        get { return m_pobjTexture; }
        set { m_pobjTexture = value; }
    }

    public Shader shader
    {
        get { return m_pobjShader; }
        set { m_pobjShader = value; }
    }

    public override void MakePixelPerfect()
    {
        if (m_pobjTexture != null)
        {
            transform.localScale = new Vector3(m_pobjTexture.width, m_pobjTexture.height, 1f);
        }
        base.MakePixelPerfect();
    }
}
