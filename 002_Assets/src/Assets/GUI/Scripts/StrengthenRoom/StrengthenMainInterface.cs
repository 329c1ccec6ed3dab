/*
 * Drives the strengthen room hub. On load it fades out the black plane when camera moving is off,
 * shows or hides each feature button from FunctionCtlSystem's table, lays out the grid, fires the
 * guide event and signals that loading is done. Each button handler opens another layer, choosing
 * English prefab variants where they exist. Below level 30, the compose and decompose buttons are
 * pointed at OnUnLock30 through Common.setLevelfunctionName, which receives the paired target and
 * function fields by ref. OnUpdateUserInfo hands the evolution pair to Common.availableBtn once
 * the player reaches level 45.
 */
using UnityEngine;

public class StrengthenMainInterface : MonoBehaviour 
{
    public UITexture m_texBlackPlane;//back

    public UIButton m_btnCardStrengthen;
    public GameObject m_buttonEvolution;
    public UIButton m_btnScrollStrengthen;
    public UIButton m_btnSell;
    public GameObject m_buttonCompose = null;//碎片合成
    public GameObject m_buttonDecompose = null;//碎片分解

    /// <summary>
    /// These target and function-name pairs are passed by ref to Common.setLevelfunctionName. The
    /// evolution pair is what OnUpdateUserInfo later gives to Common.availableBtn.
    /// </summary>
    private GameObject m_objEvolutionTarget;
    private string m_strEvolutionFunction;
    private GameObject m_objComposeTarget;
    private string m_strComposeFunction;
    private GameObject m_objDecomposeTarget;
    private string m_strDecomposeFunction;

    public UIGrid m_gridItem;

    /// <summary>
    /// Static, so all instances share it. While it is true, leaving this screen also calls
    /// MainInterface.OnBackButton.
    /// </summary>
    public static bool s_isStrengthenAnimation = true;          

    private void OnLoad(UISystem.LoadOperation op)
    {
        if (!UserSettings.D3CameraMoving)
        {
            this.m_texBlackPlane.gameObject.SetActive(true);
            TweenAlpha alpha = m_texBlackPlane.GetComponent<TweenAlpha>();
            alpha.from = 1;
            alpha.to = 0;
            alpha.duration = 1f;
            alpha.enabled = true;
        }
        if (null != FunctionCtlSystem.m_objLanguageTable)
        {
            // Each feature key works the same way. A value that parses to 0 hides its button, any
            // other integer shows it, and a missing key logs an error and leaves the button as it
            // was. A value that is not an integer makes int.Parse throw.
            if (FunctionCtlSystem.m_objLanguageTable.Contains("card_strengthen"))
            {
                int showStatminaLabel = 0;
                if (int.Parse(FunctionCtlSystem.m_objLanguageTable["card_strengthen"].ToString()) == showStatminaLabel)
                {
                    this.m_btnCardStrengthen.gameObject.SetActive(false);
                }
                else
                {
                    this.m_btnCardStrengthen.gameObject.SetActive(true);
                }
            }
            else
                Debug.LogError("Can't find key: card_strengthen in FunctionCtlSystem");

            if (FunctionCtlSystem.m_objLanguageTable.Contains("scroll_strengthen"))
            {
                int showStatminaLabel = 0;
                if (int.Parse(FunctionCtlSystem.m_objLanguageTable["scroll_strengthen"].ToString()) == showStatminaLabel)
                {
                    this.m_btnScrollStrengthen.gameObject.SetActive(false);
                }
                else
                {
                    this.m_btnScrollStrengthen.gameObject.SetActive(true);
                }
            }
            else
                Debug.LogError("Can't find key: scroll_strengthen in FunctionCtlSystem");

            if (FunctionCtlSystem.m_objLanguageTable.Contains("sell"))
            {
                int showStatminaLabel = 0;
                if (int.Parse(FunctionCtlSystem.m_objLanguageTable["sell"].ToString()) == showStatminaLabel)
                {
                    this.m_btnSell.gameObject.SetActive(false);
                }
                else
                {
                    this.m_btnSell.gameObject.SetActive(true);
                }
            }
            else
                Debug.LogError("Can't find key: sell in FunctionCtlSystem");
            if (FunctionCtlSystem.m_objLanguageTable.Contains("card_evolution"))
            {
                int showStatminaLabel = 0;
                if (int.Parse(FunctionCtlSystem.m_objLanguageTable["card_evolution"].ToString()) == showStatminaLabel)
                {
                    this.m_buttonEvolution.gameObject.SetActive(false);
                }
                else
                {
                    this.m_buttonEvolution.gameObject.SetActive(true);
                }
            }
            else
                Debug.LogError("Can't find key: card_evolution in FunctionCtlSystem");

			//碎片分解
			if (FunctionCtlSystem.m_objLanguageTable.Contains("card_decompose"))
			{
				int showStatminaLabel = 0;
				if (int.Parse(FunctionCtlSystem.m_objLanguageTable["card_decompose"].ToString()) == showStatminaLabel)
				{
					this.m_buttonDecompose.gameObject.SetActive(false);
				}
				else
				{
					this.m_buttonDecompose.gameObject.SetActive(true);
				}
			}
			else
				Debug.LogError ("Can't find key: card_decompose in FunctionCtlSystem");

			//魔法卡合成
			if (FunctionCtlSystem.m_objLanguageTable.Contains("card_compose"))
			{
				int showStatminaLabel = 0;
				if (int.Parse(FunctionCtlSystem.m_objLanguageTable["card_compose"].ToString()) == showStatminaLabel)
				{
					this.m_buttonCompose.gameObject.SetActive(false);
				}
				else
				{
					this.m_buttonCompose.gameObject.SetActive(true);
				}
			}
			else
				Debug.LogError ("Can't find key: card_compose in FunctionCtlSystem");
        }
        // Runs after all the toggles, so the grid is laid out with the buttons' final active
        // states.
        m_gridItem.Reposition();
        //启动指导
        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterStrengthRoom);

        //进入没等级解锁的按钮
        UserInfo info = UserData.Instance.Info;
        // A null Info skips the level-30 rerouting entirely.
        if (null != info && info.Level < 30)
        {
            Common.setLevelfunctionName(this.m_buttonCompose, "OnUnLock30", this.gameObject, ref m_objComposeTarget, ref m_strComposeFunction);
            Common.setLevelfunctionName(this.m_buttonDecompose, "OnUnLock30", this.gameObject, ref m_objDecomposeTarget, ref m_strDecomposeFunction);
        }
        // Loading completes inside OnLoad itself, because this screen waits on no server reply.
        UISystem.Instance.OnLoadOK(this.gameObject);

    }


    //卡牌强化
    private void OnClickCardStrengthen()
    {
        // The same CardRuneMsg layer serves card and rune strengthening. The two differ only in
        // the flag passed to Init: true here, false in OnClickRuneStrengthen.
        UISystem.Instance.CreateLayer("StrengthenRoom/CardRuneMsg",
            (GameObject layer) =>
            {
                CardRuneMsg crm = layer.GetComponent<CardRuneMsg>();
                crm.Init(true);
            });
    }
    private void OnClickCardEvolution()
    {
        // English players get the _en variant of the evolution prefab.
        if(GameClient.Instance.m_strLanguage=="en")
        {
            UISystem.Instance.CreateLayer("StrengthenRoom/CardEvolutionWash_en",null);
        }else
        {
            UISystem.Instance.CreateLayer("StrengthenRoom/CardEvolutionWash",null);
        }
        
    }
    //符文强化
    private void OnClickRuneStrengthen()
    {
        UISystem.Instance.CreateLayer("StrengthenRoom/CardRuneMsg",
           (GameObject layer) =>
           {
               CardRuneMsg crm = layer.GetComponent<CardRuneMsg>();
               crm.Init(false);
           });
    }

    //出售
    private void OnClickSell()
    {
        UISystem.Instance.CreateLayer("StrengthenRoom/SellInterface");
    }

    //回退
    private void OnBackButton()
    {
        UISystem.Instance.Backward(this.gameObject);
        // The static flag decides whether the main interface also runs its own back handling.
        if (s_isStrengthenAnimation)
        {
            MainInterface.OnBackButton();
        }
    }

    //帮助
    private void OnClickHelp()
    {
        ResourceSystem.Load("GUI/CommonWindows/HelpInfoUI",
            (Object prefab) =>
            {
                GameObject obj = Object.Instantiate(prefab) as GameObject;
                obj.GetComponent<HelpInfoUI>().Init(11);
                // Parented under this screen, so the help window is destroyed along with it.
                obj.transform.parent = this.gameObject.transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = new Vector3(0, 0, -500);
            });
    }
    private void OnUpdateUserInfo()
    {
        UserInfo info = UserData.Instance.Info;
        if (null == info)
        {
            return;
        }
        // Only at level 45 or above is the evolution button restored, using the stored target and
        // function; a null Info returns early.
        if (info.Level >= 45)
        {
            Common.availableBtn(this.m_buttonEvolution, this.m_objEvolutionTarget, this.m_strEvolutionFunction);
        }
    }
    // 30级解锁
    private void OnUnLock30()
    {
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>
        {
            Alpha_MsgBox mb = layer.GetComponent<Alpha_MsgBox>();
            // The level number fills the unlockButtonLevel text through setFormatInfo.
            string[] parm1 = new string[] { "30" };
            mb.Init("unlockButtonLevel", "dialog_sclose");
            mb.setFormatInfo(parm1);
        });
    }

    // 45级解锁
    private void OnUnLock45()
    {
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>
        {
            Alpha_MsgBox mb = layer.GetComponent<Alpha_MsgBox>();
            string[] parm1 = new string[] { "45" };
            mb.Init("unlockButtonLevel", "dialog_sclose");
            mb.setFormatInfo(parm1);
        });
    }

    private void OnGUIFragment()
    {
        UISystem.Instance.CreateLayer("Store/MagicCardFragment");
    }

    private void OnGUICompose()
    { 
        UISystem.Instance.CreateLayer("StrengthenRoom/FragCompose");
    }

    private void OnGUIDecompose()
    {
        UserInfo info = UserData.Instance.Info;
        // Below level 30, this also disables the evolution button and points it at OnUnLock30,
        // passing the evolution fields by ref. The decompose layer opens in every case.
        if (null != info && info.Level < 30)
        {
            Common.disabledBtn(this.m_buttonEvolution);
            Common.setLevelfunctionName(this.m_buttonEvolution, "OnUnLock30", this.gameObject, ref m_objEvolutionTarget, ref m_strEvolutionFunction);
        }
        UISystem.Instance.CreateLayer("StrengthenRoom/FragDecompose", null);
    }
}
