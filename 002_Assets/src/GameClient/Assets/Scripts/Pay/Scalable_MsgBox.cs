/*
 * Pop-up text box that scales in, then fades and moves away, then removes itself. PlayAction
 * enables the scale tween. OnFinishScale waits 0.2 seconds before PlayDisappear enables both alpha
 * tweens and the position tween. OnFinshAlpha then destroys the object.
 */
using UnityEngine;

public class Scalable_MsgBox : MessageBox
{
	
    public UISprite m_usBackground          = null;
    public StringIDLabel m_IDLbContent      = null;
    public TweenScale m_twScale             = null;
    public TweenAlpha m_twSpriteAlpha       = null;
    public TweenAlpha m_twLabelAlpha        = null;
    public TweenPosition m_twPosition       = null;

	void Start()
    {
    }

    public void SetContentIDString(string id)
    {
        m_IDLbContent.stringID = id;
        BKShrinkage();
    }

    public void SetContent(string txt)
    {
        // An empty string leaves the current text unchanged.
        if (txt == string.Empty) return;

        m_IDLbContent.text = txt;
        BKShrinkage();
    }
	
	public void PlayAction()
	{
        m_twScale.enabled = true;
	}
	
	void OnFinishScale()
	{
		Invoke("PlayDisappear",0.2f);
	}
	
	void OnFinshAlpha()
	{
		Destroy(this.gameObject);
	}

    void PlayDisappear()
    {
        m_twLabelAlpha.enabled = true;
        m_twSpriteAlpha.enabled = true;
        m_twPosition.enabled = true;
    }
    
    void BKShrinkage()
    {
        Vector2 a = m_IDLbContent.font.CalculatePrintedSize(m_IDLbContent.text, true, UIFont.SymbolStyle.None); 
    }

    void Test()
    {
        m_IDLbContent.text = "I'm a programmer!";
        BKShrinkage();
        PlayAction();
    }
}
