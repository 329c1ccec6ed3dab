/*
 * Fills a preview panel that compares one card at two levels. It shows the experience still
 * required, both level labels, attack and HP read from the card's per-level arrays, and the names
 * of skills newly unlocked between the two levels. Init is the single entry point and fills
 * everything in one pass.
 */
using UnityEngine;

public class StrengthenCardObj : MonoBehaviour 
{
    //所需经验值
    public UILabel m_labelExp;

    //等级分
    public UILabel m_labelLevel1;
    public UILabel m_labelLevel2;

    //攻击分
    public UILabel m_labelAttack1;
    public UILabel m_labelAttack2;

    //生命值
    public UILabel m_labelHp1;
    public UILabel m_labelHp2;

    //技能
    public UILabel m_labelSkill;

    //初始化
    public void Init( string id, int exp, int level1, int level2 )
    {
        if (GameClient.Instance.m_strLanguage == "en")
        {
            // In English, only the child labels named "name" get the 30 by 30 font.
            StringIDLabel[] tas = this.gameObject.transform.GetComponentsInChildren<StringIDLabel>();
            foreach (var ta in tas)
            {
                if (ta.name != "name")
                    continue;
                ta.FontSize = new Vector2(30, 30);
            }
        }
        UserCardInfo userCard = null;

        // The card group is consulted only when the main card list is null. A missing card logs an
        // error and leaves every label unchanged.
        if (null != UserData.Instance.Cards)
        {
            userCard = UserData.Instance.Cards.GetUserCardInfo(id);
        }
        else if (null != UserData.Instance.CardGroup)
        {
            userCard = UserData.Instance.CardGroup.GetUserCardInfo(id);
        }

        if (null == userCard)
        {
            DebugLog.LogError("userCard == null");
            return;
        }

        CardInfo data = Singleton<CardDataBase>.Instance.GetCardForID(userCard.CardId);

        // exp is the target total, so the label shows what is still needed: exp 500 with 320
        // already earned gives "180EXP".
        m_labelExp.text = (exp - userCard.Exp).ToString() + "EXP";

        //等级
        m_labelLevel1.text = "LV" + level1.ToString();
        m_labelLevel2.text = "LV" + level2.ToString();

        //显示技能数据
        //获取自带的锁定被动

        //技能
        string strSkillTemp = string.Empty;

        // A skill is listed only when the level range crosses its threshold. Levels 3 to 12 list
        // LockSkill1 and LockSkill2 separated by four spaces, while 5 to 8 lists nothing. The
        // level-15 skill requires an evolved card and is appended with no separator.
        if( level1 < 5 && level2 >= 5 && !string.IsNullOrEmpty(data.LockSkill1) )
        {
            SkillData skill = Singleton<SkillDataBase>.Instance.GetSkillData(data.LockSkill1);
            strSkillTemp += skill.Name;
        }
        
        if( level1 < 10 && level2 >= 10 && !string.IsNullOrEmpty(data.LockSkill2) )
        {
            SkillData skill = Singleton<SkillDataBase>.Instance.GetSkillData(data.LockSkill2);
            strSkillTemp += "    ";
            strSkillTemp += skill.Name;
        }

        if (userCard.Evolution && level1 < 15 && level2 >= 15)
        {
            SkillData skill = Singleton<SkillDataBase>.Instance.GetSkillData(userCard.SkillNew);
            strSkillTemp += skill.Name; 
        }
        
        // With no new skills the label is hidden rather than blanked.
        if( string.IsNullOrEmpty(strSkillTemp) )
        {
            m_labelSkill.gameObject.SetActive(false);
        }
        else
            m_labelSkill.text = strSkillTemp;

        if (GameClient.Instance.m_strLanguage == "en")
        {
            m_labelSkill.pivot=UIWidget.Pivot.TopLeft;
            m_labelSkill.transform.localPosition = new Vector3(-6, -21, -3);
           m_labelSkill.lineWidth = 550;
        }

        //攻击
        m_labelAttack1.text = data.AttackArray[level1].ToString();
        m_labelAttack2.text = data.AttackArray[level2].ToString();

        //生命
        m_labelHp1.text = data.HpArray[level1].ToString();
        m_labelHp2.text = data.HpArray[level2].ToString();
    }

}
