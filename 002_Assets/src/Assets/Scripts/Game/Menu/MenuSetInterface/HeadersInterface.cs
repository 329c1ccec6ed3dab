/*
 * Builds the avatar picker. Init requests the owned avatar card IDs, hides the VIP avatar option
 * below VIP level 4 and applies the stored ShowVIPAvatar setting. GetAllAvatars then fills the
 * grid with a default tile and one placeholder tile per card of race 1 to 4. It then activates the
 * tiles whose names match the owned IDs. The HeaderPrefab tiles report selections to the object
 * passed to Init.
 */
using UnityEngine;

public class HeadersInterface : MonoBehaviour
{
	GameObject m_objMenuSetInterface;
    public GameObject m_objHeaderPrefab;
    public UIGrid m_objGrids;
    /// <summary>
    /// VIP头像设置
    /// </summary>
	public GameObject m_avatarSetting;
	/// <summary>
	/// 确定按钮
	/// </summary>
	public GameObject m_buttonOK;
	/// <summary>
	/// 头像按钮点开去勾选
	/// </summary>
	public UISprite m_pobjSelect;
	/// <summary>
	/// 是否显示VIP头像
	/// true = 显示头像
	/// flase = 不显示头像
	/// </summary>
	int m_n32True = 0;
	int m_n32False = -1;

    public void Init(GameObject obj)
    {
		if(GameClient.Instance.m_strLanguage == "en")
		{
			var tranSlbs = gameObject.transform.GetComponentsInChildren<StringIDLabel>();
			foreach(var tranSlb in tranSlbs)
			{
				tranSlb.FontSize = new Vector2(30f, 30f);
			}
		}

		m_objMenuSetInterface = obj;
        HttpClient.Instance.Request("card.php?do=GetAvatarCardids", null, GetAllAvatars);

		if(int.Parse (UserData.Instance.Info.VipLevel) < 4)
		{
			m_avatarSetting.SetActive(false);
			// 让确定按钮向下移
			m_buttonOK.gameObject.transform.localPosition = new Vector3(0,-244,0);
		}

		if (UserSettings.ShowVIPAvatar)
		{
			AvatarOn();
		}
		else
		{
			AvatarOff();
		}

		// Loading is shown on the parent object and cleared there when the avatar list arrives.
		UISystem.Instance.ShowLoading(obj);
    }

    void GetAllAvatars(Response res)
    {
		UISystem.Instance.OnLoadOK(m_objMenuSetInterface);

        if (res.NetError || !res.Success)
        {
            GameObject.Destroy(gameObject);
            return;
        }

        var header = Instantiate(m_objHeaderPrefab) as GameObject;
        header.transform.parent = m_objGrids.gameObject.transform;
        header.transform.localPosition = new Vector3(0f, 0f, 0f);
        header.transform.localScale = Vector3.one;
        header.name = "000000";
        // The default tile is named 000000 and is added before any card tiles.
        header.GetComponent<HeaderPrefab>().Init(m_objMenuSetInterface, null);

        CardInfo[] cardInfos = Singleton<CardDataBase>.Instance.GetCards(CardMask.FLAG_ALL);


        for (int i = 0; i < cardInfos.Length; ++i)
        {
            // Race is parsed as an integer, and cards outside 1 to 4 get no tile.
            if (int.Parse(cardInfos[i].Race) < 1 || int.Parse(cardInfos[i].Race) > 4) continue;

            var obj = Instantiate(m_objHeaderPrefab) as GameObject;
            obj.transform.parent = m_objGrids.gameObject.transform;
            obj.transform.localPosition = new Vector3(0f, 0f, 0f);
            obj.transform.localScale = Vector3.one;

            // 根据卡牌id进行排序
            string strCardID = int.Parse(cardInfos[i].CardId).ToString("0000000000");
            obj.name = cardInfos[i].Race + "_" + cardInfos[i].Star + "_" + strCardID;
            obj.GetComponent<HeaderPrefab>().Init(m_objMenuSetInterface, cardInfos[i]);
        }

        for (int i = 0; i < res.Data["CardIds"].Count; ++i)
        {
            CardInfo cardInfo = Singleton<CardDataBase>.Instance.GetCardForID(res.Data["CardIds"][i].ToString());

            // 拥有卡牌置亮
            string strCardID = int.Parse(cardInfo.CardId).ToString("0000000000");
            // The name must be built exactly as above; otherwise FindChild finds nothing and the
            // owned card stays a placeholder.
            string strObjectName = cardInfo.Race + "_" + cardInfo.Star + "_" + strCardID;
            Transform headImage = m_objGrids.gameObject.transform.FindChild(strObjectName);
            if (headImage)
            {
                headImage.gameObject.GetComponent<HeaderPrefab>().Active(cardInfo);
            }
        }
        m_objGrids.Reposition();
    }

    void OnSure()
    {
        SendMessageUpwards("DeleteHeader");
    }

	void OnAvatarSetting()
	{
		// Trace: after AvatarOn the counters are 0 and 0, so a click turns the avatar off and sets
		// them to 1 and -1. The next click takes the second branch and sets them back to 0 and 0.
		if (m_n32True == 0)
		{
			m_n32True++;
			m_n32False = -1;
			UserSettings.ShowVIPAvatar = false;
			m_pobjSelect.gameObject.SetActive(false);
		}
		else if (m_n32False == -1)
		{
			m_n32False++;
			m_n32True = 0;
			UserSettings.ShowVIPAvatar = true;
			m_pobjSelect.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// 显示头像
	/// </summary>
	void AvatarOn()
	{
		m_n32False++;
		UserSettings.ShowVIPAvatar = true;
		m_pobjSelect.gameObject.SetActive(true);
	}

	/// <summary>
	/// 不显示头像
	/// </summary>
	void AvatarOff()
	{
		m_n32True++;
		UserSettings.ShowVIPAvatar = false;
		m_pobjSelect.gameObject.SetActive(false);
	}
}
