/*
 * Drives one stage button on the chapter map. Init binds the MapUI once. SetUnlock redraws the
 * button from stage data, either as locked (invalid background and notice) or as open (portrait,
 * stars, counter mark and type icon). It also stores the lock and maze flags that OnClick uses to
 * show a maze tip, open the stage record or load the stage. CreateEffect plays one unlock effect
 * and runs its callback when the effect ends.
 */
using UnityEngine;
using LitJson;

public class ButtonChapter : MonoBehaviour 
{
	public delegate void Callback();
	public UILabel m_pobjName;
	public StringIDLabel m_pobjName_en;	
	public UILabel m_pobjNum;
	public StringIDLabel m_pobjNotice;
	
	public UITexture m_pobjLevelPic;
	public UISprite m_pobjIconType;
	public UISprite m_pobjCounter;
	
	public UISprite[] m_pobjArrayStar = new UISprite[3];
	public UISprite m_usArrow;
	public GameObject m_pobjStar;
	public UITexture m_pobjChapterUTBk; //关卡状态图
	
	private MapUI m_pobjMap;
	private bool m_bInited;
	private bool m_bLock;
	
	private string m_strStageID;
	private Effect m_pobjChapterEffect;
	private bool m_beMaze = false;
	
	public string StageID
	{
		get{return m_strStageID;}
	}
	
	public void Init(MapUI pMap)
	{
		if(GameClient.Instance.m_strLanguage=="en")
		{
			this.m_pobjNotice.FontSize=new Vector2(24,24);
			this.m_pobjNotice.lineWidth=128;
			m_pobjName.gameObject.SetActive(false);
		    m_pobjName_en.gameObject.SetActive(true);
		}
		// The English label switch above runs on every call; only the map binding is limited to
		// the first call.
		if(m_bInited)
		{
			return;
		}		
		m_bInited = true;		
		m_pobjMap = pMap;		
		m_beMaze = false;
	}
	
	public void SetUnlock(MapDataBase.StageData data, int starCount)
	{
		SetUnlock(data, starCount, false);
	}
	
	public void ShowArrow()
	{
		m_usArrow.gameObject.SetActive(true);
	}
	
	public void SetUnlock(MapDataBase.StageData data, int starCount, bool beLock)
	{
		// OnClick reads m_bLock and m_beMaze, so both are reset on every call.
		m_bLock = beLock;
		m_pobjCounter.gameObject.SetActive(false);
		m_beMaze = false;
		if(data.isMaze == true)
			m_beMaze =true;
		m_strStageID = data.ID;		
			
		// A locked maze stage skips this branch and is drawn like an open one, while OnClick still
		// treats it as locked.
		if(beLock == true && data.isMaze == false)
		{			
				// Textures arrive through a callback, so the widget is checked again in case it is
				// gone by then.
				ResourceSystem.Load("Imgs/Maps/invalid_level_bk", (texture)=>{
					if(texture != null && m_pobjChapterUTBk != null)
					{				
						m_pobjChapterUTBk.mainTexture = texture as Texture;
					}	
				});		
							
				m_pobjName.gameObject.SetActive(true);
				m_pobjName.text = data.Name;
				if(GameClient.Instance.m_strLanguage=="en")
				{
					m_pobjName_en.text=data.Name;
					m_pobjName.gameObject.SetActive(false);
		            m_pobjName_en.gameObject.SetActive(true);
				}
				m_pobjNum.gameObject.SetActive(true);
				m_pobjNum.text = data.MapID + "-" + (data.Rank + 1);
				m_pobjIconType.gameObject.SetActive(false);
				
				m_pobjNotice.gameObject.SetActive(true);
				return;
		}
		
		m_pobjNotice.gameObject.SetActive(false);
		ResourceSystem.Load("Imgs/Maps/valid_level_bk", (texture)=>{
				if(texture != null && m_pobjChapterUTBk != null)
				{				
					m_pobjChapterUTBk.mainTexture = texture as Texture;
				}	
			});					
						
		// The language table value for the stage ID becomes the suffix of the card head image path
		// used as the portrait.
		string strIducon = StringIDTable.m_objLanguageTable[data.ID].ToString();
		m_pobjLevelPic.gameObject.SetActive(true);
		ResourceSystem.Load("Imgs/Cards/Heads/img_photoCard_" + strIducon, (texture)=>{
				if(texture != null && m_pobjLevelPic != null)
				{				
					m_pobjLevelPic.mainTexture = texture as Texture;
				}	
			});
		
		if(data.isMaze == false)
		{
			m_pobjStar.gameObject.SetActive(true);
			// Stars are only switched on here. Slots at or after starCount keep whatever sprite
			// they already had.
			for(int i = 0; i < starCount; i++)
			{
				m_pobjArrayStar[i].spriteName = "star";
			}	
		}					
			
		gameObject.SetActive(true);
		
		// 读取关卡信息
		
		UserStage stageData = UserData.Instance.Stages.GetStage(data.ID);
		if(stageData != null && stageData.hasCounter == true)
		{
			m_pobjCounter.gameObject.SetActive(true);
		}
		string strIconSurface = string.Empty;
		// Type 0 shows a disabled crown, 2 a crown and 3 a treasure; any other type hides the
		// icon.
		switch (data.Type)
		{
			case 0:
				strIconSurface = "icon_crown_disable";
				break;				
			case 2:
				strIconSurface = "icon_crown";
				break;
			case 3:
				strIconSurface = "icon_treasure";
				break;
			default:
				break;
		}		
		if(string.IsNullOrEmpty(strIconSurface) == true)
		{
			m_pobjIconType.gameObject.SetActive(false);
		}
		else
		{
			m_pobjIconType.gameObject.SetActive(true);
			m_pobjIconType.spriteName = strIconSurface;
		}
		m_pobjName.gameObject.SetActive(true);
		m_pobjName.text = data.Name;
		if(GameClient.Instance.m_strLanguage=="en")
		{
			m_pobjName_en.text=data.Name;
			m_pobjName.gameObject.SetActive(false);
		    m_pobjName_en.gameObject.SetActive(true);
		}
		m_pobjNum.gameObject.SetActive(true);
		m_pobjNum.text = data.MapID + "-" + (data.Rank + 1);
	}
	
	void OnClick()
	{
		m_usArrow.gameObject.SetActive(false);
		// A button never passed to Init has no map, so a click on it is handled like a click on a
		// locked one.
		if(m_bLock == true || m_pobjMap == null)
		{
			if(m_beMaze == true)
			{
				UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",
				(layer)=>{
					Alpha_MsgBox script = layer.GetComponent<Alpha_MsgBox>();
					script.Init("mazecleartip","dialog_sclose");
					script.SetCallback(null);
				});					
				return;
			}
			
			UISystem.Instance.CreateLayer("MapStage/StageRecord",
			(layer)=>{
				StageRecordUI script = layer.GetComponent<StageRecordUI>();
				script.Init(m_strStageID, 0);	
			});
		}else{
			m_pobjMap.LoadStage(m_strStageID);
			if(m_strStageID.Equals("3") && UserData.Instance.Info.Level<3)
					Umeng.Analytics.Event("click_point1_3");
		}
	}
	
	public void CreateEffect(Callback cb)
	{		
		if(!m_beMaze)
		{
			// The arrow shows only when the selected map ID is at most 2 and this stage ID is
			// above 2, for example map "1" with stage "5". Both IDs must parse as integers.
			if(int.Parse(m_pobjMap.SelectMapID)<=2
				&&int.Parse(this.StageID)>2)
				m_usArrow.gameObject.SetActive(true);
		}
		
		// While an effect already exists, the method returns before registering anything, so cb is
		// not called for the repeat request.
		if(m_pobjChapterEffect != null)
		{
			return;
		}
		
		Effect.Create("Misc/Unlock" ,(effect)=>{ 
			m_pobjChapterEffect = effect;
			m_pobjChapterEffect.transform.parent = this.transform;
			m_pobjChapterEffect.transform.localPosition = Vector3.zero;
			m_pobjChapterEffect.transform.localScale = Vector3.one;
			// When the effect finishes, it is destroyed first and then the caller's callback runs.
			m_pobjChapterEffect.SetCallback(()=>{
				DestroyEffect();
				if(cb != null)
				{					
					cb();
				}
			});
		});
	}
	
	void DestroyEffect()
	{
		if(m_pobjChapterEffect == null)
		{
			return;
		}
		GameObject.Destroy(m_pobjChapterEffect.gameObject);
		m_pobjChapterEffect = null;
	}
}
