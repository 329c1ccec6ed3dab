/*
 * Shows this month's sign-in calendar as a 20-slot grid of CommonAward cells, five per row. Init
 * puts each data entry in the slot for its LoginTimes and fills the remaining slots with empty
 * cells. It then flags the days already signed and animates the current day. OnClick closes the
 * box in a way that depends on the source passed to Init.
 */
using System;
using UnityEngine;
using LitJson;

public class UserSignAwardInterface : MessageBox
{
    public GameObject m_objGrid;
    public GameObject m_objCommonAwardPrefab;
    public UILabel m_objMonth;

    private GameObject[] m_objAwards;
    /// <summary>
    /// Only "Auto" and "Activity" make OnClick close the box; any other value leaves it open.
    /// </summary>
    string m_strSource = String.Empty;


    public void Init(JsonData data, string source)
    {
        m_strSource = source;
        // The month is read from the device clock, not from the reply.
        m_objMonth.text = DateTime.Now.Month.ToString();
	    int i = 0;

        m_objAwards = new GameObject[20];
        for (; i < data.Count; ++i)
        {
            // LoginTimes 1 to 20 map to slots 0 to 19.
            int n32AwardIndex = int.Parse(data[i]["LoginTimes"].ToString()) - 1;
            m_objAwards[n32AwardIndex] = GameObject.Instantiate(m_objCommonAwardPrefab) as GameObject;
            m_objAwards[n32AwardIndex].transform.parent = m_objGrid.transform;
            // Column is index % 5 and row is index / 5; for example, slot 7 goes to x 234, y -113
            // (row 1, column 2).
            m_objAwards[n32AwardIndex].transform.localPosition = new Vector3(n32AwardIndex % 5 * 117, n32AwardIndex / 5 * -113, -1);
            m_objAwards[n32AwardIndex].transform.localScale = Vector3.one;
            m_objAwards[n32AwardIndex].GetComponent<CommonAward>().Init(
                    data[i]["AwardType"].ToString(), data[i]["AwardValue"].ToString()
                );
        }
        i = 0;
        // Empty slots get a blank cell, so all 20 exist before the loops below index them.
        for (; i < m_objAwards.Length; ++i)
        {
            if (m_objAwards[i] != null)
            {
                continue;
            }
            m_objAwards[i] = GameObject.Instantiate(m_objCommonAwardPrefab) as GameObject;
            m_objAwards[i].transform.parent = m_objGrid.transform;
            m_objAwards[i].transform.localPosition = new Vector3(i % 5 * 117, i / 5 * -113, -1);
            m_objAwards[i].transform.localScale = Vector3.one;
            m_objAwards[i].GetComponent<CommonAward>().Init(null, null);
        }
        if (UserData.Instance.Info != null)
        {
            // Past 20 logins all 20 slots are flagged and nothing is animated.
            if (UserData.Instance.Info.LoginTimes > 20)
			{
				i = 0;
				for(;i < 20;++i)
				{
            	    m_objAwards[i].GetComponent<CommonAward>().ShowFlag();
                }
            }
            else
            {
                i = 0;
                // For example, with LoginTimes 5, slots 0 to 3 are flagged and slot 4 is animated;
                // with 0, nothing is marked.
                for (; i < UserData.Instance.Info.LoginTimes - 1; ++i)
                {
                    m_objAwards[i].GetComponent<CommonAward>().ShowFlag();
                }
                if (UserData.Instance.Info.LoginTimes >= 1)
                {
                    m_objAwards[UserData.Instance.Info.LoginTimes - 1].GetComponent<CommonAward>().SetAnimation();
                }
            }
        }
    }
    private void OnClick()
    {
        // "Auto" closes through the message-box system, while "Activity" destroys the object
        // directly.
        if (m_strSource == "Auto")
        {
            UISystem.Instance.DestroyMessageBox(this.gameObject);
        }
        else if (m_strSource == "Activity")
        {
            GameObject.Destroy(this.gameObject);
        }
    }
}
