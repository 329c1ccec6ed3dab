/*
 * Shows a three-day tournament summary from a JsonData whose days sit under the keys "1", "2" and
 * "3". Init stores the data and type and picks the bonus icon; it closes the layer if no day
 * exists, and otherwise opens day 1. Each OnClickDayN shows one of three panels and fills it from
 * that day's ExtData. It then calls AboutMe to set the player's status and bonus, and actButton to
 * highlight the day's tab. m_strDay records the shown day for OnClickMyGames, and portrait clicks
 * open a read-only TournamentCardGroupInterface for the chosen uid.
 */
using UnityEngine;
using LitJson;

public class TournamentInfoInterface : MonoBehaviour 
{
    public StringIDLabel m_strLabelStatus;
    public UILabel m_labelBonus;
    public UISprite m_uiSpriteBonus;
    public UISprite m_uiSpriteChampionBonus;

    public GameObject m_pobjDay1;
    public GameObject m_pobjDay2;
    public GameObject m_pobjDay3;

    public UITexture m_texHead;
    public UILabel m_labelName;//1
    public UISprite m_uiSpriteButtonCardGroup;
    public BoxCollider m_colliderMy;

    public UILabel m_strLabelWinPerson;//2
    public UILabel m_strLabelLostPerson;

    public UITexture m_texLeft2;//3
    public UITexture m_texLeft1;
    public UITexture m_texRight2;
    public UITexture m_texRight1;

    public UILabel m_labelNameLeft2;
    public UILabel m_labelNameLeft1;
    public UILabel m_labelNameRight2;
    public UILabel m_labelNameRight1;

    public UITexture m_texChampion;//4
    public UILabel m_uilabelChampionName;
    public UILabel m_uilabelChampionBonus;
    public StringIDLabel m_uilabelChampionTitle;

    private float m_fLastDraggbleX;
    private float m_fScreenWidth;
    private JsonData m_JsData;

    public GameObject m_pobjDay1Btn;
    public GameObject m_pobjDay2Btn;
    public GameObject m_pobjDay3Btn;

    /// <summary>
    /// The tab currently highlighted by actButton, or null before the first day is shown.
    /// </summary>
    private GameObject m_objActiveButton = null;
    /// <summary>
    /// Empty until a day panel is shown; OnClickMyGames uses it both as a key into m_JsData and as
    /// the day passed on.
    /// </summary>
    private string m_strDay = string.Empty;
    private string m_strType = string.Empty;
    /// <summary>
    /// Restyled only when the language is "en"; index 0 also moves, and indexes 1 and 2 only change
    /// font size.
    /// </summary>
    public GameObject[] buttonTag = new GameObject[3];


    public void Init(JsonData res, string type)
    {
        if (GameClient.Instance.m_strLanguage == "en")
        {
            for (int i = 0; i < buttonTag.Length; i++)
            {
                StringIDLabel label = buttonTag[i].GetComponent<StringIDLabel>();
                if (i == 1 || i == 2)
                {
                    label.FontSize = new Vector2(20, 20);
                }
                if (i == 0)
                {
                    label.FontSize = new Vector2(24, 24);
                    label.transform.localPosition = new Vector3(-535, -32, -2);
                }
            }
        }

        m_strType = type;
        m_JsData = res;
        if (type == "1")
        {
            m_uiSpriteBonus.spriteName = "icon_coin_2";
        }
        else if (type == "2")
        {
            m_uiSpriteBonus.spriteName = "icon_dimond_2";
        }
        // Closes at once when the data holds none of the three days.
        if (!res.Contains("1") && !res.Contains("2") && !res.Contains("3"))
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }
        // Day 1 is the entry view; OnClickDay1 itself closes the layer when "1" is missing.
        OnClickDay1();
    }

    /// <summary>
    /// Indexes days by position (i = day - 1), so it relies on the entries being in day order. It
    /// walks back from the given day to the first day and stops at the latest entry with a "me"
    /// list, using that list's last element. For day "3" it checks positions 2, 1 and 0.
    /// </summary>
    private void AboutMe(string day)
    {
        int i = int.Parse(day) - 1;
        for (; i >= 0; i--)
        {
            if (m_JsData[i].Contains("me"))
            {
                int count = m_JsData[i]["me"].Count;
                if (m_JsData[i]["me"][count - 1]["Group"].ToString() == "1")
                {
                    m_strLabelStatus.stringID = "winner_group";
                }
                else if (m_JsData[i]["me"][count - 1]["Group"].ToString() == "2")
                {
                    m_strLabelStatus.stringID = "loser_group";
                }
                else if (m_JsData[i]["me"][count - 1]["Group"].ToString() == "3")//轮空
                {
                    m_strLabelStatus.stringID = "obsolete_group";
                }
                m_labelBonus.text = m_JsData[i]["me"][count - 1]["Bonus"].ToString();
                break;
            }
        }

        // i ends below zero only when no day had "me"; the player is then treated as not joined,
        // and both the card group button and m_colliderMy are disabled.
        if (i < 0)
        {
            m_strLabelStatus.stringID = "notJoinRace";
            m_uiSpriteButtonCardGroup.spriteName = "button_0_gray";
            m_uiSpriteButtonCardGroup.transform.parent.GetComponent<BoxCollider>().enabled = false;//不可修改卡组按钮
            m_colliderMy.enabled = false;
            m_labelBonus.text = "0";
        }
        else
        {
            // On day 3 the bonus and group from that day's ExtData replace the values found in
            // "me"; a null Bonus shows "0" and returns, keeping the status from "me".
            if (day == "3")
            {
                if (m_JsData[2]["ExtData"]["Bonus"] == null)
                {
                    m_labelBonus.text = "0";
                    return;
                }
                // Parsing and reprinting normalises the number, so "0500" displays as "500".
                m_labelBonus.text = int.Parse(m_JsData[2]["ExtData"]["Bonus"].ToString()).ToString();
                // A null Group marks the player as not joined even though a "me" entry was found.
                if (m_JsData[2]["ExtData"]["Group"] == null)
                {
                    m_strLabelStatus.stringID = "notJoinRace";
                }
                else if (m_JsData[2]["ExtData"]["Group"].ToString() == "1")
                {
                    m_strLabelStatus.stringID = "winner_group";
                }
                else if (m_JsData[2]["ExtData"]["Group"].ToString() == "2")
                {
                    m_strLabelStatus.stringID = "loser_group";
                }
                else if (m_JsData[2]["ExtData"]["Group"].ToString() == "3")//轮空
                {
                    m_strLabelStatus.stringID = "obsolete_group";
                }
            }
        }
    }

    /// <summary>
    /// Passes true as the last argument, so the card-group layer always disables editing, even for
    /// the current user.
    /// </summary>
    private void LoadCardGroup(string uid)
    {
        UISystem.Instance.CreateLayer("Arena/Tournament/TournamentCardGroupInterface", delegate(GameObject obj)
        {
            obj.GetComponent<TournamentCardGroupInterface>().Init(uid, m_strType, true);
        });
    }


    private void OnClickMyGames()
    {
        // Publishes the shown day through the TournamentLogicData singleton before either game
        // layer opens.
        Singleton<TournamentLogicData>.Instance.day = m_strDay;
        // Day 3 opens the final results list from "last4", and other days open the detail list for
        // the current user from that day's "me" entries.
        if (m_strDay == "3")
        {
            UISystem.Instance.CreateLayer("Arena/Tournament/FriendGamesInterface", delegate(GameObject obj)
            {
                if (m_JsData[m_strDay].Contains("last4"))
                {
                    obj.GetComponent<DynamisCreate>().Init(m_JsData[m_strDay]["last4"]);
                }
                obj.GetComponent<FriendGamesInterface>().LastResult();
            });
        }
        else
        {
            UISystem.Instance.CreateLayer("Arena/Tournament/DetailGamesInterface", delegate(GameObject obj)
            {
                obj.GetComponent<DetailGamesInterface>().Init(UserData.Instance.Info.UID, m_strDay, m_JsData);
                if (m_JsData[m_strDay].Contains("me"))
                {
                    obj.GetComponent<DynamisCreate>().Init(m_JsData[m_strDay]["me"]);
                }
            });
        }
    }
    
    /// <summary>
    /// Undoes the previous highlight by moving that tab up 6 units and setting "button_2", then
    /// moves the new tab down 6 and sets "button_3". Passing the same tab again raises it and
    /// lowers it, so its net position is unchanged.
    /// </summary>
    void actButton(GameObject button)
    {
        UIButton uiButton = null;
        UISprite sprite = null;
        if (m_objActiveButton != null)
        {
            m_objActiveButton.transform.localPosition = new Vector3(
                    m_objActiveButton.transform.localPosition.x,
                    m_objActiveButton.transform.localPosition.y + 6,
                    m_objActiveButton.transform.localPosition.z);

            uiButton = m_objActiveButton.GetComponent<UIButton>();
            sprite = uiButton.tweenTarget.GetComponent<UISprite>();
            sprite = uiButton.GetComponentInChildren<UISprite>();
            sprite.spriteName = "button_2";
        }
        m_objActiveButton = button;
        // A null argument only clears the current highlight.
        if (button == null)
            return;
        m_objActiveButton.transform.localPosition = new Vector3(
                    m_objActiveButton.transform.localPosition.x,
                    m_objActiveButton.transform.localPosition.y - 6,
                    m_objActiveButton.transform.localPosition.z);
        uiButton = m_objActiveButton.GetComponent<UIButton>();
        sprite = uiButton.tweenTarget.GetComponent<UISprite>();
        sprite.spriteName = "button_3";
    }

    private void OnBackButton()
    {
        UISystem.Instance.Backward(gameObject);
    }

    /// <summary>
    /// Left portraits map to WinList and right portraits to LoseList, with the "1" slots at index
    /// 0; both lists need at least two entries.
    /// </summary>
    private void OnClickLeft1Day2()
    {
        LoadCardGroup(m_JsData["2"]["ExtData"]["WinList"][0]["Uid"].ToString());
    }

    private void OnClickLeft2Day2()
    {
        LoadCardGroup(m_JsData["2"]["ExtData"]["WinList"][1]["Uid"].ToString());
    }

    private void OnClickRight1Day2()
    {
        LoadCardGroup(m_JsData["2"]["ExtData"]["LoseList"][0]["Uid"].ToString());
    }

    private void OnClickRight2Day2()
    {
        LoadCardGroup(m_JsData["2"]["ExtData"]["LoseList"][1]["Uid"].ToString());
    }

    private void OnClickCardsInfo()
    {
        LoadCardGroup(UserData.Instance.Info.UID);
    }

    /// <summary>
    /// Reads the champion's uid from day 3, so it depends on "3" being present.
    /// </summary>
    private void OnClickChampionCardGroup()
    {
        LoadCardGroup(m_JsData["3"]["ExtData"]["Champion"]["Uid"].ToString());
    }

    /// <summary>
    /// When "3" is missing the click does nothing and the current panel stays.
    /// </summary>
    private void OnClickDay3()
    {
        if (m_JsData.Contains("3"))
        {
            m_strDay = "3";
            m_pobjDay1.gameObject.SetActive(false);
            m_pobjDay2.gameObject.SetActive(false);
            m_pobjDay3.gameObject.SetActive(true);
            ResourceSystem.Load(Common.GetCardHeadPath(m_JsData["3"]["ExtData"]["Champion"]["Avatar"].ToString(), m_JsData["3"]["ExtData"]["Champion"]["Sex"].ToString()), delegate(Object texture)
            {
                m_texChampion.mainTexture = texture as Texture;
            });
            m_uilabelChampionName.text = m_JsData["3"]["ExtData"]["Champion"]["NickName"].ToString();
            m_uilabelChampionBonus.text = m_JsData["3"]["ExtData"]["Champion"]["Bonus"].ToString();
            // The type picks the champion title and the coin or diamond icon; other types leave
            // both as they were.
            if (m_strType == "1")
            {
                m_uilabelChampionTitle.stringID = "coinchampion";
                m_uiSpriteChampionBonus.spriteName = "icon_coin_2";
            }
            else if (m_strType == "2")
            {
                m_uilabelChampionTitle.stringID = "gouyuchampion";
                m_uiSpriteChampionBonus.spriteName = "icon_dimond_2";
            }
            AboutMe("3");
            actButton(m_pobjDay3Btn);
        }
        else
        {

        }
    }

    /// <summary>
    /// When "2" is missing the click does nothing; otherwise all four portraits load
    /// asynchronously.
    /// </summary>
    private void OnClickDay2()
    {
        if (m_JsData.Contains("2"))
        {
            m_strDay = "2";
            m_pobjDay1.gameObject.SetActive(false);
            m_pobjDay2.gameObject.SetActive(true);
            m_pobjDay3.gameObject.SetActive(false);
            m_labelNameLeft1.text = m_JsData["2"]["ExtData"]["WinList"][0]["NickName"].ToString();
            m_labelNameLeft2.text = m_JsData["2"]["ExtData"]["WinList"][1]["NickName"].ToString();
            m_labelNameRight1.text = m_JsData["2"]["ExtData"]["LoseList"][0]["NickName"].ToString();
            m_labelNameRight2.text = m_JsData["2"]["ExtData"]["LoseList"][1]["NickName"].ToString();

            ResourceSystem.Load(Common.GetCardHeadPath(m_JsData["2"]["ExtData"]["WinList"][0]["Avatar"].ToString(), m_JsData["2"]["ExtData"]["WinList"][0]["Sex"].ToString()), delegate(Object texture)
            {
                m_texLeft1.mainTexture = texture as Texture;
            });
            ResourceSystem.Load(Common.GetCardHeadPath(m_JsData["2"]["ExtData"]["WinList"][1]["Avatar"].ToString(), m_JsData["2"]["ExtData"]["WinList"][1]["Sex"].ToString()), delegate(Object texture)
            {
                m_texLeft2.mainTexture = texture as Texture;
            });
            ResourceSystem.Load(Common.GetCardHeadPath(m_JsData["2"]["ExtData"]["LoseList"][0]["Avatar"].ToString(), m_JsData["2"]["ExtData"]["LoseList"][0]["Sex"].ToString()), delegate(Object texture)
            {
                m_texRight1.mainTexture = texture as Texture;
            });
            ResourceSystem.Load(Common.GetCardHeadPath(m_JsData["2"]["ExtData"]["LoseList"][1]["Avatar"].ToString(), m_JsData["2"]["ExtData"]["LoseList"][1]["Sex"].ToString()), delegate(Object texture)
            {
                m_texRight2.mainTexture = texture as Texture;
            });
            AboutMe("2");
            actButton(m_pobjDay2Btn);
        }
        else
        {

        }
    }

    /// <summary>
    /// Unlike days 2 and 3, a missing "1" closes the whole layer.
    /// </summary>
    private void OnClickDay1()
    {
        if (m_JsData.Contains("1"))
        {
            m_strDay = "1";
            m_pobjDay1.gameObject.SetActive(true);
            m_pobjDay2.gameObject.SetActive(false);
            m_pobjDay3.gameObject.SetActive(false);
            m_labelName.text = m_JsData["1"]["ExtData"]["NickName"].ToString();
            ResourceSystem.Load(Common.GetCardHeadPath(m_JsData["1"]["ExtData"]["Avatar"].ToString(), m_JsData["1"]["ExtData"]["Sex"].ToString()), delegate(Object texture)
            {
                m_texHead.mainTexture = texture as Texture;
            });
            m_strLabelWinPerson.text = m_JsData["1"]["ExtData"]["WinNum"].ToString();
            m_strLabelLostPerson.text = m_JsData["1"]["ExtData"]["LoseNum"].ToString();
            AboutMe("1");
            actButton(m_pobjDay1Btn);
        }
        else
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }
    }
}
