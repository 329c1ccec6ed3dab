/*
 * A guide step that shows a card image. When the dialogue names a fly card, Init loads the texture
 * "Imgs/GuideCard/<card>_<language>" asynchronously; otherwise the image object is hidden.
 */
using System;
using UnityEngine;

public class FlyDialog : StepDialog
{
    public string FlyCard
    {
        get
        {
            return this.m_strFlyCard;
        }
    }
    public UITexture m_utFlyCard;
	private void Start()
	{
	}
	public override void Init(Dialogue param, string name)
	{
		// Passing null as the name means the base class's English font adjustment never matches.
		base.Init(param, null);
		if (this.m_strFlyCard != null)
		{
			this.m_utFlyCard.gameObject.SetActive(true);
			ResourceSystem.Load("Imgs/GuideCard/" + this.m_strFlyCard + "_" + GameClient.Instance.m_strLanguage, delegate(UnityEngine.Object asset)
			{
				this.m_utFlyCard.mainTexture = (asset as Texture);
			});
		}
		else
		{
			this.m_utFlyCard.gameObject.SetActive(false);
		}
	}
}
