/*
 * Sets up and runs the end-of-battle result box. Init chooses one of four award panels from the
 * battle type, the win flag and the static s_isMap flag, then sets the win or lose sprite and
 * plays the matching music. The Set methods fill in the coins, experience, hint, points, time and
 * anger labels. Each button closes the box through WaitExecution, which reports code 1 to the
 * callback and shows MapUI again one frame later. The buttons shown after a loss on the map also
 * open the strengthen, store or stage-record layer.
 */
using UnityEngine;
using System.Collections;

public class Battle_Result_MsgBox : MessageBox
{
	public UISprite 		        m_pobjSpriteWinLarge		= null;
	public UILabel  		        m_pobjLabelCoins 			= null;
	public UILabel 			        m_pobjLabelCoins2 			= null;
	public UILabel                  m_pobjLabelCoins4 			= null;
	public UILabel                  m_pobjLabelExp4 			= null;
	public UILabel 			        m_pobjLabelExp2 			= null;
	public UILabel 			        m_pobjLabelExp				= null;
	public UILabel                  m_pobjLabelCoin3            = null;
	public UILabel                  m_pobjLabelExp3             = null;
	public UILabel					m_pobjAnger					= null;
    public StringIDLabel            m_pobjLabelHint				= null;
	
	public GameObject                       m_objAwards2 = null;
	public GameObject                       m_objAwards1 = null;
	public GameObject                       m_objAwards3 = null;
	public GameObject                       m_objAwards4 = null;
	public GameObject                       m_objt = null;

    /// <summary>
    /// Callers set this before Init to mark a battle started from the map. Init reads it and then
    /// always resets it to false, so it must be set again before every Init.
    /// </summary>
    public static bool s_isMap = false;

    public GameObject                       m_StrengthenButton = null;
    public GameObject                       m_DrawButton = null;
    public GameObject                       m_HelpButton = null;
    public UILabel                          m_labelTimeTxt = null;
    public UILabel                          m_labelPoints = null;

    public UILabel                          m_Awards4Label1 = null;
    public UILabel                          m_Awards4Label2 = null;
    public UILabel                          m_Awards4Label3 = null;

    /// <summary>
    /// Only the three-argument Init sets this. OnHelpButton passes it to the stage record layer, so
    /// after the two-argument Init it is still null.
    /// </summary>
    private string                          m_strStageID = null;
    private int m_n32StarCount = 0;
	
	void Start()
	{
        // English text gets a 30-point font, up to three lines and a moved position for the hint
        // label.
        if (GameClient.Instance.m_strLanguage == "en")
        {
            m_pobjLabelHint.FontSize = new Vector2(30, 30);
            m_pobjLabelHint.maxLineCount = 3;
            m_pobjLabelHint.transform.localPosition = new Vector3(-1.26f, -94.9f, -3.00f);
        }
    }

	public void Init(bool win,int type)
	{
        // Example: type 1, lost, s_isMap true hides Awards1 and shows Awards4, while the same loss
        // with s_isMap false shows Awards1. Types 2 and 3 show only their own panel, and any other
        // type shows no award panel.
        m_objAwards1.SetActive(type==1 && (win || !s_isMap));
        m_objAwards4.SetActive(type == 1 && (!win && s_isMap));

		m_objAwards2.SetActive(type==2);
		
		m_objAwards3.SetActive(type==3);
		
		string musicName;
		if(win)
		{
			m_pobjSpriteWinLarge.spriteName = "battle_win";
			
			musicName = AudioSystem.Sound_BGM_BattleWin;
		}
		else
		{
			m_pobjSpriteWinLarge.spriteName = "battle_lose";
			
			musicName = AudioSystem.Sound_BGM_BattleLose;

            // A loss on the map hides the hint, shows the strengthen, draw and help buttons, and
            // fills the three Awards4 labels with the lose texts.
            if (s_isMap)
            {
                m_StrengthenButton.SetActive(true);
                m_DrawButton.SetActive(true);
                m_HelpButton.SetActive(true);
                m_pobjLabelHint.gameObject.SetActive(false);

                m_Awards4Label1.text =  Singleton<LanguageSystem>.Instance.IDTable.GetUIString("loseTxt1");
                m_Awards4Label2.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("loseTxt2");
                m_Awards4Label3.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("loseTxt3");
            }
		}

        s_isMap = false;
		
		// The music plays inside the load callback, which captures musicName.
		ResourceSystem.Load(musicName,
            delegate(Object asset)
            {
                AudioSystem.PlayBGM(asset as AudioClip, musicName, false);
            });

		// Resizes the sprite to fit the image chosen above.
		m_pobjSpriteWinLarge.MakePixelPerfect();
	}

    public void Init(bool win, int type, string strStageID)
    {
        // The stage ID is stored before the shared Init runs, so OnHelpButton can use it later.
        m_strStageID = strStageID;

        this.Init(win, type);
    }

	/// <summary>
	/// The same number goes to the coin label of every award panel, so whichever panel Init left
	/// visible shows it.
	/// </summary>
	public void SetCoins(int n32Coins)
	{
        m_pobjLabelCoins.text = n32Coins.ToString();
        m_pobjLabelCoins2.text = n32Coins.ToString();
        m_pobjLabelCoin3.text = n32Coins.ToString();
		m_pobjLabelCoins4.text = n32Coins.ToString();
	}
	
	/// <summary>
	/// Like SetCoins, writes the value to the experience label of all four panels.
	/// </summary>
	public void SetExp(int n32Exp)
	{
		m_pobjLabelExp.text = n32Exp.ToString();
		m_pobjLabelExp2.text = n32Exp.ToString();
		m_pobjLabelExp3.text = n32Exp.ToString();
		m_pobjLabelExp4.text = n32Exp.ToString();
		
	}
	
	public void SetHint(string hintID)
	{
		// A hint ID of "0" means pick one at random. Random.Range with int bounds excludes the
		// upper bound, so it gives 1 to 37.
		if(hintID=="0")
		{
            hintID = Random.Range(1, 38).ToString();
		}
		
		m_pobjLabelHint.stringID = string.Empty;
		// The text is the "hint" string, a space, then the string for "hint" plus the ID, e.g.
		// "hint12".
		m_pobjLabelHint.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("hint")+" "+Singleton<LanguageSystem>.Instance.IDTable.GetUIString("hint"+hintID);
	}

    public void SetCondition(string condition, bool finished)
    {
        // Picks the finished or unfinished template and formats it with the condition as its only
        // parameter.
        if (finished)
        {
            m_pobjLabelHint.stringID = "stageFinished";
        }
        else
        {
            m_pobjLabelHint.stringID = "stageUnFinished";
        }

        m_pobjLabelHint.Format(new string[] { condition });
    }
	
	public void SetHornor(int hornor)
	{
		m_pobjLabelHint.stringID = null;
		m_pobjLabelHint.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("honor")+": +"+hornor;
	}
	
	void OnSureButton()
	{
		// The coroutine runs on GameClient because WaitExecution destroys this box, and a
		// coroutine stops with the object that started it.
		GameClient.Instance.StartCoroutine(WaitExecution());
	}

    void OnStrengthenButton()
    {
        GameClient.Instance.StartCoroutine(WaitExecution());

        // The box is already closing at this point, so a player under level 7 gets only the notice
        // and no strengthen layer.
        if (UserData.Instance.Info.Level < 7)
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",
                delegate(GameObject layer)
                {
                    Alpha_MsgBox msgbox = layer.GetComponent<Alpha_MsgBox>();
                    msgbox.Init("openStrengthByLevel", "dialog_sclose");
                });

            return;
        }

        StrengthenMainInterface.s_isStrengthenAnimation = false;
          
        UISystem.Instance.CreateLayer("StrengthenRoom/StrengthenMainInterface");
    }

    void OnDrawButton()
    {
        GameClient.Instance.StartCoroutine(WaitExecution());
        UISystem.Instance.CreateLayer("Store/UIStore");
    }

    void OnHelpButton()
    {
        GameClient.Instance.StartCoroutine(WaitExecution());

        UISystem.Instance.CreateLayer("MapStage/StageRecord",
            delegate(GameObject layer)
            {
                // Passes the stage ID from the three-argument Init along with StageUI's static
                // star count.
                layer.GetComponent<StageRecordUI>().Init(m_strStageID, StageUI.m_n32StarCount);
            });
    }

	/// <summary>
	/// Closes the box and reports code 1 to the callback. It then waits one frame, since yielding a
	/// plain value does that, before reactivating MapUI if it exists.
	/// </summary>
	IEnumerator WaitExecution()
    {
        UISystem.Instance.DestroyMessageBox(this.gameObject);

		if(m_pfunCallback != null)
		{
			m_pfunCallback(1);
		}

		yield return 1;

        if (MapUI.s_MapUI != null)
        {
		    MapUI.s_MapUI.SetActive(true);
        }
	}

    public void SetPoints(string points)
    {
        m_labelPoints.text = points;
    }

	public void SetT(int t)
	{
		// Shows the timer object and writes t seconds as HH:mm:ss text.
		m_objt.SetActive(true);
		
		m_labelTimeTxt.text = Common.SecondToStrTime(t, "HH:mm:ss");
	}

	public void SetAnger(string anger)
	{
		m_pobjAnger.text = anger;
	}


}
