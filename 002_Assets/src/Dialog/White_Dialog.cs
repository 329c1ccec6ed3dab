/*
 * Shows one guide dialogue step with text, optional left and right portraits with names, an
 * optional card picture and a skip button. Init fills these from inherited step fields and shows
 * or hides each part. Clicking ends the current step and reports back through the stored callback.
 * Skipping destroys the dialog without calling back.
 */
using System;
using UnityEngine;

public class White_Dialog : StepDialog
{
	public StringIDLabel m_objContent;
	public UITexture m_objTexLeft;
	public UITexture m_objTexRight;
	public StringIDLabel m_objLeftName;
	public StringIDLabel m_objRightName;
	public GameObject m_objLeftNameLabel;
	public GameObject m_objRightNameLabel;
	public UITexture m_utFlyCard;

	public UISprite m_objContentBackground;

	public UIButton m_objButtonSkip;

	/// <summary>
	/// Points to the most recently initialised instance.
	/// </summary>
	public static White_Dialog s_White_Dialog;

	public override void Init(Dialogue param,string name)
	{
		s_White_Dialog = this;
		
		base.Init(param, name);
		// The fields checked here are inherited and read only after base.Init has run. If both are
		// set, the literal text is applied last.
		if( m_strId != null ){
			m_objContent.stringID = m_strId;
		}
		if( m_strContent != null ){
			m_objContent.text = m_strContent;
		}

		if( m_strLeftPerson != null ){
			ResourceSystem.Load("Imgs/GuideTex/"+m_strLeftPerson,
				( UnityEngine.Object asset ) => {
				// Loads finish later, so the callback checks that the texture component still
				// exists.
				if( asset != null && m_objTexLeft != null ){
					m_objTexLeft.mainTexture = asset as Texture;
				}
			});
			// The portrait's parent holder is what gets shown or hidden, not only the texture.
			m_objTexLeft.gameObject.transform.parent.gameObject.SetActive(true);
			m_objLeftName.text = m_strLeftName;
			m_objLeftNameLabel.SetActive(true);
		}else{
			m_objTexLeft.gameObject.transform.parent.gameObject.SetActive(false);
			m_objLeftNameLabel.SetActive(false);
		}
		if( m_strRightPerson != null ){
			ResourceSystem.Load("Imgs/GuideTex/"+m_strRightPerson,
				( UnityEngine.Object asset ) => {
				if( asset != null && m_objTexRight != null ){
					m_objTexRight.mainTexture = asset as Texture;
				}
			});
			m_objTexRight.gameObject.transform.parent.gameObject.SetActive(true);
			m_objRightName.text = m_strRightName;
			m_objRightNameLabel.SetActive(true);
		}else{
			m_objTexRight.gameObject.transform.parent.gameObject.SetActive(false);
			m_objRightNameLabel.SetActive(false);
		}

		if (m_strFlyCard != null) {
			m_utFlyCard.gameObject.SetActive(true);
			// The path carries a language suffix. For example card "x" with language "en" loads
			// "Imgs/GuideCard/x_en".
			ResourceSystem.Load("Imgs/GuideCard/" + m_strFlyCard+"_"+GameClient.Instance.m_strLanguage,
				(UnityEngine.Object asset) => {
					if (asset != null && m_utFlyCard != null) {
						m_utFlyCard.mainTexture = asset as Texture;
					}
				});
		
		}
		else {
			m_utFlyCard.gameObject.SetActive(false);
		}
		// The skip button is usable only in playback.
		if (m_bIsPlayback) {
			m_objButtonSkip.enabled=true;
			m_objButtonSkip.gameObject.SetActive(true);
		}
		else {
			m_objButtonSkip.enabled = false;
			m_objButtonSkip.gameObject.SetActive(false);
		}
	}

	void Update() {
		// Wraps text inside the background. For example, width 600 with the label at x 40 gives a
		// line width of 600-40-10 = 550.
		m_objContent.lineWidth = (int)(m_objContentBackground.transform.localScale.x - m_objContent.gameObject.transform.localPosition.x - 10);
	}


	public void OnClick() {
		// The current Action is finished only when no completion flash is playing. The callback
		// runs in both cases.
		if (MainInterface.S_IsCompletionFlash() == false) {
			Action.S_Action.OnFinish();
		}
		if( m_pfunCallback != null ){
			m_pfunCallback( 1 );
		}	
	}
	void OnSkip() {
		Destroy(gameObject);
	}
}
