/*
 * Fills one row of a thief list from a Thief record and keeps track of whether the row looks
 * selected. setThief saves the thief's ID and writes the type, level, HP, round count, discoverer,
 * last attacker, avatar and runaway state into the bound widgets. It then picks yellow/green or
 * gray sprites based on isSelect. A click sends the saved ID upward as OnClickThieve and turns the
 * row yellow at once. OnCancelSelect turns the row gray again only when it receives that same ID.
 */
using UnityEngine;

public class ThieveElement : MonoBehaviour
{
    public StringIDLabel m_strIDThieveType;
    public StringIDLabel m_strIDRunaway_1;
    public StringIDLabel m_strIDRunaway_2;
    public StringIDLabel m_strIDRunaway_3;
    public StringIDLabel m_labelLevel;
    public UILabel m_labelAttack;
    public UILabel m_labelAttackNum;
    public StringIDLabel m_labelDiscoverer;
    public UILabel m_labelLastAttack;
    public UITexture m_texHeaderPic;
    public TimeCountdown m_labelRunawayTime;

    public UISprite m_sprBackground;
    public UISprite m_sprScroll;

    /// <summary>
    /// Holds the thief ID saved by setThief. OnClick sends it upward, and OnCancelSelect compares
    /// incoming IDs against it.
    /// </summary>
    string m_n32ID;

    void Awake()
    {

        // Removing a UIPanel on this object leaves its widgets to be drawn by a panel higher up
        // the hierarchy.
        UIPanel panel = transform.GetComponent<UIPanel>();
        if (panel != null) {
            Destroy(panel);
        }
    }

    /// <summary>
    /// The English layout moves and resizes several labels to fixed local positions each time this
    /// runs.
    /// </summary>
    public void setThief(Thief thief, bool isSelect)
    {
        //en语言采用特殊布局
        if(GameClient.Instance.m_strLanguage == "en")
        {
            m_labelLevel.transform.localPosition = new Vector3(323, -50, -1);
            m_labelLevel.FontSize = new Vector2(30, 35);
            m_labelRunawayTime.transform.localPosition = new Vector3(554, -50, -1);
            m_labelRunawayTime.GetComponent<StringIDLabel>().FontSize = new Vector2(30, 40);
            m_strIDRunaway_1.transform.localPosition = new Vector3(687, -50, -1);
            m_strIDRunaway_1.FontSize = new Vector2(32, 32);
            m_strIDRunaway_3.FontSize = new Vector2(32, 32);
            m_labelAttack.transform.localPosition = new Vector3(236, -93, -1);
            m_labelDiscoverer.transform.localPosition = new Vector3(286, -133, -1);
            m_labelAttackNum.transform.localPosition = new Vector3(660, -93, -1);
            m_labelLastAttack.transform.localPosition = new Vector3(544, -133, -1);
        }
        m_n32ID = thief.ID;
        // Type 1 selects the "mysticThief" string, and every other type value falls back to
        // "eliteThief".
        if (thief.Type == 1){ //神秘
            m_strIDThieveType.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("mysticThief");
        } else {//精英，boss
            m_strIDThieveType.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("eliteThief");
        }
        // A TypeID of 3, for example, shows "LEVEL.3".
        m_labelLevel.text = "LEVEL."+thief.TypeID;
        // The HPMax > 0 test comes first, so an HPMax of 0 skips both ratio branches and shows a
        // plain "HP/0". Example: HP 30 of 100 gives a ratio of 0.3, which lands in the first
        // branch as "30[-]/100".
        if (thief.HPMax > 0 && (float)thief.HP / (float)thief.HPMax < 0.5f && (float)thief.HP / (float)thief.HPMax > 0.2f) {
            m_labelAttack.text = thief.HP+"[-]/"+thief.HPMax;
        } else if (thief.HPMax > 0 && (float)thief.HP / (float)thief.HPMax <= 0.2f) {
            m_labelAttack.text = thief.HP + "[-]/" + thief.HPMax;
        } else {
            m_labelAttack.text = thief.HP+"/"+thief.HPMax;
        }
        m_labelAttackNum.text = thief.Round.ToString();

        m_labelDiscoverer.text = thief.NickName;
        m_labelLastAttack.text = thief.LastAttackerName;
        //头像图片

        ResourceSystem.Load(Common.GetCardHeadPath(thief.Avatar, thief.Sex), (Object asset) => {
            m_texHeaderPic.mainTexture = asset as Texture;
        });

        // Status 2 shows only the second runaway label, whatever FleeTime is. Otherwise, a
        // FleeTime of zero or less shows only the third label, and a positive FleeTime starts the
        // countdown next to the first label.
        if (thief.Status == 2) {
            m_labelRunawayTime.gameObject.SetActive(false);
            m_strIDRunaway_1.gameObject.SetActive(false);
            m_strIDRunaway_2.gameObject.SetActive(true);
            m_strIDRunaway_3.gameObject.SetActive(false);
        } else if (thief.FleeTime <= 0) {
            m_labelRunawayTime.gameObject.SetActive(false);
            m_strIDRunaway_1.gameObject.SetActive(false);
            m_strIDRunaway_2.gameObject.SetActive(false);
            m_strIDRunaway_3.gameObject.SetActive(true);
        } else {
            m_labelRunawayTime.gameObject.SetActive(true);
            m_strIDRunaway_1.gameObject.SetActive(true);
            m_labelRunawayTime.setTime(thief.FleeTime);
            m_strIDRunaway_2.gameObject.SetActive(false);
            m_strIDRunaway_3.gameObject.SetActive(false);
        }

        if (isSelect)
        {
            m_sprBackground.spriteName = "yellow_short";
            m_sprScroll.spriteName = "green_scroll";
        }else
        {
            m_sprBackground.spriteName = "gray_short";
            m_sprScroll.spriteName = "gray_scroll";
        }
    }

    void OnClick()
    {
        // The saved ID travels up the hierarchy, and the row marks itself selected without waiting
        // for a reply.
        SendMessageUpwards("OnClickThieve", m_n32ID);
        m_sprBackground.spriteName = "yellow_short";
        m_sprScroll.spriteName = "green_scroll";
    }

    void OnCancelSelect(string id)
    {
        // A call carrying any other row's ID leaves this row's sprites unchanged.
        if (id.Equals(m_n32ID))
        {
            m_sprBackground.spriteName = "gray_short";
            m_sprScroll.spriteName = "gray_scroll";
        }
    }
}
