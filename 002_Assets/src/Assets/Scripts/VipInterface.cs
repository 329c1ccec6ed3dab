/*
 * Shows the VIP page. Init starts a loading state, reads the player's VIP level and requests the
 * VIP config. OnGetVip then stores the player's cash total and the cash figures for levels 1 to 10
 * before InitInterface fills in the player summary. The page buttons keep showLv between 1 and 10,
 * and UpdateItems redraws the level text, the tier artwork and an extra line for levels 9 and 10.
 * Recharge opens the pay center, and help loads a help window under this page.
 */
using UnityEngine;
using System.Collections;

public class VipInterface : MonoBehaviour {
	public void Init()
	{
		UISystem.Instance.ShowLoading(this.gameObject);
		UserData.Instance.RequestUserInfo();
		// An empty VIP level leaves usrLv at 0; any other value must parse as an integer.
		if(UserData.Instance.Info.VipLevel!=string.Empty)
			usrLv=int.Parse(UserData.Instance.Info.VipLevel);
		HttpClient.Instance.Request("vip.php?", null, OnGetVip);
	}
	private int  usrLv;
	private int usrExp;
	private int showLv=1;
	
	//控件
	public UILabel m_pobjLvLabel;
	public UILabel m_pobjExpLabel;
	public StringIDLabel m_strLabelExp;
	public StringIDLabel m_strLabelItem1;
	public StringIDLabel m_strLabelItem2;
	public StringIDLabel[] m_strLabelVip=new StringIDLabel[5];
	public UISprite[] m_objSpriteVip= new UISprite[3];
	public UITexture[] m_objTexVip=new UITexture[2];
	public StringIDLabel m_strLabelVipOnline;
	private ArrayList expVip=new ArrayList();
	//获取VIP
	void OnGetVip(Response ret)
	{
		UISystem.Instance.OnLoadOK(this.gameObject);
		if(ret.Success)
		{
			usrExp=int.Parse(ret.Data["user"]["VipCashUp"].ToString());
			// Entries "1" to "10" of cfg are appended in order, so expVip[n-1] holds the cash
			// figure for VIP n.
			for(int i=1;i<11;i++)
			{
				expVip.Add(ret.Data["cfg"][i.ToString()]["cash"]);
			}
			InitInterface();
		}
	}
	
	//关闭
	void OnClose()
	{
		UISystem.Instance.Backward(this.gameObject);
	}
	//左翻页
	void OnPageLeft()
	{
		if(showLv==1)
			return;
		showLv--;
		UpdateItems();
	}
	//右翻页
	void OnPageRight()
	{
		if(showLv==10)
			return;
		showLv++;
		UpdateItems();
	}
	
	//初始化界面
	void InitInterface()
	{
		// The level line uses the currently shown level and its cash figure; for example, showLv 1
		// reads expVip[0].
		string[] strItem=new string[]{
			showLv.ToString(),
			expVip[showLv-1].ToString()
		};			
		m_strLabelExp.stringID="VIPINTRO1";
		m_strLabelExp.Format(strItem);
		
		string[] strItem1=new string[]{
			usrLv.ToString(),
			usrExp.ToString(),
			(usrLv+1).ToString()
		};
		
		// Level 10 has no next level, so it gets its own text. Both texts receive the same three
		// values: level, cash and next level.
		if(usrLv==10)
			m_strLabelItem1.stringID="VIPINTRO9";
		else
			m_strLabelItem1.stringID="VIPINTRO4";
		m_strLabelItem1.Format(strItem1);
		
			
		m_pobjLvLabel.text=usrLv.ToString();
		m_pobjExpLabel.text=usrExp.ToString();
		
		ResourceSystem.Load(
			Common.GetCardHeadPath(UserData.Instance.Info.Avatar,UserData.Instance.Info.Sex.ToString()), 
			(asset)=>{
			// The same avatar texture goes to both portrait slots.
			m_objTexVip[0].mainTexture =asset as Texture;
			m_objTexVip[1].mainTexture =asset as Texture;
		});
		m_strLabelVip[2].text=UserData.Instance.Info.NickName;
		m_strLabelVip[3].text="Lv:"+UserData.Instance.Info.Level;
		
		m_strLabelVipOnline.gameObject.SetActive(false);
	}
	void UpdateItems()
	{
		string strItemName="VIP"+showLv.ToString();
		m_strLabelItem2.stringID=strItemName;
		string[] strItem=new string[]{
			showLv.ToString(),
			expVip[showLv-1].ToString()
		};			
		m_strLabelExp.stringID="VIPINTRO1";
		m_strLabelExp.Format(strItem);
		// Levels 1 to 3 use the default art, 4 to 6 use tier 1, 7 to 9 use tier 2, and 10 has its
		// own. For example, showLv 7 uses head2, headbg2 and VIP7.
		if(showLv==10)
		{
			UISprite objSprite=m_objSpriteVip[0].GetComponent<UISprite>();
			objSprite.spriteName="head3";
			objSprite=m_objSpriteVip[1].GetComponent<UISprite>();
			objSprite.spriteName="headbg3";
			objSprite=m_objSpriteVip[2].GetComponent<UISprite>();
			objSprite.spriteName="VIP10";
		}
		else if(showLv>6)
		{
			UISprite objSprite=m_objSpriteVip[0].GetComponent<UISprite>();
			objSprite.spriteName="head2";
			objSprite=m_objSpriteVip[1].GetComponent<UISprite>();
			objSprite.spriteName="headbg2";
			objSprite=m_objSpriteVip[2].GetComponent<UISprite>();
			objSprite.spriteName="VIP7";
		}
		else if(showLv>3)
		{
			UISprite objSprite=m_objSpriteVip[0].GetComponent<UISprite>();
			objSprite.spriteName="head1";
			objSprite=m_objSpriteVip[1].GetComponent<UISprite>();
			objSprite.spriteName="headbg1";
			objSprite=m_objSpriteVip[2].GetComponent<UISprite>();
			objSprite.spriteName="VIP4";
		}else
		{
			UISprite objSprite=m_objSpriteVip[0].GetComponent<UISprite>();
			objSprite.spriteName="head";
			objSprite=m_objSpriteVip[1].GetComponent<UISprite>();
			objSprite.spriteName="head_bk";
			objSprite=m_objSpriteVip[2].GetComponent<UISprite>();
			objSprite.spriteName="chess_piece_player";
		}
		// Levels 9 and 10 show an extra line with the level and the player's nickname.
		if(showLv>8)
		{
			string[] strItem1=new string[]{
				showLv.ToString(),
				UserData.Instance.Info.NickName
			};			
			m_strLabelVipOnline.stringID="VIPINTRO8";
			m_strLabelVipOnline.Format(strItem1);
			m_strLabelVipOnline.gameObject.SetActive(true);
		}else
		{
			m_strLabelVipOnline.gameObject.SetActive(false);
		}
	
	}
			
	void OnGUIRecharge()
	{
		PayCenter.Open();
	}
	
	void OnClickHelp()
	{
		DebugLog.Log("htlp");
		ResourceSystem.Load("GUI/CommonWindows/HelpInfoUI",
		(prefab)=>{
			HelpInfoUI script=(GameObject.Instantiate(prefab) as GameObject).GetComponent<HelpInfoUI>();
			script.Init("31");
			script.transform.parent=this.gameObject.transform;
			script.transform.localScale= Vector3.one;
      		script.transform.localPosition= new Vector3(0,0,-500);
		});
	}

}
