/*
 * Lets the player buy a new nickname for a server-quoted gem price. Init fetches the price and
 * fills the hint. OnClickSure checks the trimmed name against the sensitive-word filter and the
 * input font, then asks for confirmation showing the name and price. Sure posts the change, and
 * OnAckChangeName deducts the price and stores the name locally. m_strGem and m_strNewName carry
 * the price and name between these steps, so Init must have succeeded before a change is
 * confirmed.
 */
using System;
using UnityEngine;

public class ChangeNickNameInterface : MonoBehaviour
{
    public UIInput m_input;
	/// <summary>
	/// 记录键盘升起的高度
	/// </summary>
	public int m_n32H;
	/// <summary>
	/// 记录初始坐标
	/// </summary>
	Vector3 m_V3Old;
	/// <summary>
	/// 角色当前名字 
	/// </summary>
	public UILabel m_labelNickName;
    /// <summary>
    /// 提示
    /// </summary>
	public StringIDLabel m_strLabelHint;
    /// <summary>
    /// 所需钻石数量
    /// </summary>
    string m_strGem;
    /// <summary>
    /// 新的名字
    /// </summary>
    string m_strNewName;

	void Start()
	{
		m_labelNickName.text = UserData.Instance.Info.NickName;
		m_V3Old = this.gameObject.transform.localPosition;
	}

    /// <summary>
    /// 用服务器数据刷新界面
    /// </summary>
    public void Init()
    {
        UISystem.Instance.ShowLoading(this.gameObject);
        HttpClient.Instance.Request("user.php?do=GetChangeNickCash", null, OnAckChangeCash);
    }
    void OnAckChangeCash(Response res)
    {
        UISystem.Instance.OnLoadOK(this.gameObject);
        // A network or server failure steps back out of this window and leaves the hint hidden.
        if (res.NetError || !res.Success)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }
        // Kept as the raw string; it fills the hint and the confirmation text and is parsed with
        // int.Parse only when the change succeeds.
        m_strGem = res.Data["Cash"].ToString();
        m_strLabelHint.Format(new string[] { m_strGem });
        m_strLabelHint.gameObject.SetActive(true);
    }


	/// <summary>
	/// 判断键盘升起与退下 改变UI位置
	/// </summary>
	void Update()
	{
		// While the input has focus the panel is lifted to height m_n32H, keeping x and z from
		// Start; otherwise it returns to the position saved in Start.
		if(m_input.selected)
		{
			this.gameObject.transform.localPosition = new Vector3(m_V3Old.x,m_n32H,m_V3Old.z);
		}
		else
		{
			this.gameObject.transform.localPosition = m_V3Old;
		}
	}
	
	void OnClickCancel()
	{
		GameObject.Destroy(this.gameObject);
	}
	
	void OnClickSure()
	{
		if(string.IsNullOrEmpty(m_input.text.Trim())) return;

        string newName = m_input.text.Trim();

		// A non-empty result means a sensitive word was found, and the name is rejected before the
		// font check runs.
		string strFondID = Singleton<LanguageSystem>.Instance.Sensitive.GetSensitiveString(newName);
		if(!string.IsNullOrEmpty(strFondID))
		{
			// 敏感字提示
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",(layer)=>{
				var msgBox = layer.GetComponent<Alpha_MsgBox>();
				msgBox.Init("sensitive_filter", "dialog_sclose");
			});
			return;
		}
		if(!Common.CheckStringIllegal(newName,m_input.label.font))
		{
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",(layer)=>{
				var msgBox = layer.GetComponent<Alpha_MsgBox>();
				msgBox.Init("login_gameNameErr", "dialog_sclose");
			});
			return;
		}
        
        m_strNewName = newName;
        UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox", (layer) =>
        {
            var msgBox = layer.GetComponent<Agree_Cancel_MsgBox>();
            msgBox.Init("sureChangeNickName");
            msgBox.Format(new string[] { newName, m_strGem });
            msgBox.SetCallback(Sure);
        });
    }

	void Sure(int ret)
	{
        // 1 is the agree result from the confirmation box; any other value destroys this window
        // without sending a request.
        if (ret == 1)
        {
            WWWForm form = new WWWForm();
            form.AddField("NickName", m_input.text.Trim(' '));
            HttpClient.Instance.Request("user.php?do=ChangeNick", form, OnAckChangeName);

            UISystem.Instance.ShowLoading(null);
        }
        else
        {
            GameObject.Destroy(this.gameObject);
        }
    }

    void OnAckChangeName(Response res)
    {
        UISystem.Instance.OnLoadOK(null);
        // On failure the window stays open and local data is unchanged.
        if (res.NetError || !res.Success)
        {
            
            return;
        }
        // Example: with Cash 500 and a quoted price of 100, Cash becomes 400 and NickName takes
        // the confirmed name.
        UserData.Instance.Info.Cash -= int.Parse(m_strGem);
        UserData.Instance.Info.NickName = m_strNewName;

        GameObject.Destroy(this.gameObject);
    }
}
