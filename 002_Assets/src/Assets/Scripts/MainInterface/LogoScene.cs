/*
 * Runs the logo screen. Start shows the version text, starts the main music and loads a background
 * effect under the background texture. Clicking becomes possible only after OnFadeIn enables the
 * background collider. A click then loads the login scene and records an open event.
 */
using UnityEngine;

public class LogoScene : MonoBehaviour 
{
	public TweenColor   		m_pobjText;
    public UITexture            m_pobjBackground;
    public UILabel              m_pobjVersion;
	
	private GameObject	 		m_pobjBackgroundCamera;
	private Camera		 		m_3dCamera;
	
	void Start()
	{		
		string text = "ver: " + GameClient.Instance.m_strGameVersion;
		m_pobjVersion.text =  text;

        AudioSystem.PlayMainSound();
		ResourceSystem.Load("Effects/Scene_Main/Login", ( Object asset ) =>
		{
			GameObject obj = Object.Instantiate(asset) as GameObject;
			
			// The loaded effect is stored and parented under the background, and its child camera
			// is kept. This happens only once the asynchronous load calls back.
			m_pobjBackgroundCamera = obj;
            obj.transform.parent = m_pobjBackground.transform;
			
			m_3dCamera = obj.GetComponentInChildren<Camera>();
			
		});
	}
	
	void OnFadeIn()
	{
        m_pobjText.Play(true);
        // Turning on the collider here means clicks before the fade-in finishes are ignored.
        m_pobjBackground.collider.enabled = true;
	}

	void OnClick()
	{
        // Disabling the collider first stops repeated clicks from starting the login scene load
        // again.
        m_pobjBackground.collider.enabled = false;
        GameClient.Instance.LoadScene("login");

        MATPlugins.MATtrackAction(MATPlugins.EventID.Open, 0, null);
	}
}
