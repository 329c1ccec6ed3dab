/*
 * Login screen with remembered credentials and an optional server choice. Start only fixes sprite
 * sizes and English captions; OnLoad, called by UISystem with the load operation, shows the server
 * picker in SPP mode, restores the saved account and ends the loading state. OnClickLogin checks
 * the inputs and logs in through Renbemex.SPP and then GameServerLogin, whose reply reaches
 * OnLogin. OnLogin saves the account in the hex form made by EncryptPassword and read back by
 * DecryptPassword. It then either moves to the update scene via OnCheckVersion or hands off to
 * AccountLogin_Register.Flashback.
 */
using UnityEngine;

public class AccountLogin_Login : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key holding the encoded JSON object with the LoginName and LoginPassword fields
    /// named below.
    /// </summary>
    private const string m_strAccountPlayerPrefs = "AccountLoginName";

	private const string m_strName = "LoginName";
	private const string m_strPassword = "LoginPassword";
	
	/// <summary>
	/// Repeating key bytes used in the same order by EncryptPassword and DecryptPassword; the two
	/// must stay in step for saved accounts to read back.
	/// </summary>
	private byte[] m_keys = {0x01,0x02,0x03,0x04};
	
    public UIInput   m_objAccount;
    public UIInput   m_objPassword;
    public UICheckbox   m_objSavePassword;

    public GameObject m_pobjServer;
    public UILabel    m_pobjServerName;

    string m_strInputPassword;

    /// <summary>
    /// When the language is "en", each of the seven slots must hold an object with a StringIDLabel.
    /// </summary>
    public GameObject[] buttonTag = new GameObject[7];
	
	void Start ()
	{
        UISprite[] sprites = gameObject.transform.GetComponentsInChildren<UISprite>();
        foreach (UISprite sp in sprites)
        {
            if (sp.atlas.name != "ui_text")
            {
                continue;
            }

            sp.MakePixelPerfect();
        }

        #region 主动修改tags
        if (GameClient.Instance.m_strLanguage == "en")
        {

            for (int i = 0; i < buttonTag.Length; i++)
            {
                StringIDLabel temp = buttonTag[i].GetComponent<StringIDLabel>();
                temp.FontSize = new Vector2(40f,40f);
            }
        }
        #endregion
	}

    void OnLoad(UISystem.LoadOperation op)
    {
        // In SPP mode the server row is shown and labelled with the current selection. The server
        // list opens by itself only when that selection differs from the server saved at the last
        // login and more than one server exists.
        if (GameClient.Instance.isSpp)
        {
            m_pobjServer.gameObject.SetActive(true);
            SetSelect(Renbemex.SPP.SelectServerId);

            if (Renbemex.SPP.SaveServerId != Renbemex.SPP.SelectServerId && Renbemex.SPP.m_serverlist_data["serverlist"].Count > 1)
            {
                UISystem.Instance.CreateLayer("LoginRegister/AccountLogin/AccountLogin_ServerList",
                                                delegate(GameObject layer)
                {
                    AccountLogin_ServerList mb = layer.GetComponent<AccountLogin_ServerList>();
                    mb.SPPInit();
                    mb.SetSelect(Renbemex.SPP.SelectServerId);
                });
            }
        }
        else
        {
            m_pobjServer.gameObject.SetActive(false);
        }

        if (PlayerPrefs.HasKey(m_strAccountPlayerPrefs))
        {
            string s_accounts = DecryptPassword(PlayerPrefs.GetString(m_strAccountPlayerPrefs));
            LitJson.JsonData accounts = LitJson.JsonMapper.ToObject(s_accounts);
            // A stored value lacking either field is deleted from PlayerPrefs and the remember box
            // is cleared. The method returns here without reaching the OnLoadOK call at its end.
            if (accounts == null || !accounts.Contains(m_strName) || !accounts.Contains(m_strPassword))
            {
                DebugLog.Log("accountPlayerPrefs err ");
                PlayerPrefs.DeleteKey(m_strAccountPlayerPrefs);
                PlayerPrefs.Save();
				
				m_objSavePassword.isChecked = false;
                return;
            }

			string name = accounts[m_strName].ToString();
            m_objAccount.text = name;


			string password = accounts[m_strPassword].ToString();
            // An empty saved password is how OnLogin records an unchecked box, so it maps back to
            // an unchecked box and an untouched password field.
            if (string.IsNullOrEmpty(password))
            {
                m_objSavePassword.isChecked = false;
            }
            else
            {
                m_objSavePassword.isChecked = true;
                m_objPassword.text = password;
            }
        }
        else
        {
            m_objSavePassword.isChecked = false;
        }

        UISystem.Instance.OnLoadOK(gameObject);
    }

    void OnClickLogin()
    {

        string username = m_objAccount.text;
        // Both fields must be non-empty before any request is made. Each empty field shows its own
        // message, and no loading mask is raised.
        if (string.IsNullOrEmpty(username))
        {
            RenbemexSDK.ShowAlphaMsgBox("passport_accountEmpty");
            return;
        }

        string password = m_objPassword.text;
        if (string.IsNullOrEmpty(password))
        {
            RenbemexSDK.ShowAlphaMsgBox("passport_passwordEmpty");
            return;
        }

        UISystem.Instance.ShowLoading(gameObject);

        if (GameClient.Instance.isSpp)
        {

            // The chosen server is recorded as saved before the request, so the next OnLoad does
            // not reopen the server list for the same choice.
            Renbemex.SPP.SaveServerId = Renbemex.SPP.SelectServerId;
            Renbemex.SPP.LoginByUserName(username, password, delegate(Response callback) {

                if (!callback.NetError)
                {
                    // A retcode other than "0" shows the server's own message. A retcode of "0"
                    // with non-null data continues to the game-server login, and any other reply
                    // shows the generic communication error. Each failing branch ends the loading
                    // state before opening its box.
                    if (!callback.Body["retcode"].ToString().Equals("0"))
                    {
                        UISystem.Instance.OnLoadOK(gameObject);
                        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer) {
                            Alpha_MsgBox mbox = layer.GetComponent<Alpha_MsgBox>();
                            mbox.setInfoText(callback.Body["message"].ToString());
                        });
                    }
                    else if (callback.Body.Contains("data") && callback.Body["data"] != null)
                    {
                        GameServerLogin.Login(OnLogin);
                    }
                    else
                    {
                        UISystem.Instance.OnLoadOK(gameObject);
                        DebugLog.Log("Error: PassPort Account Error!");
                        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer) {
                            Alpha_MsgBox mbox = layer.GetComponent<Alpha_MsgBox>();
                            mbox.Init("http_io", "dialog_sclose");																//帐号通信失败
                        });
                    }
                }
                else
                {
                    UISystem.Instance.OnLoadOK(gameObject);
                    UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer) {
                        Alpha_MsgBox mbox = layer.GetComponent<Alpha_MsgBox>();
                        mbox.Init("http_io", "dialog_sclose");																//帐号通信失败
                    });
                }
            
            });
        }
        else if (GameClient.Instance.isPassport)
        {

        }
    }

    void OnLogin(Response ret)
    {

        if (!ret.Success)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            return;
        }

        LitJson.JsonData jd = new LitJson.JsonData();
        jd[m_strName] = m_objAccount.text;
        // Only a checked box stores the typed password; otherwise an empty string is saved, which
        // OnLoad reads as not remembered.
        if (m_objSavePassword.isChecked)
        {
        jd[m_strPassword] = m_objPassword.text;
        }
        else
        {
            jd[m_strPassword] = string.Empty;
        }

        PlayerPrefs.SetString(m_strAccountPlayerPrefs, EncryptPassword(jd.ToJson()));
        PlayerPrefs.Save();
		
		 // isSetNick 0 requests the user info and then loads the update scene. Any other value
		 // ends loading and passes this layer to AccountLogin_Register.Flashback.
		 if(int.Parse(ret.Data["isSetNick"].ToString()) == 0)
        {    
            DebugLog.Log("isSetNick 0, prepare to change scene");
            HttpClient.Instance.Request("user.php?do=GetUserinfo&OpenCardChip=1", null, OnCheckVersion);
        }
        else
        {
            UISystem.Instance.OnLoadOK(gameObject);
            AccountLogin_Register.Flashback(gameObject);
        }
    }

    void OnCheckVersion(Response ret)
    {
        // A failed user-info request only ends the loading state and leaves the login screen open.
        if (ret.Success)
        {
            GameClient.Instance.LoadScene("update");
        }
        else
        {
            UISystem.Instance.OnLoadOK(gameObject);
        }
    }

    /// <summary>
    /// Each UTF-8 byte is XORed with the current key byte plus its own position and written as two
    /// lowercase hex digits, high nibble first; a result byte 0x3A becomes "3a", so the output is
    /// twice the byte count. The sum is an int, and only its low eight bits survive the cast. The
    /// key index cycles through the four key bytes.
    /// </summary>
    string EncryptPassword(string str)
    {


        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);

        int k = 0;
        string password = string.Empty;
        for (int i = 0; i < bytes.Length; i++)
        {
            bytes[i] = (byte)(bytes[i] ^ (m_keys[k] + (byte)i));
			password += ((bytes[i] & 0xF0) >> 4).ToString("x")[0];
			password += (bytes[i] & 0x0F).ToString("x")[0];
			
            k++;
            if (k >= 4)
            {
                k = 0;
            }
        }

        return password;
    }
	
    string DecryptPassword(string str)
    {
        if ((str.Length % 2) != 0)
        {
            DebugLog.LogWarning("DecryptPassword err...");
        }

        // Each pair of hex characters rebuilds one byte, high digit first, so "3a" gives 0x3A. The
        // XOR is then undone with the same key byte and the byte position, index rather than the
        // character position i, that EncryptPassword used.
        byte[] bytes = new byte[str.Length / 2];

        int k = 0;
        for (int i = 0; i < str.Length; i += 2)
        {
            int index = i / 2;
            bytes[index] = (byte)((byte.Parse(System.Convert.ToInt32(str[i].ToString(), 16).ToString()) << 4) + byte.Parse(System.Convert.ToInt32(str[i + 1].ToString(), 16).ToString()));
            bytes[index] = (byte)(bytes[index] ^ (m_keys[k] + (byte)index));

            k++;
            if (k >= 4)
            {
                k = 0;
            }
        }


        return System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
    }
	
    /// <summary>
    /// Maps a single hex letter in either case to its decimal value as a string, from "a" or "A" to
    /// "10" through "f" or "F" to "15"; any other input is returned unchanged.
    /// </summary>
    string strToIntStr(string str)
    {
        if (str == "a" || str == "A")
        {
            return "10";
        }
        else if (str == "b" || str == "B")
        {
            return "11";
        }
        else if (str == "c" || str == "C")
        {
            return "12";
        }
        else if (str == "d" || str == "D")
        {
            return "13";
        }
        else if (str == "e" || str == "E")
        {
            return "14";
        }
        else if (str == "f" || str == "F")
        {
            return "15";
        }

        return str;
    }
    
    void OnReturn()
    {
        UISystem.Instance.Backward(gameObject);
    }

    public void SetSelect(string id)
    {
        DebugLog.Log("AccountLogin_Login SetSelect " + id);

        // Only a ServerId found in the SPP server list changes the selection and the label, and
        // the first match wins. An unknown id leaves both as they were.
        if (GameClient.Instance.isSpp)
        {
            LitJson.JsonData serverlist = Renbemex.SPP.m_serverlist_data["serverlist"];
            for (int i = 0; i < serverlist.Count; i++)
            {
                if (serverlist[i]["ServerId"].ToString().Equals(id))
                {
                    Renbemex.SPP.SelectServerId = id;
                    m_pobjServerName.text = serverlist[i]["ServerName"].ToString();
                    break;
                }
            }
        }
    }

    void OnSelectServer()
    {
        // Outside SPP mode the server list layer is still created but not initialised.
        UISystem.Instance.CreateLayer("LoginRegister/AccountLogin/AccountLogin_ServerList",
                                                        delegate(GameObject layer)
                                                        {
                                                            AccountLogin_ServerList mb = layer.GetComponent<AccountLogin_ServerList>();
                                                            if (GameClient.Instance.isSpp)
                                                            {
                                                                mb.SPPInit();
                                                                mb.SetSelect(Renbemex.SPP.SelectServerId);

                                                            }

                                                        });
    }
}
