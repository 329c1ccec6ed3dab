/*
 * Runs the anger buff screen: three offered buffs, the player's anger count, a cooldown timer and
 * the active buff. OnLoad keeps the screen loading and requests the buff list, and OnGetBuffer
 * fills the three slots, loads their images, starts the cooldown through SetT and grays out slots
 * listed in DisableBuff. Update counts the cooldown down from real time. The exchange, buy-anger,
 * clear-cooldown and refresh actions each send a request and show a loading indicator, and their
 * handlers end it with OnLoadOK before they update labels, cash or the timer. m_JsData holds the
 * last buff list, which the exchange and clear handlers read.
 */
using UnityEngine;
using LitJson;

public class AngerMain : MonoBehaviour {
	public StringIDLabel 	m_labelContent1		;
	public StringIDLabel 	m_labelContent2		;
	public StringIDLabel 	m_labelContent3		;
	public UILabel 			m_labelCount1		;
	public UILabel 			m_labelCount2		;
	public UILabel 			m_labelCount3		;
	public UISprite 		m_spriteBtn1		;
	public UISprite 		m_spriteBtn2		;
	public UISprite 		m_spriteBtn3		;
	public UITexture 		m_texBuff1			;
	public UITexture 		m_texBuff2			;
	public UITexture 		m_texBuff3			;

	public UILabel 			m_labelAnger		;
	public GameObject       m_objBtnTimeAdd     ;
	public UITexture 		m_TexBuff 		    ;
	
	private string			m_strBuffTip = string.Empty ;
	
	/// <summary>
	/// Cooldown state: m_fSTime is the real time when SetT started the countdown, m_n32Total its
	/// length in seconds, and m_n32Time the seconds left, recomputed each frame.
	/// </summary>
	private float			m_fSTime 			;
	private int 			m_n32Time			;
	private int				m_n32Total 			;
	public UILabel 			m_labelTime 		;
	private JsonData		m_JsData 			;
	
	/// <summary>
	/// Set when a refresh is asked for during a cooldown, so that OnAckClear follows the paid clear
	/// with a refresh.
	/// </summary>
	private bool			m_bRefresh	= false ;

    /// <summary>
    /// Labels retuned for English in OnLoad, and each entry needs a StringIDLabel component.
    /// </summary>
    public GameObject[] buttonTag = new GameObject[9];
	
	void OnLoad(UISystem.LoadOperation op)
	{
		if (GameClient.Instance.m_strLanguage == "en")
		{
			// Every label gets size 28. Index 0 is then shrunk to 24 and moved, and index 8 is
			// given a left pivot and a wider line.
			for (int i = 0; i < buttonTag.Length; i++)
			{
                StringIDLabel temp = buttonTag[i].GetComponent<StringIDLabel>();
                temp.FontSize = new Vector2(28, 28);
				if (i == 0)
				{
					temp.FontSize = new Vector2(24, 24);
					temp.transform.localPosition = new Vector3(530.0f, -276.0f,-3.0f);
				} 
				if (i == 8)
				{
					temp.pivot = UIWidget.Pivot.Left;
					temp.transform.localPosition = new Vector3(-380.0f, -250.0f, -3.0f);
                    temp.lineWidth = 750;
				}
			}
		}
		// Keeps the screen in its loading state until OnGetBuffer calls OnLoadOK.
		op.bInLoading = true ;
		HttpClient.Instance.Request("dungeon.php?do=Buffer" , null , OnGetBuffer) ;
	}
	
	void OnGetBuffer(Response res)
	{
		UISystem.Instance.OnLoadOK(gameObject) ;
		
		if(res.NetError || !res.Success)
		{
			// A failed response closes the screen, and this also happens when the request came
			// from a refresh.
			UISystem.Instance.Backward(gameObject) ;
			return ;
		}
		
		m_JsData = res.Data ;
		
		// Buffers must hold at least three entries, and slot i shows the Content and Anger cost of
		// Buffers[i].
		m_labelContent1.text = m_JsData["Buffers"][0]["Content"].ToString() ;
		m_labelCount1.text = m_JsData["Buffers"][0]["Anger"].ToString() ;
		m_labelContent2.text = m_JsData["Buffers"][1]["Content"].ToString() ;
		m_labelCount2.text = m_JsData["Buffers"][1]["Anger"].ToString() ;
		m_labelContent3.text = m_JsData["Buffers"][2]["Content"].ToString() ;
		m_labelCount3.text = m_JsData["Buffers"][2]["Anger"].ToString() ;
		
		string Language = string.Empty;
		if (GameClient.Instance.m_strLanguage == "en")
		{
			Language = "_en";
			m_labelContent1.FontSize = new Vector2(28f, 28f);
			m_labelContent2.FontSize = new Vector2(28f, 28f);
			m_labelContent3.FontSize = new Vector2(28f, 28f);
			m_texBuff1.transform.localPosition = new Vector3(0, -15, -2);
			m_texBuff2.transform.localPosition = new Vector3(0, -15, -2);
			m_texBuff3.transform.localPosition = new Vector3(0, -15, -2);
		}
		// Images are looked up as Imgs/anger/ plus BuffId, plus "_en" in English, e.g. BuffId 12
		// loads Imgs/anger/12_en. A missing image hides that slot's texture.
		ResourceSystem.Load("Imgs/anger/" + m_JsData["Buffers"][0]["BuffId"].ToString() + Language , delegate (Object texture)
		{
			m_texBuff1.mainTexture = texture as Texture ;
			if(m_texBuff1.mainTexture == null)
			{
				m_texBuff1.gameObject.SetActive(false);
				DebugLog.Log("header pic " + m_JsData["Buffers"][0]["BuffId"].ToString() + Language + " is Null");
			}
		}) ;
		
		ResourceSystem.Load("Imgs/anger/" + m_JsData["Buffers"][1]["BuffId"].ToString() + Language , delegate (Object texture)
		{
			m_texBuff2.mainTexture = texture as Texture ;
			if(m_texBuff2.mainTexture == null)
			{
				m_texBuff2.gameObject.SetActive(false);
				DebugLog.Log("header pic " + m_JsData["Buffers"][1]["BuffId"].ToString() + Language + " is Null");
			}
		}) ;

		ResourceSystem.Load("Imgs/anger/" + m_JsData["Buffers"][2]["BuffId"].ToString() + Language, delegate (Object texture)
		{
			m_texBuff3.mainTexture = texture as Texture ;
			if(m_texBuff3.mainTexture == null)
			{
				m_texBuff3.gameObject.SetActive(false);
				DebugLog.Log("header pic " + m_JsData["Buffers"][2]["BuffId"].ToString() + Language + " is Null");
			}
		}) ;
		
		// A cooldown of zero or less means no timer and hides the add-time button; otherwise SetT
		// starts the countdown.
		if(int.Parse(m_JsData["BufferCd"].ToString()) <= 0)
		{
			m_n32Total = 0 ;
			m_n32Time = 0 ;
			m_objBtnTimeAdd.SetActive(false) ;
		}
		else
		{
			SetT( int.Parse( m_JsData["BufferCd"].ToString()) ) ;
		}

		// All three buttons are first reset to active, which restores slots grayed by an earlier
		// load. Each DisableBuff id then grays the first slot whose BuffId matches it.
		m_spriteBtn1.spriteName = "button_0";
		m_spriteBtn2.spriteName = "button_0";
		m_spriteBtn3.spriteName = "button_0";

		m_spriteBtn1.gameObject.transform.parent.GetComponent<BoxCollider>().enabled = true ;
		m_spriteBtn2.gameObject.transform.parent.GetComponent<BoxCollider>().enabled = true ;
		m_spriteBtn3.gameObject.transform.parent.GetComponent<BoxCollider>().enabled = true ;
		for(int i = 0 ; i < m_JsData["DisableBuff"].Count ; ++i)
		{
			if(m_JsData["DisableBuff"][i].ToString() == m_JsData["Buffers"][0]["BuffId"].ToString())
			{
				m_spriteBtn1.spriteName = "button_0_gray" ;
				m_spriteBtn1.gameObject.transform.parent.GetComponent<BoxCollider>().enabled = false ;
			}
			else if(m_JsData["DisableBuff"][i].ToString() == m_JsData["Buffers"][1]["BuffId"].ToString())
			{
				m_spriteBtn2.spriteName = "button_0_gray" ;
				m_spriteBtn2.gameObject.transform.parent.GetComponent<BoxCollider>().enabled = false ;
			}
			else if(m_JsData["DisableBuff"][i].ToString() == m_JsData["Buffers"][2]["BuffId"].ToString())
			{
				m_spriteBtn3.spriteName = "button_0_gray" ;
				m_spriteBtn3.gameObject.transform.parent.GetComponent<BoxCollider>().enabled = false ;
			}
			else
			{
				
			}
		}
		
		string name = "round_dangqianwujiacheng" + Language ;
		ResourceSystem.Load("Imgs/anger/" + name, delegate (Object texture)
		{
			m_TexBuff.mainTexture = texture as Texture ;
		}) ;
		if (m_TexBuff.mainTexture == null || (m_TexBuff.mainTexture).name == name)
		{
			m_TexBuff.transform.parent.gameObject.GetComponent<BoxCollider>().enabled = false ;
		}
	}
	
	/// <summary>
	/// Starts a countdown of t seconds from now. The label is formatted once here, and Update
	/// refreshes it after that.
	/// </summary>
	void SetT(int t)
	{
		m_n32Time = t ;
		m_n32Total = t ;
		m_fSTime = Time.realtimeSinceStartup;

		if(t > 0)
		{
			m_objBtnTimeAdd.SetActive(true) ;
			m_labelTime.text = ShowTime(t) ;
		}
		else
		{
			m_objBtnTimeAdd.SetActive(false) ;
			m_labelTime.text = "00:00:00" ;
		}
	}

	/// <summary>
	/// Formats seconds as HH:MM:SS and drops the hour part when it is zero. 3725 splits into 1, 2
	/// and 5 and returns "01:02:05". 125 gives hours 0, so stime stays null, which concatenates as
	/// empty and returns "02:05". Hours of two or more digits are kept as they are.
	/// </summary>
	string ShowTime(int t)
	{
		string stime = null ;
		
		string m_h = ((int)(t / 3600)).ToString() ;
		string m_m = ((int)((t % 3600) / 60)).ToString() ;
		string m_s = ((int)((t % 3600) % 60)).ToString() ;
		
		if(m_h.Length >= 2)
		{
			stime = m_h + ":";
		}
		else if(int.Parse(m_h) != 0 && m_h.Length == 1)
		{
			stime = "0" + m_h + ":";
		}

		if(m_m.Length == 2)
		{
			stime = stime + m_m + ":";
		}
		else
		{
			stime = stime + "0" + m_m + ":";
		}
		
		if(m_s.Length == 2)
		{
			stime += m_s ;
		}
		else
		{
			stime = stime + "0" + m_s ;
		}
		
		return stime ;
	}
	
	void Update()
	{
		// Seconds left are worked out from elapsed real time rather than counted down, so frame
		// rate does not matter. E.g. a total of 100 with 30.4 s elapsed gives (int)69.6 = 69.
		m_n32Time = (int)(m_n32Total - (Time.realtimeSinceStartup - m_fSTime));
		if(m_n32Time > 0)
		{
			m_labelTime.text = ShowTime(m_n32Time) ;
		}
		else
		{
			// When time is up the state is zeroed and the add-time button hidden. This also stops
			// OnClickRefresh from going through the clear dialog.
			m_n32Total = 0 ;
			m_n32Time = 0 ;
			m_objBtnTimeAdd.SetActive(false) ;
			m_labelTime.text = "00:00:00" ;
		}
	}
	
	public void SetBuffShow(string buffid , string tip)
	{
		// A null id only clears the active-buff texture and leaves the tip and the collider
		// unchanged.
		if(buffid == null)
		{
			m_TexBuff.mainTexture = null ;
			return ;
		}
		
		m_TexBuff.transform.parent.gameObject.GetComponent<BoxCollider>().enabled = true ;
		m_strBuffTip = tip ;
		
		string Language = string.Empty;
		if (GameClient.Instance.m_strLanguage == "en")
		{
			Language = "_en";
		}
		ResourceSystem.Load("Imgs/anger/" + buffid + Language , delegate (Object texture)
		{
			m_TexBuff.mainTexture = texture as Texture ;
			if(m_TexBuff.mainTexture == null)
			{
				DebugLog.Log("header pic " + buffid + " is Null");
			}
		}) ;
	}
	
	void OnClickBuffShow()
	{
		UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox" , delegate (GameObject layer)
		{
			Alpha_MsgBox script = layer.GetComponent<Alpha_MsgBox>() ;
			script.setInfoText(m_strBuffTip) ;
			script.setHintsID("dialog_sclose") ;
		}) ;
	}
	
//	button	
	void OnClickBack()
	{
		UISystem.Instance.Backward(gameObject) ;
	}

	void OnClickAdd()
	{
		UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_Buy_MsgBox", delegate(GameObject layer) 
		{
			Agree_Cancel_Buy_MsgBox script = layer.GetComponent<Agree_Cancel_Buy_MsgBox>();
			script.Init("buyAngerTips") ;
			script.SetCallback(OnBuy) ;			
		});
	}	
	
	void OnBuy(int ret)
	{
		// Only ret 1 sends the purchase, and any other result from the dialog is ignored.
		if(ret == 1)
		{
			HttpClient.Instance.Request("dungeon.php?do=BuyAnger" , null , OnAckBuy) ;
			UISystem.Instance.ShowLoading(gameObject) ;
		}
	}
	
	void OnAckBuy(Response res)
	{
		UISystem.Instance.OnLoadOK(gameObject) ;
		if(res.NetError || !res.Success)
		{
			return ;
		}
		
		// The response's Cash is the amount spent and is taken off the cached balance, while Anger
		// is the new total shown in the label.
		UserData.Instance.Info.Cash -= int.Parse(res.Data["Cash"].ToString()) ;
		
		m_labelAnger.text = res.Data["Anger"].ToString() ;
	}

	void OnClickExchange1()
	{
		OnExchange(m_JsData["Buffers"][0]["BuffId"].ToString() , m_JsData["Buffers"][0]["Content"].ToString() , int.Parse(m_JsData["Buffers"][0]["Anger"].ToString())) ;
	}
	
	void OnClickExchange2()
	{
		OnExchange(m_JsData["Buffers"][1]["BuffId"].ToString() , m_JsData["Buffers"][1]["Content"].ToString() , int.Parse(m_JsData["Buffers"][1]["Anger"].ToString())) ;
	}
	
	void OnClickExchange3()
	{
		OnExchange(m_JsData["Buffers"][2]["BuffId"].ToString() , m_JsData["Buffers"][2]["Content"].ToString() , int.Parse(m_JsData["Buffers"][2]["Anger"].ToString())) ;
	}
	
	/// <summary>
	/// Buys buff id for anger points. On success, tip becomes the text shown for the active buff.
	/// </summary>
	void OnExchange(string id , string tip , int anger)
	{
		WWWForm form = new WWWForm() ;
		form.AddField("BuffId" , id) ;

		HttpClient.Instance.Request("dungeon.php?do=BuyBuffer" , form , delegate(Response res)
		{
			UISystem.Instance.OnLoadOK(gameObject) ;
			if(res.NetError || !res.Success)
			{
				return ;
			}
			
			// Uses the same graying rule as OnGetBuffer, but matches the server's updated
			// DisableBuff list against the slots in m_JsData.
			for(int i = 0 ; i < res.Data["DisableBuff"].Count ; ++i)
			{
				if(res.Data["DisableBuff"][i].ToString() == m_JsData["Buffers"][0]["BuffId"].ToString())
				{
					m_spriteBtn1.spriteName = "button_0_gray" ;
					m_spriteBtn1.gameObject.transform.parent.GetComponent<BoxCollider>().enabled = false ;
				}
				else if(res.Data["DisableBuff"][i].ToString() == m_JsData["Buffers"][1]["BuffId"].ToString())
				{
					m_spriteBtn2.spriteName = "button_0_gray" ;
					m_spriteBtn2.gameObject.transform.parent.GetComponent<BoxCollider>().enabled = false ;
				}
				else if(res.Data["DisableBuff"][i].ToString() == m_JsData["Buffers"][2]["BuffId"].ToString())
				{
					m_spriteBtn3.spriteName = "button_0_gray" ;
					m_spriteBtn3.gameObject.transform.parent.GetComponent<BoxCollider>().enabled = false ;
				}
				else
				{
					
				}
			}
			
			SetBuffShow(id , tip) ;
			// The anger label also serves as the current balance. It must parse as an integer, and
			// the cost is subtracted locally, e.g. 50 minus 20 shows 30.
			m_labelAnger.text = (int.Parse(m_labelAnger.text) - anger).ToString() ;
			
		}) ;
		UISystem.Instance.ShowLoading(gameObject) ;
	}
	
	void OnClickClear()
	{
		UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_Buy_MsgBox", delegate(GameObject layer) 
		{
			Agree_Cancel_Buy_MsgBox script = layer.GetComponent<Agree_Cancel_Buy_MsgBox>();
			string[] info = new string[2];
			// The cost is the number of started CdTime blocks left, rounded up, times CdCash. 130
			// s left with CdTime 60 gives 2 + 1 = 3 blocks, and with CdCash 10 the cost is 30.
			info[0] = ((m_n32Time / int.Parse(m_JsData["CdTime"].ToString()) + (m_n32Time % int.Parse(m_JsData["CdTime"].ToString()) == 0 ? 0 : 1)) * int.Parse(m_JsData["CdCash"].ToString())).ToString();
			script.Init("clearBufferCDDesc$0" , info) ;
			script.SetCallback(OnClear) ;			
		});
	}	
	
	void OnClear(int ret)
	{	
		if(ret == 1)
		{
			HttpClient.Instance.Request("dungeon.php?do=ClearBufferCd" , null , OnAckClear) ;
			UISystem.Instance.ShowLoading(gameObject) ;
		}
	}
	
	void OnAckClear(Response res)
	{
		UISystem.Instance.OnLoadOK(gameObject) ;
		if(res.NetError || !res.Success)
		{
			return ;
		}
		
		UserData.Instance.Info.Cash -= int.Parse(res.Data["Cash"].ToString()) ;
		
		SetT(0) ;
		
		// If OnClickRefresh started the clear, the refresh is sent now, and its response reloads
		// the whole buff list through OnGetBuffer.
		if(m_bRefresh)
		{
			m_bRefresh = false ;
			HttpClient.Instance.Request("dungeon.php?do=RefreshBuffer" , null , OnGetBuffer) ;
			UISystem.Instance.ShowLoading(gameObject) ;
		}
	}
	
	void OnClickRefresh()
	{
		// An active add-time button means a cooldown is running, so the refresh goes through the
		// paid clear dialog first.
		if(m_objBtnTimeAdd.activeSelf)
		{
			m_bRefresh = true ;
			OnClickClear() ;
			return ;
		}
		
		HttpClient.Instance.Request("dungeon.php?do=RefreshBuffer" , null , OnGetBuffer) ;
		UISystem.Instance.ShowLoading(gameObject) ;
	}
	
}
