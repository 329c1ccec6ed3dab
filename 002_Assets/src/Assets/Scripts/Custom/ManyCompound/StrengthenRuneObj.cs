/*
 * Fills the rune enhancement detail panel: the experience gained, the old and new levels, and the
 * skill unlocked at each level. Init first adjusts the layout for English, then finds the user
 * rune (in Runes, else in CardGroup) and its RuneInfo. It maps level1 and level2 to LockSkill
 * slots and passes the resolved skill names to setRuneSkill.
 */
using UnityEngine;

public class StrengthenRuneObj : MonoBehaviour
{
    public UILabel m_labelExp;
    public UILabel m_labelLevel1;
    public UILabel m_labelLevel2;
    public StringIDLabel m_labelSkill1;
    public StringIDLabel m_labelSkill2;
    public GameObject[] buttonTag = new GameObject[2];


    public void Init(string id, int exp, int level1, int level2)
    {
        // English layout only: enlarges child labels named "name", changes the pivot of the two
        // skill labels and moves them, and shows the first button tag instead of the second.
        if (GameClient.Instance.m_strLanguage == "en")
        {
            StringIDLabel[] labels = this.gameObject.transform.GetComponentsInChildren<StringIDLabel>();
            foreach (StringIDLabel lb in labels)
            {
                if (lb.name == "name")
                {
                    lb.FontSize = new Vector2(30, 30);
                }
            }
            m_labelSkill1.pivot = UIWidget.Pivot.Bottom;
            m_labelSkill2.pivot = UIWidget.Pivot.Top;
            m_labelSkill1.transform.localPosition = new Vector3(243.5f - 27.5f, -48.0f, -3f);
            m_labelSkill2.transform.localPosition = new Vector3(243.5f - 27.5f, -118.0f, -3f);
            buttonTag[0].transform.localPosition = new Vector3(216.05f - 28.5f, -78.9f, -2f);
            buttonTag[0].gameObject.SetActive(true);
            buttonTag[1].gameObject.SetActive(false);
        }
        UserRuneInfo m_UserRuneInfo = null;
        if (UserData.Instance.Runes != null)
        {
            m_UserRuneInfo = UserData.Instance.Runes.GetUserRuneInfo(id);
        }
        else if (UserData.Instance.CardGroup != null)
        {
            m_UserRuneInfo = UserData.Instance.CardGroup.GetUserRuneInfo(id);
        }

        if (m_UserRuneInfo == null)
        {
            DebugLog.LogError("userruneInfo == null");
            return;
        }

        RuneInfo runInfo = Singleton<RuneDataBase>.Instance.GetRuneForID(m_UserRuneInfo.RuneId);
        // The gain is the passed exp minus the rune's stored Exp; for example, exp 500 against a
        // stored 320 shows "180EXP".
        m_labelExp.text = ((exp - m_UserRuneInfo.Exp).ToString() + "EXP");
        m_labelLevel1.text = ("LV" + level1.ToString());
        m_labelLevel2.text = ("LV" + level2.ToString());

        string skillid_1 = string.Empty;
        string skillid_2 = string.Empty;

        // Level n maps to LockSkill(n+1) if that slot is non-empty. level1 covers 0 to 3 and
        // level2 covers 0 to 4, so other levels or empty slots leave the ID empty. For example,
        // level1 1 and level2 2 give LockSkill2 and LockSkill3.
        if (level1 == 0 && runInfo.LockSkill1 != string.Empty && runInfo.LockSkill1 != null)
        {
            skillid_1 = runInfo.LockSkill1;
        }
        else if (level1 == 1 && runInfo.LockSkill2 != string.Empty && runInfo.LockSkill2 != null)
        {
            skillid_1 = runInfo.LockSkill2;
        }
        else if (level1 == 2 && runInfo.LockSkill3 != string.Empty && runInfo.LockSkill3 != null)
        {
            skillid_1 = runInfo.LockSkill3;
        }
        else if (level1 == 3 && runInfo.LockSkill4 != string.Empty && runInfo.LockSkill4 != null)
        {
            skillid_1 = runInfo.LockSkill4;
        }

        if (level2 == 0 && runInfo.LockSkill1 != string.Empty && runInfo.LockSkill1 != null)
        {
            skillid_2 = runInfo.LockSkill1;
        }
        else if (level2 == 1 && runInfo.LockSkill2 != string.Empty && runInfo.LockSkill2 != null)
        {
            skillid_2 = runInfo.LockSkill2;
        }
        else if (level2 == 2 && runInfo.LockSkill3 != string.Empty && runInfo.LockSkill3 != null)
        {
            skillid_2 = runInfo.LockSkill3;
        }
        else if (level2 == 3 && runInfo.LockSkill4 != string.Empty && runInfo.LockSkill4 != null)
        {
            skillid_2 = runInfo.LockSkill4;
        }
        else if (level2 == 4 && runInfo.LockSkill5 != string.Empty && runInfo.LockSkill5 != null)
        {
            skillid_2 = runInfo.LockSkill5;
        }

        // Two different skills are shown only when the levels differ and both slots resolved.
        // Otherwise the old skill fills both labels, and if that slot is also empty the labels
        // keep their previous text.
        if (level1 != level2 && !string.IsNullOrEmpty(skillid_1) && !string.IsNullOrEmpty(skillid_2))
        {
            SkillData skill_1 = Singleton<SkillDataBase>.Instance.GetSkillData(skillid_1);
            SkillData skill_2 = Singleton<SkillDataBase>.Instance.GetSkillData(skillid_2);

            setRuneSkill(skill_1.Name, skill_2.Name);
        }
        else if (!string.IsNullOrEmpty(skillid_1))
        {
            SkillData skill_1 = Singleton<SkillDataBase>.Instance.GetSkillData(skillid_1);

            setRuneSkill(skill_1.Name, skill_1.Name);
        }
    }

    private void setRuneSkill(string skill1, string skill2)
    {
        m_labelSkill1.text = skill1;
        m_labelSkill2.text = skill2;
    }
}
