/*
 * Builds and runs the server picker layer. PassportInit, SPPInit and MasterInit each clear the
 * grid and add one LoginServerElement per server through AddServer, highlighting the one whose id
 * equals m_strSelectID. A click on an element sends OnClickServerElement up to this object, which
 * records the id and broadcasts OnSelectServer so every element repaints its highlight. OnClickOk
 * then hands the id on. In SPP mode it goes to the previous layer's SetSelect; in master mode the
 * matching server is stored and the pselect and game-server login chain runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;

public class AccountLogin_ServerList : MonoBehaviour
{
    public GameObject m_objServerElement;
    public UIGrid m_objGrids;

    /// <summary>
    /// Currently chosen server id; empty until SetSelect or a click sets it.
    /// </summary>
    string m_strSelectID = string.Empty;

    public GameObject[] buttonTag = new GameObject[2];

    // Use this for initialization
    void Start()
    {
        UISprite[] objUISprites = gameObject.transform.GetComponentsInChildren<UISprite>();

        foreach (UISprite sp in objUISprites)
        {
            if (sp.atlas.name != "ui_text")
                continue;

            sp.MakePixelPerfect();
        }

        if (GameClient.Instance.m_strLanguage == "en")
        {
            // The loop bound is fixed at 2, the default size of buttonTag, so both slots must be
            // assigned.
            for (int i = 0; i < 2; i++)
            {
                StringIDLabel label = buttonTag[i].GetComponent<StringIDLabel>();
                label.FontSize = new Vector2(40, 40);
            }
        }
    }

    void OnLoad(UISystem.LoadOperation op)
    {
    }

    public void ClearServer()
    {
    }

    public void SetSelect(string id)
    {
        OnClickServerElement(id);
    }

    public void PassportInit(List<GameServer> gameServers)
    {  
        // Destroy only takes effect at the end of the frame, so DetachChildren also drops the old
        // rows from the grid right away, before the new ones are added and repositioned.
        for (int i = 0; i < m_objGrids.transform.childCount; ++i)
        {
            GameObject.Destroy(m_objGrids.transform.GetChild(i).gameObject);
        }
        m_objGrids.transform.DetachChildren();

        // A null list just leaves the grid empty.
        for (int i = 0; gameServers != null && i < gameServers.Count; ++i)
        { 
            AddServer(i, gameServers[i].gsId, gameServers[i].gsName);
        }

        // Tells the grid to lay out the newly added children.
        m_objGrids.repositionNow = true;
    }

    public void SPPInit()
    {
        for (int i = 0; i < m_objGrids.transform.childCount; ++i)
        {
            GameObject.Destroy(m_objGrids.transform.GetChild(i).gameObject);
        }
        m_objGrids.transform.DetachChildren();

        JsonData list = Renbemex.SPP.m_serverlist_data["serverlist"];
        for (int i = 0; i < list.Count; i++)
        {
           
            AddServer(i, list[i]["ServerId"].ToString(), list[i]["ServerName"].ToString());
        }

        m_objGrids.repositionNow = true;
    }

    public void MasterInit()
    {
        for (int i = 0; i < m_objGrids.transform.childCount; ++i)
        {
            GameObject.Destroy(m_objGrids.transform.GetChild(i).gameObject);
        }
        m_objGrids.transform.DetachChildren();

        JsonData list = Master.serverListInfo;
        for (int i = 0; i < list.Count; i++)
        {
            // On TXWY the last server becomes index 0 and every other moves up one: a list A,B,C
            // is added as C=0, A=1, B=2. LoginServerElement shows the new icon only on index 0 on
            // that platform.
            if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.TXWY))
            {
                if (i == list.Count - 1)
                {
                    AddServer(0, list[i]["GS_ID"].ToString(), list[i]["GS_NAME"].ToString());
                }
                else
                {
                    AddServer(i + 1, list[i]["GS_ID"].ToString(), list[i]["GS_NAME"].ToString());
                }
            }
            else
            {
                AddServer(i, list[i]["GS_ID"].ToString(), list[i]["GS_NAME"].ToString());
            }
        }

        m_objGrids.repositionNow = true;
    }

    public void AddServer(int index, string id, string name)
    {
        GameObject element = GameObject.Instantiate(m_objServerElement) as GameObject;
        element.transform.parent = m_objGrids.transform;
        element.transform.localPosition = Vector3.zero;
        element.transform.localScale = Vector3.one;
        // The index is padded to four digits, so 7 gives "ServerElement_0007".
        element.name = "ServerElement_" + index.ToString("0000");

        LoginServerElement objElement = element.GetComponent<LoginServerElement>();
        // The row is created already highlighted if its id equals the current selection, so
        // SetSelect may come before or after an Init.
        objElement.setServer(index, id, name, id.Equals(m_strSelectID));
    }

    /// <summary>
    /// The broadcast reaches every element under this object, and each one highlights itself only
    /// if the id matches its own.
    /// </summary>
    void OnClickServerElement(string id)
    {
        m_strSelectID = id;
        BroadcastMessage("OnSelectServer", m_strSelectID, SendMessageOptions.DontRequireReceiver);
    }

    void OnClickOk()
    {
        if (GameClient.Instance.isSpp)
        {
            // Backward returns the layer now shown. That layer is given the id through whichever
            // of AccountLogin_Register or AccountLogin_Login it carries.
            GameObject regObj = UISystem.Instance.Backward(gameObject);

            AccountLogin_Register objReg = regObj.GetComponent<AccountLogin_Register>();
            if (objReg != null)
            {
                objReg.SetSelect(m_strSelectID);
            }

            AccountLogin_Login objLogin = regObj.GetComponent<AccountLogin_Login>();
            if (objLogin != null)
            {
                objLogin.SetSelect(m_strSelectID);
            }

        }
        else if (GameClient.Instance.isMaster)
        {
            // The last entry whose GS_ID matches wins; if none matches, Master.currentServer keeps
            // its earlier value.
            for (int i = 0; i < Master.serverListInfo.Count; i++)
            {
                if (Master.serverListInfo[i]["GS_ID"].ToString().Equals(m_strSelectID))
                {
                    Master.currentServer = Master.serverListInfo[i];
                }
            }
            // The user data saved as JSON under "Master_User" is written together with the chosen
            // server before the platform and login calls that follow.
            string Master_User = PlayerPrefs.GetString("Master_User");
            JsonData user = JsonMapper.ToObject(Master_User);
            UserPassportData.writeMaster(user, Master.currentServer);
            if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Kudong))
            {
                KudongSDK.Instance.SendServerId(UserPassportData.GameServerID);
            }
            // Pselect must report Status 1 before the game-server login runs. After login, an
            // isSetNick of "0" loads the update scene directly; otherwise Flashback picks the next
            // screen.
            Master.Pselect(delegate(Response ret)
            {
                if (ret.Status != 1)
                {
                    UISystem.Instance.OnLoadOK(gameObject);
                    UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>
                    {
                        Alpha_MsgBox mb = layer.GetComponent<Alpha_MsgBox>();
                        mb.Init("http_io", "dialog_sclose");
                    });
                    return;
                }
                GameServerLogin.Login(delegate(Response ret2)
                {
                    if (!ret2.Success)
                    {
                        UISystem.Instance.OnLoadOK(gameObject);
                        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>
                        {
                            Alpha_MsgBox mb = layer.GetComponent<Alpha_MsgBox>();
                            mb.Init("http_io", "dialog_sclose");
                        });
                        return;
                    }
                    else
                    {
                        UISystem.Instance.OnLoadOK(gameObject);
                        if (ret2.Data["isSetNick"].ToString().Equals("0"))
                        {
                            GameClient.Instance.LoadScene("update");
                            return;
                        }
                        AccountLogin_Register.Flashback(gameObject);
                    }
                });
            });
        }
    }

    /// <summary>
    /// On TXWY, returning re-runs the SDK login instead of closing the layer: result 0 shows
    /// loading and continues with the master login, and any other result just ends loading.
    /// </summary>
    void OnReturn()
    {
        if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.TXWY)){
            TxwySDK.Instance.Login((int ret) =>
            {
                if (ret == 0)
                {
                    UISystem.Instance.ShowLoading(gameObject);
                    Master.Login(LoginRegisterUI.s_LoginRegisterUI.OnMasterLogin);
                }
                else
                {
                    UISystem.Instance.OnLoadOK(gameObject);
                }
            });
        }else{
            UISystem.Instance.Backward(gameObject);
        }
    }
}
