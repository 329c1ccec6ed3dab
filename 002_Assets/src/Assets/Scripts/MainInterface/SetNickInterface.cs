/*
 * Drives nickname creation. OnLoad sets up language-specific widgets and loads the surname and
 * first-name tables in a chain, each after the last. It selects male by default and reports a lost
 * point to the server. Sex buttons and the random button build names from those tables.
 * OnClickStart checks the name, posts it with sex and invite code, and on success saves a login
 * flag and loads the update scene.
 */
using UnityEngine;
using LitJson;

public class SetNickInterface : MonoBehaviour 
{
    public UISprite       		m_objWomanBackground;
    public UISprite      		m_objManBackground;
    public UIInput				m_objName;
	public UIInput				m_objCode;
	
	public GameObject			m_objRandomButton;
	
	public GameObject			m_objLeft;
	public GameObject			m_objRight;
	
	public GameObject 			m_inviteCodeLabel;
	public GameObject 			m_inviteCodeInput;
	
	private JsonData   			m_objLastNameTable;
	private JsonData   			m_objManNameTable;
	private JsonData   			m_objWomanNameTable;
	
	public GameObject[] 		buttonTag = new GameObject[2];
	public float				m_fKeyboardHeight = 250;

	private int					m_n32Sex;
	
	void OnLoad(UISystem.LoadOperation op)
	{
    	if(GameClient.Instance.m_strLanguage == "en")
		{
			for (int i = 0; i < buttonTag.Length; ++i) {
				StringIDLabel button = buttonTag[i].GetComponent<StringIDLabel>();
				button.FontSize = new Vector2(40f,40f);
			}
		}
		
		m_objCode.text = string.Empty;
		// The random-name button and the automatic random names appear only for "chs", "cht" and
		// "en".
		if (GameClient.Instance.m_strLanguage == "chs"
			|| GameClient.Instance.m_strLanguage == "cht"
			|| GameClient.Instance.m_strLanguage == "en") 
		{
			m_objRandomButton.SetActive(true);
		}
		
		string filename = "last_name_" + Singleton<LanguageSystem>.Instance.CurrentLanguage;
		// Each name table loads only inside the previous one's callback: surname, then male, then
		// female. A null asset at any step stops the later loads.
		ResourceSystem.Load("Language/" + filename,  delegate(Object asset)  
			{
				if(asset == null)
					return;
				
				TextAsset asset_text = asset as TextAsset;
				
				m_objLastNameTable = JsonMapper.ToObject(asset_text.text);
				
				Resources.UnloadAsset(asset_text); 
				
				filename = "man_name_" + Singleton<LanguageSystem>.Instance.CurrentLanguage;
				ResourceSystem.Load("Language/" + filename,  delegate(Object PMan)
					{
						if(PMan == null)
							return;
						asset_text = PMan as TextAsset;
					
						m_objManNameTable = JsonMapper.ToObject(asset_text.text);
					
						Resources.UnloadAsset(asset_text); 
						
						filename = "woman_name_" + Singleton<LanguageSystem>.Instance.CurrentLanguage;
						ResourceSystem.Load("Language/" + filename,  delegate(Object object4)
						{
							if(object4 == null)
								return;
							
							asset_text = object4 as TextAsset;
						
							m_objWomanNameTable = JsonMapper.ToObject(asset_text.text);
						
							Resources.UnloadAsset(asset_text); 
						}) ;
				}) ;
				
				// Load completion is reported once the surname table is parsed, without waiting
				// for the male and female tables.
				UISystem.Instance.OnLoadOK(this.gameObject);
	
			} );
		
		// Male is the default sex. For the three random-name languages this also fills in a random
		// name.
		OnClickMan();
		
		WWWForm form = new WWWForm();
		form.AddField("LostPoint", "1");
		HttpClient.Instance.Request("user.php?do=EditLostPoint", form, OnAckLostPoint);
		//DataCountly
		Umeng.Analytics.Event("reg_success");
	}
	
	private void OnAckLostPoint(Response res)
	{
		DebugLog.Log("Receive Lost Point ");
	}
	
	/// <summary>
	/// Every frame, while the name input is selected the panel is raised to m_fKeyboardHeight and
	/// the side objects are hidden. Otherwise both are restored.
	/// </summary>
	void Update()
	{
		Vector3 pos = this.transform.localPosition;
		if(m_objName.selected)
		{
			pos.y = m_fKeyboardHeight;
			m_objLeft.SetActive(false);
			m_objRight.SetActive(false);
		}
		else
		{
			m_objLeft.SetActive(true);
			m_objRight.SetActive(true);
			pos.y = 0;
		}
		
		this.transform.localPosition = pos;
	}
	
	void OnClickStart()
	{
		string strName = m_objName.text.Trim();
		// Names are rejected when empty after trimming, when they fail the font character check,
		// or when they contain an ASCII or full-width comma.
		if (string.IsNullOrEmpty(strName) || !Common.CheckStringIllegal(strName, m_objName.label.font)
		    || strName.IndexOf(',') != -1 || strName.IndexOf('，') != -1)
		{
			RenbemexSDK.ShowAlphaMsgBox("login_gameNameErr");
			return ;
		}
		
		// Any non-empty result from the sensitive-word filter means the name matched, so it is
		// refused.
		string sensitiveText = Singleton<LanguageSystem>.Instance.Sensitive.GetSensitiveString(strName);
		if (!string.IsNullOrEmpty(sensitiveText))
		{
			RenbemexSDK.ShowAlphaMsgBox("sensitive_filter");
			return;
		}
		
		WWWForm form = new WWWForm();
		form.AddField("NickName", strName);
		
		//邀请码
		if (GameClient.Instance.isMaster)
		{
			form.AddField("InviteCode", m_objCode.text);
		}
		else if (!string.IsNullOrEmpty(UserPassportData.Invitation))
		{
			form.AddField("InviteCode", UserPassportData.Invitation);
		}
		//性别默认为男
		form.AddField("Sex", m_n32Sex.ToString());
		
		HttpClient.Instance.Request("user.php?do=EditNickName", form, OnAckEnterGame);
		
		UISystem.Instance.ShowLoading(this.gameObject);
	}

	private void OnAckEnterGame(Response res)
	{
		UISystem.Instance.OnLoadOK(this.gameObject);
		// A server rejection without a network error replaces the field with a new random name,
		// while a network error leaves the name as typed.
		if(!res.Success)
		{
			if (!res.NetError)
				OnClickRandom();
			
			return ;
		}
		else
		{
			if (GameClient.Instance.isMaster)
			{
				// Master builds need an extra Pcheck before entering the game. If it fails, the
				// name is cleared and the player stays on this screen.
				Master.Pcheck(delegate(Response retPcheck) {
					
					UISystem.Instance.OnLoadOK(this.gameObject);
					if (!retPcheck.Success)
					{
						m_objName.text = string.Empty;
						return ;
					}
					
					UISystem.Instance.OnLoadOK(this.gameObject);
					PlayerPrefs.SetString("loginedGame", "true");
					PlayerPrefs.Save();
					
					WWWForm form = new WWWForm();
					form.AddField("LostPoint", "2");
					HttpClient.Instance.Request("user.php?do=EditLostPoint", form, null);
					
					GameClient.Instance.LoadScene("update");
					
					//DataCounty
					Umeng.Analytics.Event("createcharacter_success");
				});
			}
			else
			{
				PlayerPrefs.SetString("loginedGame", "true");
				PlayerPrefs.Save();
				
				// The lost-point 2 report is sent with no callback, so scene loading does not wait
				// for it.
				WWWForm form = new WWWForm();
				form.AddField("LostPoint", "2");
				HttpClient.Instance.Request("user.php?do=EditLostPoint", form, null);
				
				GameClient.Instance.LoadScene("update");
					
				DebugLog.LogWarning("--------Register-----------");
				MATPlugins.MATtrackAction(MATPlugins.EventID.Register, 0, null);

				//DataCounty
				Umeng.Analytics.Event("createcharacter_success");
			}

		}
	}
	
	private void OnClickWoman()
	{	
		m_n32Sex = 1;
		
		m_objManBackground.spriteName = "background_male_1";
		m_objWomanBackground.spriteName = "background_female_2";
        m_objWomanBackground.MakePixelPerfect();
        m_objManBackground.MakePixelPerfect();
		
		if (GameClient.Instance.m_strLanguage == "chs"
			|| GameClient.Instance.m_strLanguage == "cht"
			|| GameClient.Instance.m_strLanguage == "en")
		{
			OnClickRandom();
		}
	}
	
	void OnClickRandom()
	{	
		// Random.Range with int bounds excludes the upper bound, so any index from 0 to Count-1
		// can be picked. The name is a surname followed by a first name from the table for the
		// current sex.
		string name = m_objLastNameTable["name"][Random.Range(0, m_objLastNameTable["name"].Count)].ToString();
		
		if (m_n32Sex == 0)
			name += m_objManNameTable["name"][Random.Range(0, m_objManNameTable["name"].Count)].ToString();
		else
			name += m_objWomanNameTable["name"][Random.Range(0, m_objWomanNameTable["name"].Count)].ToString();
		
		m_objName.text = name;
	}
	
	private void OnClickMan()
	{	
		m_n32Sex = 0;
		
		m_objManBackground.spriteName = "background_male_2";
		m_objWomanBackground.spriteName = "background_female_1";
		 m_objWomanBackground.MakePixelPerfect();
         m_objManBackground.MakePixelPerfect();
		
		if (GameClient.Instance.m_strLanguage == "chs"
			|| GameClient.Instance.m_strLanguage == "cht"
			|| GameClient.Instance.m_strLanguage == "en")
		{
			OnClickRandom();
		}
	}
}
