/*
 * Shows the journey point reward popup. JourneyPointAward requests the points status on Init and
 * shows a loading indicator. When the response arrives, it creates one JourneyAwardItem row under
 * its grid for each pointStatus entry. JourneyItemPrefab fills such a row. Init reads one JSON
 * layout and InitJourney, the one used here, reads another. Both set status colours and text, a
 * points label, and a reward label chosen by which reward key is present. Closing destroys the
 * popup and calls Refresh on the JourneyInterface above it.
 */
using UnityEngine;
using System;
using LitJson;

public class JourneyItemPrefab : MonoBehaviour
{
    public StringIDLabel m_strlabelName;        //奖励信息
    public StringIDLabel m_strlabelPoint;       //成就信息
    public StringIDLabel m_strlabelStatus;      //状态信息
    public StringIDLabel m_strlabelCardInfo;    //活动卡信息
    public UISprite m_uiSprite;  //奖励卡的图片

    /// <summary>
    /// Reads entries with status, actPoint and reward; status 3, 2 and 1 map to not finished,
    /// finished and got, each with black text and a red status, while any other status leaves
    /// colours and status text as they were.
    /// </summary>
    public void Init(JsonData data)
    {
        m_uiSprite.gameObject.SetActive(false);

        if (data["status"].ToString() == "3")
        {
            m_strlabelName.color = new Color(0f, 0f, 0f, 1f);
            m_strlabelPoint.color = new Color(0f, 0f, 0f, 1f);
            m_strlabelStatus.color = new Color(1f, 0f, 0f, 1f);
            m_strlabelCardInfo.color = new Color(0f, 0f, 0f, 1f);

            m_strlabelStatus.stringID = "dwarfNotFin";
        }
        else if (data["status"].ToString() == "2")
        {
            m_strlabelName.color = new Color(0f, 0f, 0f, 1f);
            m_strlabelPoint.color = new Color(0f, 0f, 0f, 1f);
            m_strlabelStatus.color = new Color(1f, 0f, 0f, 1f);
            m_strlabelCardInfo.color = new Color(0f, 0f, 0f, 1f);

            m_strlabelStatus.stringID = "dwarfFin";
        }
        else if (data["status"].ToString() == "1")
        {
            m_strlabelName.color = new Color(0f, 0f, 0f, 1f);
            m_strlabelPoint.color = new Color(0f, 0f, 0f, 1f);
            m_strlabelStatus.color = new Color(1f, 0f, 0f, 1f);
            m_strlabelCardInfo.color = new Color(0f, 0f, 0f, 1f);

            m_strlabelStatus.stringID = "dwarfGot";
        }
        m_strlabelPoint.text = data["actPoint"].ToString() + " " + Singleton<LanguageSystem>.Instance.IDTable.GetUIString("point");

        // Reward keys are checked in this order and only the first match is shown, so an entry
        // with both coins and card shows coins only.
        if (data["reward"].Contains("coins"))
        {
            m_strlabelName.stringID = "activity1";
            m_strlabelName.Format(new string[1] { data["reward"]["coins"].ToString() });
        }
        else if (data["reward"].Contains("ticket"))
        {
            m_strlabelName.stringID = "activity3";
            m_strlabelName.Format(new string[1] { data["reward"]["ticket"].ToString() });
        }
        else if (data["reward"].Contains("card"))
        {
            // Card rewards show a star sprite named after the card's star count, e.g. card_star_5.
            m_uiSprite.gameObject.SetActive(true);

            CardInfo cardInfo = Singleton<CardDataBase>.Instance.GetCardForID(data["reward"]["card"][0].ToString());
            if (cardInfo != null)
            {
                m_uiSprite.spriteName = "card_star_" + cardInfo.Star.ToString();
                m_strlabelCardInfo.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("card") + " " + cardInfo.CardName;
            }
            else
            {
                // If the card is missing only an error is logged; the sprite stays active with its
                // previous name.
                DebugLog.LogError("don't find Card " + data["reward"]["card"][0].ToString());
            }
        }
        else if (data["reward"].Contains("cash"))
        {
            m_strlabelName.stringID = "activity2";
            m_strlabelName.Format(new string[1] { data["reward"]["cash"].ToString() });
        }
        else if (data["reward"].Contains("cardChips"))
        {//芯片类型
            m_uiSprite.gameObject.SetActive(true);

            // cardChips is an array of objects, and only the first is shown: its chipId gives the
            // name and its num the count, e.g. " X3" for num 3.
            CardInfo cardInfo = Singleton<CardDataBase>.Instance.GetCardForID(data["reward"]["cardChips"][0]["chipId"].ToString());
            if (cardInfo != null)
            {
                m_uiSprite.spriteName = "card_star_" + cardInfo.Star.ToString();
                m_strlabelCardInfo.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("chip") + " " + cardInfo.CardName 
                    + " X" + data["reward"]["cardChips"][0]["num"].ToString();
            }
            else
            {
                DebugLog.LogError("don't find Card chip " + data["reward"]["cardChips"][0]["chipId"].ToString());
            }
        }
    }
	
	//积分排行排名 奖励
	public void InitJourney(JsonData data)
	{
		// Unlike Init, status 0 means not finished and 1 means got, with the status drawn black;
		// the amount comes from point rather than actPoint.
		m_uiSprite.gameObject.SetActive(false);

		if (data["status"].ToString() == "0")
		{
			m_strlabelName.color = new Color(0f, 0f, 0f, 1f);
			m_strlabelPoint.color = new Color(0f, 0f, 0f, 1f);
			m_strlabelStatus.color = new Color(1f, 0f, 0f, 1f);
			m_strlabelCardInfo.color = new Color(0f, 0f, 0f, 1f);
			
			m_strlabelStatus.stringID = "dwarfNotFin";
		}
		else if (data["status"].ToString() == "1")
		{
			m_strlabelName.color = new Color(0f, 0f, 0f, 1f);
			m_strlabelPoint.color = new Color(0f, 0f, 0f, 1f);
			m_strlabelStatus.color = new Color(0f, 0f, 0f, 1f);
			m_strlabelCardInfo.color = new Color(0f, 0f, 0f, 1f);
			
			m_strlabelStatus.stringID = "dwarfGot";
		}
		m_strlabelPoint.text = data["point"].ToString() + " " + Singleton<LanguageSystem>.Instance.IDTable.GetUIString("point");
		
		// Same key order as Init, but an honor reward matches a branch that sets nothing, and
		// chips use cardChip with a parallel cardChipNum array instead of cardChips objects.
		if (data["reward"].Contains("coins"))
		{
			m_strlabelName.stringID = "activity1";
			m_strlabelName.Format(new string[1] { data["reward"]["coins"].ToString() });
		}
		else if (data["reward"].Contains("ticket"))
		{
			m_strlabelName.stringID = "activity3";
			m_strlabelName.Format(new string[1] { data["reward"]["ticket"].ToString() });
		}
		else if (data["reward"].Contains("card"))
		{
			m_uiSprite.gameObject.SetActive(true);
			
			CardInfo cardInfo = Singleton<CardDataBase>.Instance.GetCardForID(data["reward"]["card"][0].ToString());
			if (cardInfo != null)
			{
				m_uiSprite.spriteName = "card_star_" + cardInfo.Star.ToString();
				m_strlabelCardInfo.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("card") + " " + cardInfo.CardName;
			}
			else
			{
				DebugLog.LogError("don't find Card " + data["reward"]["card"][0].ToString());
			}
		}
		else if (data["reward"].Contains("cash"))
		{
			m_strlabelName.stringID = "activity2";
			m_strlabelName.Format(new string[1] { data["reward"]["cash"].ToString() });
		}
		else if (data["reward"].Contains("honor"))
		{
			
		}
		else if (data["reward"].Contains("cardChip"))
		{//芯片类型
			m_uiSprite.gameObject.SetActive(true);
			
			// cardChip and cardChipNum are parallel arrays; only their first elements are shown.
			CardInfo cardInfo = Singleton<CardDataBase>.Instance.GetCardForID(data["reward"]["cardChip"][0].ToString());
			if (cardInfo != null)
			{
				m_uiSprite.spriteName = "card_star_" + cardInfo.Star.ToString();
				m_strlabelCardInfo.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("chip") + " " + cardInfo.CardName 
					+ " X" + data["reward"]["cardChipNum"][0].ToString();
			}
			else
			{
				DebugLog.LogError("don't find Card chip " + data["reward"]["cardChip"][0].ToString());
			}
		}
	}

    
    
}

public class JourneyPointAward : MonoBehaviour 
{
    public UIGrid m_ItemGrid;

    public void Init()
    {
        // The ShowLoading call below is paired with OnLoadOK(null) in OnAckGetAwards.
        HttpClient.Instance.Request("Journey.php?do=GetPointsAchievedStatus", null, OnAckGetAwards);
        UISystem.Instance.ShowLoading(null);
    }

    void OnAckGetAwards(Response res)
    {
        // Loading ends before the error check, so the indicator closes on failure too; a failed
        // request then destroys the whole popup.
        UISystem.Instance.OnLoadOK(null);
        if (res.NetError || !res.Success)
        {
            Destroy(gameObject);
            return;
        }
        CreateItem(res.Data);
    }

    void CreateItem(JsonData data)
    {
        // Without pointStatus no rows are made and the grid stays empty.
        if (data.Contains("pointStatus"))
        {
            for (int i = 0; i < data["pointStatus"].Count; i++)
            {
                // Each row's prefab comes through a ResourceSystem callback, which instantiates it
                // under the grid, names it by index and fills it with InitJourney.
                ResourceSystem.Load("GUI/Journey/JourneyAwardItem", delegate(UnityEngine.Object prefab)
                {
                    GameObject obj = Instantiate(prefab) as GameObject;
                    obj.transform.parent = m_ItemGrid.gameObject.transform;
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localPosition = new Vector3(0f, 0f, -5f);
                    obj.name = i.ToString("000");
                    obj.GetComponent<JourneyItemPrefab>().InitJourney(data["pointStatus"][i]);
                }
                );
                
            }
            m_ItemGrid.Reposition();
        }
    }


    void OnClickClose()
    {
        // Destroy takes effect at the end of the frame, so the parent lookup on the next line
        // still finds JourneyInterface and calls its Refresh.
        Destroy(gameObject);
        gameObject.transform.parent.GetComponent<JourneyInterface>().Refresh();
    }
}
