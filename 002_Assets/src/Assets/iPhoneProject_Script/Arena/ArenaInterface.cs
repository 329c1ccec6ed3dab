/*
 * Sets up the arena hub screen and sends its buttons to sub-screens. OnLoad may start a one-second
 * fade-in, retunes five buttons for English, shows or hides five mode buttons from flags in
 * FunctionCtlSystem.m_objLanguageTable, repositions the grid and reports loading finished at once.
 * Each click handler opens one layer, and in English the rank and legion battles open an _en
 * variant.
 */
using UnityEngine;
using LitJson;

public class ArenaInterface : MonoBehaviour {
	public UITexture	m_texBlackPlane ;
	public UIButton 	m_btnFreeBattle ;
	public UIButton		m_btnRangeRattle;
	public UIButton 	m_btnLegionBattle ;
	public UIButton 	m_btnCardsBattle ;
	public UIButton 	m_btnRenLoad;
	public UIGrid       m_gridItem ;
    public GameObject[] buttonTag = new GameObject[5];
	void OnLoad(UISystem.LoadOperation op)
	{
		// The black plane fades from opaque to clear over one second, and only when D3CameraMoving
		// is off.
		if(!UserSettings.D3CameraMoving)
		{
			m_texBlackPlane.gameObject.SetActive(true) ;
			TweenAlpha tweenAlpha = m_texBlackPlane.GetComponent<TweenAlpha>() ;
			tweenAlpha.from = 1.0f ;
			tweenAlpha.to = 0.0f ;
			tweenAlpha.duration = 1.0f ;
			
			tweenAlpha.enabled = true ;
		}
        if (GameClient.Instance.m_strLanguage == "en")
        {
            // The loop covers exactly five entries, so buttonTag needs at least five, each with a
            // UISprite.
            for (int i = 0; i < 5; ++i)
            {
                UISprite temp = buttonTag[i].GetComponent<UISprite>();
                temp.transform.localScale = new Vector3(150f, 60f, 1f);
                temp.transform.localPosition = new Vector3(0.0f, -80.0f, -1.0f);
            }
        }
		
		// Each feature key hides its button when its value parses to 0 and shows it for any other
		// integer. A missing key only logs an error and leaves the button as it was set up, and
		// with no table at all no button changes.
		if (FunctionCtlSystem.m_objLanguageTable != null)
		{
			if (FunctionCtlSystem.m_objLanguageTable.Contains("legion_battle"))
			{
				if (int.Parse(FunctionCtlSystem.m_objLanguageTable["legion_battle"].ToString()) == 0)
				{
					m_btnLegionBattle.gameObject.SetActive(false);
				}
				else
				{
					m_btnLegionBattle.gameObject.SetActive(true);
				}
			}
			else
			{
				Debug.LogError("Can't find key: legion_battle in FunctionCtlSystem");
			}
		
			if (FunctionCtlSystem.m_objLanguageTable.Contains("cards_battle"))
			{
				if (int.Parse(FunctionCtlSystem.m_objLanguageTable["cards_battle"].ToString()) == 0)
				{
					m_btnCardsBattle.gameObject.SetActive(false);
				}
				else
				{
					m_btnCardsBattle.gameObject.SetActive(true);
				}
			}
			else
			{
				Debug.LogError("Can't find Key: cards_battle in FunctionCtlSystem");
			}
			
			if (FunctionCtlSystem.m_objLanguageTable.Contains("free_battle"))
			{
				if (int.Parse(FunctionCtlSystem.m_objLanguageTable["free_battle"].ToString()) == 0)
				{
					m_btnFreeBattle.gameObject.SetActive(false);
				}
				else
				{
					m_btnFreeBattle.gameObject.SetActive(true);
				}
			}
			else
			{
				Debug.LogError("Can't find key: free_battle in FunctionCtlSystem");
			}
			
			if (FunctionCtlSystem.m_objLanguageTable.Contains("range_battle"))
			{
				if (int.Parse(FunctionCtlSystem.m_objLanguageTable["range_battle"].ToString()) == 0)
				{
					m_btnRangeRattle.gameObject.SetActive(false);
				}
				else
				{
					m_btnRangeRattle.gameObject.SetActive(true);
				}
			}
			else
			{
				Debug.LogError("Can't find key: range_battle in FunctionCtlSystem");
			}
			if (FunctionCtlSystem.m_objLanguageTable.Contains("underdown_city"))
			{
				if (int.Parse(FunctionCtlSystem.m_objLanguageTable["underdown_city"].ToString()) == 0)
				{
					m_btnRenLoad.gameObject.SetActive(false);
				}
				else
				{
					m_btnRenLoad.gameObject.SetActive(true);
				}
			}
			else
			{
				Debug.LogError("Can't find key: underdown_city in FunctionCtlSystem");
			}
	    }
        // Runs after visibility is decided, so the grid lays out the final set of buttons.
        m_gridItem.Reposition();
		Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterArena);
		// Unlike a screen that waits for a request, this one reports loading finished before
		// OnLoad returns.
		UISystem.Instance.OnLoadOK(gameObject) ;
	}
	void OnClickFreeBattle()
	{
		UISystem.Instance.CreateLayer("Arena/FreeBattle/FreeBattle") ;
	}
	
	void OnClickRankBattle()
	{
		if(GameClient.Instance.m_strLanguage == "en")
		{
			UISystem.Instance.CreateLayer("Arena/RankBattle/RankBattle_en") ;
		}
		else
		{
			UISystem.Instance.CreateLayer("Arena/RankBattle/RankBattle") ;
		}
	}
	void OnClickMelleBattle()
	{
		UISystem.Instance.CreateLayer("Arena/Tournament/TournamentMainInterface") ;
	}
	void OnClickLegionsBattle()
	{
		if(GameClient.Instance.m_strLanguage == "en")
		{
			UISystem.Instance.CreateLayer("Arena/LegionsBattle/LegionsBattle_en") ;
		}
		else
		{
			UISystem.Instance.CreateLayer("Arena/LegionsBattle/LegionsBattle") ;
		}
	}
	void OnClickDungeon()
	{
		UISystem.Instance.CreateLayer("Arena/Dungeon/DungeonMain") ;
	}
	/// <summary>
	/// Closes this layer, then lets MainInterface take its own back step.
	/// </summary>
	void OnBackButton()
	{
		UISystem.Instance.Backward(gameObject) ;
		MainInterface.OnBackButton() ;
	}
	
	/// <summary>
	/// Turns off the fade plane that OnLoad switched on.
	/// </summary>
	void OnBlackAlphaFinish()
	{
		m_texBlackPlane.gameObject.SetActive(false) ;
	}
}
