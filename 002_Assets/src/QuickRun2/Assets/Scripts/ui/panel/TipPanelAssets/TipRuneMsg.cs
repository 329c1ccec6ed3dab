/*
 * Fills a rune tooltip panel from the rune database. setRuneID looks the rune up and fills its
 * name, star rating, property colour and label, experience bar and icon. It also calls
 * setCardSkill, which picks the one skill set matching the level. For each skill in that set,
 * addSkillIcon adds an icon and setOutside writes the detail labels. An unknown id resets the main
 * widgets and stops there.
 */
using UnityEngine;
using LitJson;

public class TipRuneMsg : MonoBehaviour
{
    // 符文名称
    public UILabel m_labName;

    // 显示星级
    public CardQualityManager m_CardQualityManager;

    // 符文icon
    public UITexture m_uitexRuneTex;

    //等级
    public UILabel m_labelLevel;

    // 物品属性
    public UISprite m_property;

    //物品属性背景
    public UITexture m_utFuwenBk;

    //技能列表
    public GameObject m_Skills;

    //技能item prefab
    public GameObject m_SkillElement;

    //技能数量
    private int m_n32SkillNum = 0;

    private string m_n32ID;

    /// <summary>
    /// Vertical step between skill icons, e.g. the second icon sits at y = 46.
    /// </summary>
    public float m_f32Height = 46;

    //获得条件
    public StringIDLabel m_labeOutCondition;

    //经验
    public UILabel m_labeOutExpNum;

    //个人信息等级
    public UILabel m_labeOutLevel;

    public UILabel m_labeOutRuneName;

    //属性
    public StringIDLabel m_labeOutRuneProperty;

    //技能名称
    public UILabel m_labeOutSkillName;

    //技能文本
    public StringIDLabel m_labeOutSkillTxt;

    public GameObject m_ExpFrame;

    //经验条
    public UISprite m_uisprExpRed;

    public StringIDLabel m_Stxt1;

    public StringIDLabel m_Stxt2;

    void Awake()
    {
        m_Stxt1.stringID = "faction";
        m_Stxt2.stringID = "launch_conditions";
    }
   

    /// <summary>
    /// 显示符文信息
    /// </summary>
    /// <param name="id"></param>
    public void setRuneID(string id, int level ,int exp)
    {
        RuneInfo info = RuneDataBase.Instance.GetRuneForID(id);
        m_n32ID = id;
        
        // Unknown id: clear the main widgets and return before the skill and experience code,
        // which needs the rune data.
        if (info==null)
        {
            m_property.spriteName =null;
            m_uitexRuneTex.mainTexture = null;
            m_utFuwenBk.mainTexture = null;
            m_labName.text =string.Empty;
            m_labelLevel.text = "0";
            m_CardQualityManager.setCardQuality(0, CardQualityManager.IconSize.Middle);
            m_uisprExpRed.fillAmount = 0;
            return;
        }    

        setProperty(info.Property);     
        m_labName.text = info.RuneName;
        m_labName.color = info.StarColor;
        m_labelLevel.text = level.ToString();

        m_CardQualityManager.setCardQuality(info.Star, CardQualityManager.IconSize.Middle);

        setCardSkill(id, level);

        m_labeOutCondition.text = info.Condition;
        string str = info.Property;

        string strPropety = "g_qua";
        // Property codes "1" to "4" choose a localisation key; any other value keeps "g_qua".
        switch (str)
        {
            case "1":
                strPropety = "g_qua";
                break;
            case "2":
                strPropety = "w_qua";
                break;
            case "3":
                strPropety = "wi_qua";
                break;
            case "4":
                strPropety = "f_qua";
                break;
        }
        m_labeOutRuneProperty.stringID = strPropety;
        // Shows max once the next level would reach the cap. Otherwise it shows progress within
        // the level: ExpArray[level] 40, ExpArray[level+1] 100 and exp 70 give "30/60" and a fill
        // of 0.5.
        if (level + 1 >= RuneInfo.m_cn32MaxLevel)
        {
            m_labeOutExpNum.text = "max";
            m_uisprExpRed.fillAmount = 1;
        }
        else
        {
            m_labeOutExpNum.text = (exp - info.ExpArray[level]) + "/" + (info.ExpArray[level + 1] - info.ExpArray[level]);
            m_uisprExpRed.fillAmount = (float)(exp - info.ExpArray[level]) / (float)(info.ExpArray[level + 1] - info.ExpArray[level]);
        }

        // The icon is assigned only if something loaded and the widget still exists when the
        // callback runs.
        ResourceSystem.Load(Common.GetRuneIconPath(info.RuneId), delegate(Object asset)
        {
            if (asset != null && m_uitexRuneTex != null)
            {
                m_uitexRuneTex.mainTexture = asset as Texture;
            }
        });
    }

    public void showExp(bool bShow)
    {
        m_ExpFrame.SetActive(bShow);
        m_labeOutExpNum.gameObject.SetActive(bShow);
        m_uisprExpRed.gameObject.SetActive(bShow);
    }

    /// <summary>
    /// 设置属性
    /// </summary>
    /// <param name="property"></param>
    private void setProperty(string property)
    {
        
        string str = string.Empty;
        // Each property code sets a sprite and a matching background name. For other values the
        // sprite is left unchanged and the load path ends at the folder.
        switch (property)
        {
            case "1":
                m_property.spriteName = "rune2";
                str = "fuwen_purple_bk";
                break;
            case "2":
                m_property.spriteName = "rune3";
                str = "fuwen_blue_bk";
                break;
            case "3":
                m_property.spriteName = "rune4";
                str = "fuwen_green_bk";
                break;
            case "4":
                m_property.spriteName = "rune5";
                str = "fuwen_red_bk";
                break;
        }

        // The background loads asynchronously; the callback assigns whatever it receives, null
        // included.
        ResourceSystem.Load("Imgs/cardGroup/" + str, delegate(Object texture)
        {
            m_utFuwenBk.mainTexture = texture as Texture;
        });
    }

    /// <summary>
    /// 设置卡牌的技能信息
    /// </summary>
    /// <param name="id"></param>
    /// <param name="level"></param>
    private void setCardSkill(string id, int level)
    {
        // Only the skill set matching the level exactly is shown: level 0 uses LockSkill1, up to
        // level 4 with LockSkill5. Any other level shows no skill.
        RuneInfo info = RuneDataBase.Instance.GetRuneForID(id);
        
        string[] str = null;
        if (level==0&&!string.IsNullOrEmpty(info.LockSkill1))
        {
            str = info.LockSkill1.Split('_');
            for (int i = 0; i < str.Length; i++)
            {
                addSkillIcon(str[i]);
                // setOutside overwrites the same labels for each skill, so with several ids the
                // last one that has data is shown.
                setOutside(info, str[i], level);
            }
        }
        if (level == 1 && !string.IsNullOrEmpty(info.LockSkill2))
        {
            str = info.LockSkill2.Split('_');
            for (int i = 0; i < str.Length; i++)
            {
                addSkillIcon(str[i]);
                setOutside(info, str[i], level);
            }
        }
        if (level == 2 && !string.IsNullOrEmpty(info.LockSkill3))
        {
            str = info.LockSkill3.Split('_');
            for (int i = 0; i < str.Length; i++)
            {
                addSkillIcon(str[i]);
                setOutside(info, str[i], level);
            }
        }
        if (level == 3 && !string.IsNullOrEmpty(info.LockSkill4))
        {
            str = info.LockSkill4.Split('_');
            for (int i = 0; i < str.Length; i++)
            {
                addSkillIcon(str[i]);
                setOutside(info, str[i], level);
            }
        }
        if (level == 4 && !string.IsNullOrEmpty(info.LockSkill5))
        {
            str = info.LockSkill5.Split('_');
            for (int i = 0; i < str.Length; i++)
            {
                addSkillIcon(str[i]);
                setOutside(info, str[i], level);
            }
        }

    }

    private void addSkillIcon(string id)
    {
        // Ids without skill data are skipped without advancing the icon count.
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
    private void setOutside(RuneInfo info, string id, int level)
    {

        // Detail labels are written only when the skill data exists; the level is shown exactly as
        // passed in.
        SkillData data = SkillDataBase.Instance.GetSkillData(id);
        if (data != null)
        {
            m_labeOutRuneName.text = info.RuneName;
            
            m_labeOutRuneName.color = info.StarColor;
            m_labeOutSkillName.text = data.Name;
            m_labeOutSkillTxt.text = data.Desc;
            m_labeOutLevel.text = level.ToString();
        }
    }
}
