/*
 * Builds a popup listing sweep rewards. Init creates one prefab row per line: a red congratulation
 * header, then coins, exp and anger, then one row per card and one per chip reward; the grid is
 * then laid out. Each row gets this popup through ShowItem.Init. A click on the popup destroys it
 * and copies level and experience from the stored result into UserData.
 */
using UnityEngine;
using LitJson;

public class ShowSweepResult : MonoBehaviour {

	public GameObject m_objItemPrefab;

	public UIGrid m_objGrid;

	private JsonData m_Jsdata;

	public void Init(JsonData data)
	{
		m_Jsdata=data;
		string str1;
		// Rows are named "kind_index", e.g. the third card row is "4_2", so name order keeps the
		// award kinds grouped.
		GameObject GO0=UnityEngine.Object.Instantiate(m_objItemPrefab) as GameObject;
		StringIDLabel label0=GO0.GetComponent<StringIDLabel>();
		GO0.name="0_0";
		GO0.transform.parent=m_objGrid.transform;
		GO0.transform.localScale=new Vector3(45,45,0);
		GO0.transform.localPosition=new Vector3(0,0,-2);
		
		// The localized text is read by setting stringID. Clearing stringID before writing text
		// keeps the label on the composed string; the [rrggbb]…[-] markers are NGUI colour tags.
		label0.stringID="congratulationtoyou";
		string str0="[ff0000]"+label0.text+"[-]";
		label0.stringID=string.Empty;
		label0.text=str0;
		
		GO0.GetComponent<ShowItem>().Init(gameObject);
		
		
		
		GameObject GO1=UnityEngine.Object.Instantiate(m_objItemPrefab) as GameObject;
		StringIDLabel label1=GO1.GetComponent<StringIDLabel>();
		GO1.name="1_0";
		GO1.transform.parent=m_objGrid.transform;
		GO1.transform.localScale=new Vector3(45,45,0);
		GO1.transform.localPosition=new Vector3(0,0,-2);
		
		label1.stringID="dungeonAward1";
		str1="[000000]"+label1.text;
		label1.stringID=string.Empty;
		// The [-] at the end closes the black colour opened in str1, e.g. "[000000]<coins text> *
		// 120[-]".
		label1.text=str1+" * "+data["Award"]["Coins"].ToString()+"[-]";
		
		GO1.GetComponent<ShowItem>().Init(gameObject);
		
		GameObject GO2=UnityEngine.Object.Instantiate(m_objItemPrefab) as GameObject;
		StringIDLabel label2=GO2.GetComponent<StringIDLabel>();
		GO2.name="2_0";
		GO2.transform.parent=m_objGrid.transform;
		GO2.transform.localScale=new Vector3(45,45,0);
		GO2.transform.localPosition=new Vector3(0,0,-2);
		// The Exp label is a fixed string and is not looked up by stringID.
		str1="[000000]Exp";
		label2.stringID=string.Empty;
		label2.text=str1+" * "+data["Award"]["Exp"].ToString()+"[-]";
		
		GO2.GetComponent<ShowItem>().Init(gameObject);
		
		GameObject GO3=UnityEngine.Object.Instantiate(m_objItemPrefab) as GameObject;
		StringIDLabel label3=GO3.GetComponent<StringIDLabel>();
		GO3.name="3_0";
		GO3.transform.parent=m_objGrid.transform;
		GO3.transform.localScale=new Vector3(45,45,0);
		GO3.transform.localPosition=new Vector3(0,0,-2);
		
		label3.stringID="dungeonAnger";
		str1="[000000]"+label3.text;
		label3.stringID=string.Empty;
		label3.text=str1+" * "+data["Award"]["Anger"].ToString()+"[-]";
		
		GO3.GetComponent<ShowItem>().Init(gameObject);
		
		
		// One row per entry in Award.Cards, looked up by CardId.
		for(int i=0;i<data["Award"]["Cards"].Count;i++)
		{
			GameObject GO4=UnityEngine.Object.Instantiate(m_objItemPrefab) as GameObject;
			StringIDLabel label4=GO4.GetComponent<StringIDLabel>();
			GO4.name="4_"+i.ToString();
			GO4.transform.parent=m_objGrid.transform;
			GO4.transform.localScale=new Vector3(45,45,0);
			GO4.transform.localPosition=new Vector3(0,0,-2);
			
			
			CardInfo cardInfo=Singleton<CardDataBase>.Instance.GetCardForID(data["Award"]["Cards"][i]["CardId"].ToString());
			// An unknown card id destroys the new row, so nothing is shown for that entry.
			if(cardInfo==null)
				Destroy(GO4);
			else
			{
				// The star count picks the grade text: 3 gives "Blevel", 4 "Alevel", 5 "Slevel",
				// and any other value "Clevel". For a 4-star card named X the start is
				// "[ff0000]<Alevel> [000000]X".
				if(cardInfo.Star==3)
				{
					str1=Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Blevel");
					str1="[ff0000]"+str1+" [000000]"+cardInfo.CardName;
				}
				else if(cardInfo.Star==4)
				{
					str1=Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Alevel");
					str1="[ff0000]"+str1+" [000000]"+cardInfo.CardName;
				}
				else if(cardInfo.Star==5)
				{
					str1=Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Slevel");
					str1="[ff0000]"+str1+" [000000]"+cardInfo.CardName;
				}
				else 
				{
					str1=Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Clevel");
					str1="[ff0000]"+str1+" [000000]"+cardInfo.CardName;
				}
				
				label4.stringID=string.Empty;
				
				// A Num of 2 ends the line with " X 2".
				label4.text=str1+" "+Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_4")+" X "+data["Award"]["Cards"][i]["Num"].ToString();
				
				GO4.GetComponent<ShowItem>().Init(gameObject);
				
			}
			
			
			
		}
		
		// Chips follow the card rule, but the lookup uses ChipId and the suffix is the "chip"
		// string.
		for(int i=0;i<data["Award"]["Chips"].Count;i++)
		{
			GameObject GO7=UnityEngine.Object.Instantiate(m_objItemPrefab) as GameObject;
			StringIDLabel label7=GO7.GetComponent<StringIDLabel>();
			GO7.name="7_"+i.ToString();
			GO7.transform.parent=m_objGrid.transform;
			GO7.transform.localScale=new Vector3(45,45,0);
			GO7.transform.localPosition=new Vector3(0,0,-2);
			
			
			CardInfo cardInfo=Singleton<CardDataBase>.Instance.GetCardForID(data["Award"]["Chips"][i]["ChipId"].ToString());
			if(cardInfo==null)
				Destroy(GO7);
			else
			{
				if(cardInfo.Star==3)
				{
					str1=Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Blevel");
					str1="[ff0000]"+str1+" [000000]"+cardInfo.CardName;
				}
				else if(cardInfo.Star==4)
				{
					str1=Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Alevel");
					str1="[ff0000]"+str1+" [000000]"+cardInfo.CardName;
				}
				else if(cardInfo.Star==5)
				{
					str1=Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Slevel");
					str1="[ff0000]"+str1+" [000000]"+cardInfo.CardName;
				}
				else 
				{
					str1=Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Clevel");
					str1="[ff0000]"+str1+" [000000]"+cardInfo.CardName;
				}
				
				label7.stringID=string.Empty;
				
				label7.text=str1+" "+Singleton<LanguageSystem>.Instance.IDTable.GetUIString("chip")+" X "+data["Award"]["Chips"][i]["Num"].ToString();
				
				GO7.GetComponent<ShowItem>().Init(gameObject);
				
			}
			
			
			
		}
		
		
		
		m_objGrid.Reposition();
		
		
	}
	
	void OnClick()
	{
		// Destroy is deferred to the end of the frame, so the updates below still run.
		Destroy(gameObject);
		
		// A full user-info request is made only when the returned level is above the local one;
		// the three exp values are overwritten every time.
		if(int.Parse(m_Jsdata["UserLevelInfo"]["Level"].ToString())>UserData.Instance.Info.Level)
		{
			UserData.Instance.RequestUserInfo();
		}
		UserData.Instance.Info.Exp=int.Parse(m_Jsdata["UserLevelInfo"]["Exp"].ToString());
		UserData.Instance.Info.PrevExp=int.Parse(m_Jsdata["UserLevelInfo"]["PrevExp"].ToString());
		UserData.Instance.Info.NextExp=int.Parse(m_Jsdata["UserLevelInfo"]["NextExp"].ToString());
	}
}
