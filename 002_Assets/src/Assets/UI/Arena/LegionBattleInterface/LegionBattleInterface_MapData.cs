/*
 * Backs one clickable map region of the legion battle screen. Init fills it from one entry of the
 * server's map list plus the player's own record, and OnClickArea turns the map's Status into a
 * response. Depending on status and the player's standing, that response is a message box, a
 * sign-up list request that then opens SignUpBattleInterface, or the JoinOrWatchInterface popup.
 * The owning LegionsBattle supplies the parent transform for popups, the occupied-legion check and
 * map names. It also closes maps beyond its latest list through SetOpenFlag.
 */
using UnityEngine;
using LitJson;
public class LegionBattleInterface_MapData : MonoBehaviour
{
    public UISprite m_spriteEmblem;
    public UISprite m_spriteFrame;

    private string m_strMapId;
    private string m_strMapName;
	/// <summary>
	/// Name of the legion holding this map. It stays empty unless Init sees a non-zero LegionId
	/// with a name, and the click messages mention an occupant only when it is non-empty.
	/// </summary>
	private string m_strLegionname = string.Empty;

    /// <summary>
    /// When false, every click shows a message box and stops. Init resets it to true, and
    /// LegionsBattle closes slots its latest response did not reach.
    /// </summary>
    private bool m_bOpen = true;
	
    /// <summary>
    /// Owning screen; clicks use it for IsOccupited, FindMapName and as the parent of popups, so it
    /// must be assigned.
    /// </summary>
    public LegionsBattle m_scriptInterface;

    /// <summary>
    /// Map entry and player record from the last Init, read later by OnClickArea and
    /// OnAckClickArea.
    /// </summary>
    private JsonData m_JsData;
    private JsonData m_JsMy;

	public UISprite m_uiSpriteBattle;
	public GameObject m_playButton;

    public bool GetOpenFlag()
    {
        return m_bOpen;
    }
    
    public void SetOpenFlag( bool flag ) 
    {
        m_bOpen = flag;
    }
    
    public void Init(JsonData data , JsonData my )
    {
        m_strMapId = data["Id"].ToString();
        m_JsMy = my;
		
		m_JsData = data;

        m_strMapName = Singleton<MapDataBase>.Instance.GetMapData(m_strMapId).Name;
        m_bOpen = true ;
        // Both a non-zero LegionId and a non-empty name are needed to show the emblem. For
        // example, Emblem "5" and EmblemLevel "2" give the sprites "badge5.jpg" and
        // "legion_frame02".
        if( data["LegionId"].ToString() != "0"&& data["LegionName"].ToString()!=string.Empty)
        {
            m_strLegionname = data["LegionName"].ToString();
            m_spriteEmblem.spriteName = "badge" + data["Emblem"].ToString() + ".jpg";
            m_spriteFrame.spriteName = "legion_frame0" + data["EmblemLevel"].ToString();
			
			m_spriteFrame.transform.parent.gameObject.SetActive(true);
			m_uiSpriteBattle.gameObject.SetActive(false);
        }
		
		// Status "3" or "4" is checked after the ownership block and overrides it, showing the
		// battle sprite instead of the emblem frame.
		if(data["Status"].ToString() == "4")
		{
			m_uiSpriteBattle.gameObject.SetActive(true);
			m_spriteFrame.transform.parent.gameObject.SetActive(false);
		}
		
		if(data["Status"].ToString() == "3")
		{
			m_uiSpriteBattle.gameObject.SetActive(true);
			m_spriteFrame.transform.parent.gameObject.SetActive(false);
		}
    }
  
    /// <summary>
    /// Checks run in order, and the first that applies shows its message and returns. Only a status
    /// "1" map, clicked by a player who passes every check, reaches the network request.
    /// </summary>
    public void OnClickArea()
    {
        if(!m_bOpen)
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",(layer)=>
            {
                Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
                msgBox.Init("corpsMapInfo3","dialog_sclose");
            });
            return;
        }
        
        // For status "1", the player must belong to a legion, that legion must hold none of the
        // listed maps and must not have signed up already (IsBaoming), and Duty must be "1" or
        // "2".
        if(m_JsData["Status"].ToString()=="1")
        {
            if( m_JsMy["LegionId"].ToString() == "0")
            {
                UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer)=>
                {
                    Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
                    msgBox.Init("corpsMapInfo5","dialog_sclose");
                    // The occupant line is appended only when Init recorded a holder.
                    if( m_strLegionname != string.Empty )
                    {
                        string accupylegion = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("placebeaccoupy");
                        string accupy = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("accupy");
                        msgBox.appendText("\n"+accupylegion + " " + m_strLegionname + " " + accupy);
                    }
                });
                return;
            }
            
            if( m_scriptInterface.IsOccupited(m_JsMy["LegionId"].ToString()))
            {
                UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer)=>
                {
                    Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
                    msgBox.Init("corpsMapInfo8","dialog_sclose");
                });
                return;
            }
            if( (bool)m_JsMy["IsBaoming"])
            {
				// The values are built before the box is created and captured by the callback.
				// They fill the message's format slots with the "Mapping" label and the name of
				// the map the legion already signed up for.
				string[] values = new string[2];
				values[0] = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Mapping" + m_JsMy["MapId"].ToString());
				values[1] = m_scriptInterface.FindMapName(m_JsMy["MapId"].ToString());
				
				UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer)=>
                {
                    Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
                    msgBox.Init("corpsMapInfo6","dialog_sclose");
                    msgBox.setFormatInfo(values);
                });
                return;
            }
            
            if( (m_JsMy["Duty"].ToString() != "1") && (m_JsMy["Duty"].ToString() != "2") )
            {
                UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer)=>
                {
                    Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
                    msgBox.Init("corpsMapInfo7","dialog_sclose");
                });
                return;
            }
            // Sends this map's Id; OnAckClickArea dismisses the loading indicator shown here.
            WWWForm vs1 = new WWWForm();
            vs1.AddField("Id" , m_strMapId);
            HttpClient.Instance.Request("legionattack.php?do=bmlist", vs1, OnAckClickArea);
        
            UISystem.Instance.ShowLoading(null);
            return;
        }
        if(m_JsData["Status"].ToString()=="2")
        {
			// The five format values, in order: Time, the attacker's Name and Coins, then the
			// defender's Name and Coins.
			string[] values = new string[5];
            values[0] = m_JsData["Time"].ToString();
            values[1] = m_JsData["AttackLegion"]["Name"].ToString();
            values[2] = m_JsData["AttackLegion"]["Coins"].ToString();
            values[3] = m_JsData["DefendLegion"]["Name"].ToString();
            values[4] = m_JsData["DefendLegion"]["Coins"].ToString();
			
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer)=>
            {
                Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
                msgBox.Init("corpsMapInfo4","dialog_sclose");
                msgBox.setFormatInfo(values);
            });
            return;
        }
        if(m_JsData["Status"].ToString()=="3")
        {
			// Status "3" opens the join-or-watch popup under the LegionsBattle object at z -40,
			// passing the same entry and player record.
			ResourceSystem.Load( "GUI/Arena/LegionsBattle/JoinOrWatchInterface" , ( prefab)=>{
					
				GameObject button = GameObject.Instantiate( prefab ) as GameObject;
				
				button.transform.parent = m_scriptInterface.gameObject.transform;
				
				button.transform.localScale = Vector3.one;
				button.transform.localPosition = new Vector3( 0f , 0f , -40f );
				
				button.GetComponent<JoinOrWatchInterface>().Init(m_JsData, m_JsMy);
			});
            return;
        }
        if(m_JsData["Status"].ToString()=="4")
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer)=>
            {
                Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
                msgBox.Init("corpsMapInfo2","dialog_sclose");
            });
            return;
        }
        if(m_JsData["Status"].ToString()=="5")
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer)=>
            {
                Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
                msgBox.Init("corpsMapInfo1","dialog_sclose");
            });
            return;
        }
        // Status "5" and "6" show the same message; any status not handled above does nothing.
        if(m_JsData["Status"].ToString()=="6")
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer)=>
            {
                Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
                msgBox.Init("corpsMapInfo1","dialog_sclose");
            });
            return;
        }
    }
    
    /// <summary>
    /// Dismisses the loading indicator before checking the result, so a failed request leaves the
    /// map screen as it was.
    /// </summary>
    private void OnAckClickArea( Response res )
    {
        UISystem.Instance.OnLoadOK( null );
        if( res.NetError || !res.Success )
        {
            return;
        }
        
        // Status is read again because Init may have stored a new entry while the request was
        // pending. Only a map still in status "1" opens the sign-up window.
        if(m_JsData["Status"].ToString() == "1" )
        {
            ResourceSystem.Load( "GUI/Arena/LegionsBattle/SignUpBattleInterface" , ( prefab)=>{
                
                GameObject button = GameObject.Instantiate( prefab ) as GameObject;
                
                button.transform.parent = m_scriptInterface.gameObject.transform;
                
                button.transform.localScale = Vector3.one;
                button.transform.localPosition = new Vector3( 0f , 0f , -40f );
                
                button.GetComponent<SignUpBattleInterface>().Init(res.Data , m_JsData["Time"].ToString() ,  m_strMapName , m_strMapId , m_strLegionname);
            });
        }
    }

    /// <summary>
    /// Builds the text from two UI strings with the holder's name between them, without the spaces
    /// that the status "1" message adds.
    /// </summary>
    private void OnClickLegionIcon()
    {
		
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer)=>
        {
            Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
			
			string accupyLegion = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("countrybeoccupy");
			string accupy = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("accupy");
            msgBox.setInfoText(accupyLegion + m_strLegionname + accupy);
            
            msgBox.setHintsID("dialog_sclose");
        });
    }
	
	/// <summary>
	/// Opens the battle video list for this map's Id; LegionsBattle shows this map's play button
	/// only in playback mode.
	/// </summary>
	public void OnClickBattlePlay()
	{
		UISystem.Instance.CreateLayer("Arena/LegionsBattle/VideoListInterface",(layer)=>
        {
			LegionsVideoList videolist = layer.GetComponent<LegionsVideoList>();
			videolist.Init(m_strMapId);
		});
	}
}
