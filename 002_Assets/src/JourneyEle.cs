/*
 * Shows one journey entry in a selectable list: name, level, HP, round count, discoverer, last
 * attacker, head picture and escape state. Clicks send the entry's id to parents through
 * OnClickThieve. The entry greys itself when OnCancelSelect names its id. Its get button opens a
 * JourneykillPoint popup under the object given to setThief.
 */
using UnityEngine;
using System;
using LitJson;

public class JourneyEle : MonoBehaviour {

	public StringIDLabel m_strIDThieveType;
	public StringIDLabel m_strIDRunaway_1;
	public StringIDLabel m_strIDRunaway_2;
	public StringIDLabel m_strIDRunaway_3;	
	public StringIDLabel m_labelLevel;	
	public UILabel m_labelAttack;	
	public UILabel m_labelAttackNum;
	public StringIDLabel m_labelDiscoverer;
	public StringIDLabel m_labelLastAttack;
	public UITexture m_texHeaderPic;
	
	public TimeCountdown m_labelRunawayTime;

	public UISprite m_sprBackground;
	public UIButton m_btnGet;
		
	/// <summary>
	/// Holds the entry's UserJourneyId string, used for selection matching and the popup.
	/// </summary>
	string m_n32ID;
	
	JsonData m_JsData;

	GameObject m_parent;
		
	public void setThief(JsonData thief, bool isSelect,GameObject obj)
	{
		m_parent=obj;
		m_n32ID=thief["UserJourneyId"].ToString();
		m_JsData=thief;
		
		if(thief["JourneyName"] == null)
		{
			
			m_strIDThieveType.text = string.Empty;
		}else{
			// Grades 1 to 5 each show JourneyName. Any other grade leaves the label's previous
			// text.
			switch(int.Parse(thief["Grade"].ToString()))
			{
			case 1:
				
				m_strIDThieveType.text = thief["JourneyName"]==null?string.Empty:thief["JourneyName"].ToString();
				break;
			case 2:
				m_strIDThieveType.text = thief["JourneyName"].ToString();
				break;
			case 3:
				m_strIDThieveType.text = thief["JourneyName"].ToString();
				break;
			case 4:
				m_strIDThieveType.text = thief["JourneyName"].ToString();			
				break;
			case 5:
				m_strIDThieveType.text = thief["JourneyName"].ToString();
				break;
			}
		}

		// Exactly one state is shown. With an award ready, only the get button shows. Otherwise
		// Status "2" shows marker 2, and FleeTime of zero or less shows marker 3. Any positive
		// FleeTime shows marker 1 plus a countdown started from FleeTime.
		if(thief["enableAward"].ToString()=="1"){
			//won't be whoped off
			m_labelRunawayTime.gameObject.SetActive(false);
			m_strIDRunaway_1.gameObject.SetActive(false);
			m_strIDRunaway_2.gameObject.SetActive(false);
			m_strIDRunaway_3.gameObject.SetActive(false);
			m_btnGet.gameObject.SetActive(true);

		}else{
			m_btnGet.gameObject.SetActive(false);
			if(thief["Status"].ToString()=="2"){
				m_labelRunawayTime.gameObject.SetActive(false);
				m_strIDRunaway_1.gameObject.SetActive(false);
				m_strIDRunaway_2.gameObject.SetActive(true);
				m_strIDRunaway_3.gameObject.SetActive(false);
				
			}else if(int.Parse(thief["FleeTime"].ToString())<=0){
				//already whoped off
				m_labelRunawayTime.gameObject.SetActive(false);
				m_strIDRunaway_1.gameObject.SetActive(false);
				m_strIDRunaway_2.gameObject.SetActive(false);
				m_strIDRunaway_3.gameObject.SetActive(true);
				
			}else{
				m_labelRunawayTime.gameObject.SetActive(true);
				m_strIDRunaway_1.gameObject.SetActive(true);
				m_labelRunawayTime.setTime(int.Parse(thief["FleeTime"].ToString()));
				m_strIDRunaway_2.gameObject.SetActive(false);
				m_strIDRunaway_3.gameObject.SetActive(false);
			}
		}
		
		

		m_labelLevel.text="LEVEL."+thief["Level"].ToString();
		// HP ratios at or below 0.5 add "[-]" before the slash; for example 30/100 shows
		// "30[-]/100". The two branches build the same text. When HPCount is zero or the ratio is
		// above 0.5, plain "current/total" is shown.
		if(int.Parse(thief["HPCount"].ToString())>0&&(float)int.Parse(thief["HPCurrent"].ToString())/(float)int.Parse(thief["HPCount"].ToString())<0.5f && (float)int.Parse(thief["HPCurrent"].ToString())/(float)int.Parse(thief["HPCount"].ToString())>0.2f){
			m_labelAttack.text=thief["HPCurrent"].ToString()+"[-]"+"/"+thief["HPCount"].ToString();
		}
		else if(int.Parse(thief["HPCount"].ToString())>0&&(float)int.Parse(thief["HPCurrent"].ToString())/(float)int.Parse(thief["HPCount"].ToString())<=0.2f){
			m_labelAttack.text=thief["HPCurrent"].ToString()+"[-]"+"/"+thief["HPCount"].ToString();
		}
		else {
			m_labelAttack.text=thief["HPCurrent"].ToString()+"/"+thief["HPCount"].ToString();
		}
		m_labelAttackNum.text=thief["Round"].ToString();
		m_labelDiscoverer.text=thief["NickName"].ToString();
		m_labelLastAttack.text=thief["LastAttackerName"].ToString();

		ResourceSystem.Load( Common.GetCardHeadPath(thief["JourneyAvatar"].ToString()), 
		                    (UnityEngine.Object asset) => { 
			m_texHeaderPic.mainTexture = asset as Texture;
			});
		
		// Selected entries use the "reel" sprite and others "reel_grey". OnClick and
		// OnCancelSelect switch between the same two.
		if(isSelect)
		{
			m_sprBackground.spriteName="reel";
		}
		else
		{
			m_sprBackground.spriteName="reel_grey";
		}
			
	}
	
	void OnClick()
	{
		// Parent objects receive the id and are expected to deselect other entries.
		SendMessageUpwards("OnClickThieve", m_n32ID);
		
		m_sprBackground.spriteName="reel";
	}
	
	void OnCancelSelect(string id)
	{
		// Only the entry whose id matches goes grey.
		if(id.Equals(m_n32ID))
		{
			m_sprBackground.spriteName="reel_grey";
		}		
	}
	
	void OnClickGet(){
		// The popup is loaded asynchronously, placed under m_parent at z -100 and given this
		// entry's id.
		ResourceSystem.Load("GUI/Journey/JourneykillPoint", (UnityEngine.Object prefab) => {
			GameObject objPopup = Instantiate(prefab) as GameObject;
			objPopup.transform.parent = m_parent.transform;
			objPopup.transform.localScale = Vector3.one;
			objPopup.transform.localPosition = new Vector3(0,0,-100);
			objPopup.GetComponent<JourneykillPoint>().Init(m_n32ID);
		});
	}


}
