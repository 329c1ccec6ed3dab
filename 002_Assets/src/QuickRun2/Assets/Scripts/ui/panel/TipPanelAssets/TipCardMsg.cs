/*
 * Fills a card tooltip panel from the card database. The setCardID overloads all funnel into the
 * eight-argument version. That version writes the header labels, rebuilds a column of skill icons,
 * and calls setOutside to fill the detail side with race, experience bar, description and a list
 * of skill text rows. It then loads the card art asynchronously. CardSkillElement and
 * CardSkillTxtElement are the prefab components used for icon rows and text rows. Rows are placed
 * from running counters, m_n32SkillNum for icons and a ref height for text rows, so each rebuild
 * first destroys and detaches the old rows.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// Icon row in the compact skill column; setSkill picks its sprite from the skill category.
/// </summary>
public class CardSkillElement : MonoBehaviour
{
    public UISprite m_Icon;

    public StringIDLabel m_SkillName ;

    void Awake()
    {
        // In NGUI a lineWidth of 0 removes the wrap limit, so Russian skill names are not wrapped.
        if (GameClient.Instance.m_strLanguage == "ru")
        {
            m_SkillName.lineWidth = 0;
        }
    }

    public void setSkill(string name,int type)
    {
        m_SkillName.text = name;
        // The category number is appended to a fixed prefix, e.g. type 3 gives the sprite
        // "rune_skill_3".
        string str = "rune_skill_" + type ;

        m_Icon.spriteName = str ;
    }

}

/// <summary>
/// Text row in the detail list: skill name, description and an optional unlock-level line.
/// </summary>
public class CardSkillTxtElement : MonoBehaviour
{
    public UILabel m_SkillName;

    public StringIDLabel m_SkillTxt;

    public StringIDLabel m_LockTxt5;

    public void SetSkill(string name, string Txt)
    {
        m_SkillName.text = name;
        m_SkillTxt.text = Txt;
        // English descriptions sit lower; SetLockLevel, called after this by addOutsideSkill, may
        // push them further down.
        if (GameClient.Instance.m_strLanguage.Equals("en"))
        {
            m_SkillTxt.transform.localPosition = new Vector3(0,-18,0);
        }
    }

    public void SetLockLevel(int level)
    {
        // Each of the three unlock thresholds shows the lock line with "5", "10" or "15". A level
        // matching none of them leaves the lock line as the prefab has it.
        if(level ==CardInfo.m_cn32SkillLevel1)
        {
            m_LockTxt5.gameObject.SetActive(true);
            m_LockTxt5.Format(new string[]{"5"});
            if (GameClient.Instance.m_strLanguage.Equals("en"))
            {
                // With the lock line shown, English text drops to -36 to leave room for it.
                m_SkillTxt.transform.localPosition = new Vector3(0, -36, 0);
            }
        }else if(level ==CardInfo.m_cn32SkillLevel2)
        {
            m_LockTxt5.gameObject.SetActive(true);
            m_LockTxt5.Format(new string[] { "10" });
            if (GameClient.Instance.m_strLanguage.Equals("en"))
            {
                m_SkillTxt.transform.localPosition = new Vector3(0, -36, 0);
            }
        }
        else if (level == CardInfo.m_cn32SkillLevel3)
        {
            m_LockTxt5.gameObject.SetActive(true);
            m_LockTxt5.Format(new string[] { "15" });
            if (GameClient.Instance.m_strLanguage.Equals("en"))
            {
                m_SkillTxt.transform.localPosition = new Vector3(0,-36, 0);
            }
        }
    }

    public float GetHeight()
    {
        // Measures every widget under this row in the parent's space; addOutsideSkill uses the
        // height to place the next row below.
        Bounds bound =  NGUIMath.CalculateRelativeWidgetBounds(transform.parent,transform) ;
        return bound.size.y ;
    }
}

public class TipCardMsg : MonoBehaviour
{
    //上部分
    public UITexture m_uitexCardTex;

    //显示下一级别
    public UILabel m_labelNextLevel;

    //右下角的 每n回合召唤
    public UILabel m_labelTimeWait;

    //显示星级
    public CardQualityManager m_CardQualityManager;

    //种族
    public UISprite m_usRace;

    //卡牌名
    public UILabel m_labelName;

    //攻击力
    public UILabel m_labelAttack;

    //血量
    public UILabel m_labelHP;

    //等级
    public UILabel m_labelLevel;

    //消耗精灵数
    public UILabel m_labelCost;

    //技能列表
    public GameObject m_Skills;

    //技能item prefab
    public GameObject m_SkillElement;

    //单个技能
    public GameObject m_SkillTxts;

    public GameObject m_skillTxtElement;

    public GameObject m_skillTxtElementEn;

    //卡牌描述
    public StringIDLabel m_CharacterInfo;

    //物品的
    public UISprite m_uisprExpRed;

    public UILabel m_labeExpNum;

    public UILabel m_labeOutLevel;

    public UILabel m_labeOutName;

    public StringIDLabel m_OutCardRace;

    public StringIDLabel m_OutWashTime;

    public StringIDLabel m_Stxt1;

    public GameObject m_ExpFrame;
    public UISprite m_ATK;
    public UISprite m_DEF;
    /// <summary>
    /// Two English-only widgets moved in Start; the array must hold at least two entries.
    /// </summary>
    public GameObject[] m_ObjEn = new GameObject[2]; 

    //技能数量
    private int m_n32SkillNum = 0;

    //高度间隔
    private float m_f32OffHeight = 20f;

    /// <summary>
    /// Vertical step between skill icons, e.g. the third icon sits at y = 82.
    /// </summary>
    private float m_f32Height = 41;

    public GameObject m_ChipImage;

    public GameObject m_ActImage;

    public GameObject m_gridImg;

    public StringIDLabel m_ActLabel;

    /// <summary>
    /// Start runs after Awake, so these English sprite and position swaps replace the prefab values
    /// once per instance.
    /// </summary>
    void Start()
    {
        if (GameClient.Instance.m_strLanguage.Equals("en"))
        {
            m_ATK.spriteName = "card_atk_en";
            m_DEF.spriteName = "card_hp_en";
            this.m_ObjEn[0].transform.localPosition =new Vector3(374.7f,198.5f,-2);
            this.m_ObjEn[1].transform.localPosition =new Vector3(523.8f,198.5f,-3);
        }
    }

    void Awake()
    {
        m_Stxt1.stringID = "faction";
    }

    public void setCardID(string id, int level, int energy, IxleniaCardDetails.RightImage rImage)
    {
        // Default overload: no evolution, no wash count, no extra skill, chip hidden.
        setCardID(id, level, energy, false, 0, null,rImage);
    }

    public void setCardID(string id, int level, int energy, bool evolution, int washTime, string skillID,IxleniaCardDetails.RightImage rImage)
    {
        setCardID(id, level, energy, evolution, washTime, skillID, false, rImage);
    }

    public void setFragCardID(string id)
    {
        // Fragment view: level 0, no experience, chip image shown and no event badge.
        setCardID(id, 0, 0, false, 0, null, true, IxleniaCardDetails.RightImage.NullImage);
    }

    public void setCardID(string id, int level, int energy, bool evolution, int washTime, string skillID, bool showChip, IxleniaCardDetails.RightImage rImage)
    {
        // A null or empty id leaves every widget as it was, whereas an unknown id resets them in
        // the else branch.
        if (string.IsNullOrEmpty(id))
        {
            return;
        }
        m_ChipImage.SetActive(showChip);
        CardInfo card = CardDataBase.Instance.GetCardForID(id);
        if (card != null)
        {
            m_labelName.text = card.CardName;
            m_labelName.color = card.StarColor;
            m_labelLevel.text = level.ToString();
            // level indexes the per-level stat arrays directly, so it must lie within their
            // length.
            m_labelAttack.text = card.AttackArray[level].ToString();
            m_labelHP.text = card.HpArray[level].ToString();
            m_CardQualityManager.setCardQuality(card.Star,CardQualityManager.IconSize.Middle);
            m_usRace.spriteName = CardDataBase.GetCardRace(card.Race, false);
            // Evolved cards show the evolution cost instead of the base cost.
            if (evolution)
            {
                m_labelCost.text = card.EvoCost.ToString();
            }
            else
            {
                m_labelCost.text = card.Cost.ToString();
            }
            m_labelTimeWait.text = card.Wait.ToString();

            // Icons are rebuilt first; setOutside then looks the same card up again and fills the
            // detail side.
            setCardSkill(id, level, evolution,skillID);

            this.setOutside(id, level, energy, evolution, washTime, skillID);

            // The load is asynchronous. The callback assigns the texture only if something loaded
            // and the widget still exists when it runs.
            ResourceSystem.Load(Common.GetCardImgPath(card.CardId), delegate(Object asset)
            {
                if (asset != null && m_uitexCardTex != null)
                {
                    m_uitexCardTex.mainTexture = asset as Texture;
                }
            });

            this.ShowRightImage(rImage, card.OnlyNum);
        }
        else
        {
            m_labelName.text = string.Empty;
            m_labelLevel.text = "0";
            m_labelAttack.text = "0";
            m_labelHP.text = "0";
            m_CardQualityManager.setCardQuality(0, CardQualityManager.IconSize.Middle);
            m_labelCost.text = "0";
            m_labelTimeWait.text = "0";
            m_uitexCardTex.mainTexture = null;
            m_labeOutName.text = string.Empty;
            m_labeOutLevel.text = "0";
            m_labeExpNum.text = "0/0";
            m_uisprExpRed.fillAmount = 0;
        }
    }

    /// <summary>
    /// Toggles the experience frame, number and bar together.
    /// </summary>
    public void showExp(bool bShow)
    {
        m_ExpFrame.SetActive(bShow);
        m_labeExpNum.gameObject.SetActive(bShow);
        m_uisprExpRed.gameObject.SetActive(bShow);
    }

    /// <summary>
    /// 设置卡牌的技能信息
    /// </summary>
    /// <param name="id"></param>
    /// <param name="level"></param>
    private void setCardSkill(string id, int level,bool evolution,string skillID)
    {
        // Destroy is deferred to the end of the frame, so indexing children while destroying stays
        // valid. DetachChildren then empties the parent at once, so the icon counter can restart
        // at 0.
        CardInfo card = CardDataBase.Instance.GetCardForID(id);
        for (int i = 0; i < m_Skills.transform.childCount; i++)
        {
            Destroy(m_Skills.transform.GetChild(i).gameObject);
        }
        m_Skills.transform.DetachChildren();
        m_n32SkillNum = 0;
        string[] str = null;

        // Icons are added in this order: evolution skill, second locked set, first locked set,
        // base skills. Because y grows with the count, the base skills end up highest. Example: an
        // unlocked LockSkill1 skill and one base skill land at y 0 and y 41.
        if (evolution && !string.IsNullOrEmpty(skillID))
        {
            if (level >= CardInfo.m_cn32SkillLevel3)
            {
                this.addSkillIcon(skillID);
            }
        }

        if (!string.IsNullOrEmpty(card.LockSkill2))
        {
            // Skill fields hold ids joined by '_'. Each id in a locked set is added only once the
            // level reaches that set's threshold.
            str = card.LockSkill2.Split('_');
            for (int i = 0; i < str.Length; i++)
            {
                if (level >= CardInfo.m_cn32SkillLevel2)
                {
                    addSkillIcon(str[i]);
                }
            }
        }
        if (!string.IsNullOrEmpty(card.LockSkill1))
        {
            str = card.LockSkill1.Split('_');
            for (int i = 0; i < str.Length; i++)
            {
                if (level >= CardInfo.m_cn32SkillLevel1)
                {
                    addSkillIcon(str[i]);
                }
            }
        }
        if (!string.IsNullOrEmpty(card.Skill))
        {
            str = card.Skill.Split('_');
            for (int i = 0; i < str.Length; i++)
            {
                addSkillIcon(str[i]);
            }
        }
    }

    private void addSkillIcon(string id)
    {
        // Ids with no skill data are skipped without advancing the counter, so no gap is left.
        SkillData data = SkillDataBase.Instance.GetSkillData(id);
        if (data != null)
        {
            GameObject obj = Instantiate(m_SkillElement) as GameObject;
            obj.transform.parent = m_Skills.transform;
            obj.transform.localPosition = new Vector3(0, m_f32Height * m_n32SkillNum, 0);
            obj.transform.localScale = Vector3.one;
            CardSkillElement cse = obj.GetComponent<CardSkillElement>();
            cse.setSkill(data.Name, data.SkillCategory);
            m_n32SkillNum++;
        }
    }

    private void setOutside(string id, int level, int energy, bool evolution, int washTime, string skillID)
    {
        // Fills the detail side: name, level, race label, wash count, experience bar, description
        // and text rows for all skills, locked ones included.
        CardInfo card = CardDataBase.Instance.GetCardForID(id);
        m_labeOutName.text = card.CardName;
        m_labeOutName.color = card.StarColor;
        m_labeOutLevel.text = level.ToString();

        // Race codes "1" to "4", "98" and "99" pick a localisation key; any other code keeps
        // "boss_Race".
        string raceStr = "boss_Race";
        switch (card.Race)
        {
            case "1":
                raceStr = "kindom";
                break;
            case "2":
                raceStr = "senlin";
                break;
            case "3":
                raceStr = "manghuan";
                break;
            case "4":
                raceStr = "hell";
                break;
            case "98":
            case "99":
                raceStr = "items";
                break;
        }
        m_OutCardRace.stringID = raceStr;
        // The wash-count line is switched on here for evolved cards; for other cards it is left as
        // it is.
        if (evolution)
        {
            m_OutWashTime.gameObject.SetActive(true);
            m_OutWashTime.Format(new string[]{ washTime.ToString()});
        }

        // Evolved cards use a separate level cap.
        int maxLevel = evolution ? CardInfo.m_cn32MaxLevel2 : CardInfo.m_cn32MaxLevel;
        if (level >= maxLevel)
        {
            m_labeExpNum.text = "max";
            m_uisprExpRed.fillAmount = 1;
        }
        else
        {
            // Shows progress within the current level. Example: ExpArray[level] 100,
            // ExpArray[level+1] 250 and energy 160 give "60/150" and a fill of 0.4.
            m_labeExpNum.text = (energy - card.ExpArray[level]) + "/" + (card.ExpArray[level + 1] - card.ExpArray[level]);
            m_uisprExpRed.fillAmount = (float)(energy - card.ExpArray[level]) / (float)(card.ExpArray[level + 1] - card.ExpArray[level]);
        }

        // Descriptions come from a per-language JSON resource keyed by card id; an id not in it
        // yields empty text.
        string target = "Language/carddes_" + LanguageSystem.Instance.CurrentLanguage;
        JsonData JSmonsterInfo = FileUtils.ReadResourceTextToJson(target);
        m_CharacterInfo.text = JSmonsterInfo.Contains(id) ? JSmonsterInfo[id].ToString().Trim() : string.Empty;
        
        // Reads the line count from relativeSize's "(x, y)" string: the single character two
        // places after the comma, the first digit of y. Example: "(11.0, 3.0)" gives "3". English
        // then adds one.
        string lineCount = m_CharacterInfo.relativeSize.ToString().Substring(m_CharacterInfo.relativeSize.ToString().IndexOf(",") + 2, 1);

        if (GameClient.Instance.m_strLanguage.Equals("en"))
        {
            lineCount = (int.Parse(lineCount) + 1).ToString();
        }

        // The skill text block moves down 29 units per line, e.g. 3 lines place it at 163.5 - 87 =
        // 76.5.
        this.setTransformPosition(lineCount);

        // With no description the block goes to a fixed spot, replacing the line-based position.
        if (m_CharacterInfo.text == string.Empty)
        {
            m_SkillTxts.transform.localPosition = new Vector3(219,165,0);
        }

        // These English font and width changes come after the line count has been taken.
        if (GameClient.Instance.m_strLanguage.Equals("en"))
        {
            ((StringIDLabel)m_CharacterInfo).FontSize = new Vector2(32,32);
            m_CharacterInfo.lineWidth = 400;
            m_CharacterInfo.transform.localPosition = new Vector3(219, 186.6f, 0);
        }

        // Same destroy-then-detach sequence as setCardSkill, so the text list starts empty before
        // height is accumulated.
        for (int i = 0; i < m_SkillTxts.transform.childCount; i++)
        {
            Destroy(m_SkillTxts.transform.GetChild(i).gameObject);
        }
        m_SkillTxts.transform.DetachChildren();

        // Running y for text rows; it only decreases, so rows stack downward.
        float height = 0;

        string[] str = null;
        // Text rows go base skills, LockSkill1, LockSkill2, then the evolution skill, the reverse
        // of the icon order. A lock level of 0 marks a skill unlocked; otherwise the threshold
        // itself is passed so the row shows it.
        if (!string.IsNullOrEmpty(card.Skill))
        {
            str = card.Skill.Split('_');
            for (int i = 0; i < str.Length; i++)
            {
                this.addOutsideSkill(str[i], 0, ref height);
            }
        }

        if (!string.IsNullOrEmpty(card.LockSkill1))
        {
            str = card.LockSkill1.Split('_');
            for (int i = 0; i < str.Length; i++)
            {
                this.addOutsideSkill(str[i], level >= CardInfo.m_cn32SkillLevel1 ?0:CardInfo.m_cn32SkillLevel1,ref height);
            }
        }
        if (!string.IsNullOrEmpty(card.LockSkill2))
        {
            str = card.LockSkill2.Split('_');
            for (int i = 0; i < str.Length; i++)
            {
                this.addOutsideSkill(str[i], level >= CardInfo.m_cn32SkillLevel2 ? 0 : CardInfo.m_cn32SkillLevel2, ref height);
            }
        }

        // The evolution row is requested whenever evolution is set, whatever skillID holds.
        if (evolution)
        {
             this.addOutsideSkill(skillID, level >= CardInfo.m_cn32SkillLevel3 ? 0 : CardInfo.m_cn32SkillLevel3,ref height);
        }
    }

    private void addOutsideSkill(string id,int nLockLevel,ref float height)
    {
        // Instantiates the English or default text-row prefab at the current height and fills it.
        // It then lowers height by the row's measured height plus m_f32OffHeight. Example:
        // starting from 0, a row 60 tall moves the next row to -80.
        SkillData data = SkillDataBase.Instance.GetSkillData(id);
        if (data != null)
        {
            if (GameClient.Instance.m_strLanguage.Equals("en"))
            {
                GameObject obj = Instantiate(m_skillTxtElementEn) as GameObject;
                obj.transform.parent = m_SkillTxts.transform;
                obj.transform.localPosition = new Vector3(0, height, 0);
                obj.transform.localScale = Vector3.one;

                CardSkillTxtElement cse = obj.GetComponent<CardSkillTxtElement>();
                cse.SetSkill(data.Name, data.Desc);
                cse.SetLockLevel(nLockLevel);
                height = height - (cse.GetHeight() + m_f32OffHeight);
            }
            else
            {
                GameObject obj = Instantiate(m_skillTxtElement) as GameObject;
                obj.transform.parent = m_SkillTxts.transform;
                obj.transform.localPosition = new Vector3(0, height, 0);
                obj.transform.localScale = Vector3.one;

                CardSkillTxtElement cse = obj.GetComponent<CardSkillTxtElement>();
                cse.SetSkill(data.Name, data.Desc);
                cse.SetLockLevel(nLockLevel);
                height = height - (cse.GetHeight() + m_f32OffHeight);
            }
        }
    }

    public void ShowRightImage(IxleniaCardDetails.RightImage rImage, int OnlyNum)
    {
        // With no explicit image, the badge follows OnlyNum (1 or 2) or is hidden. Any other
        // RightImage value shows the event-card badge.
        if (rImage == IxleniaCardDetails.RightImage.NullImage)
        {
            if (OnlyNum == 1)
            {
                m_ActImage.SetActive(true);
                m_ActLabel.stringID = "only_one";
            }
            else if (OnlyNum == 2)
            {
                m_ActImage.SetActive(true);
                m_ActLabel.stringID = "only_two";
            }
            else
            {
                m_ActImage.SetActive(false);
            }
        }
        else
        {
            m_ActImage.SetActive(true);
            m_ActLabel.stringID = "event_card";
        }
    }

    private void setTransformPosition(string lineCount)
    {
        // lineCount must parse as an integer; int.Parse throws on any other text.
        m_SkillTxts.transform.localPosition = new Vector3(219, 163.5f-int.Parse(lineCount) * 29, 0);
    }
}
