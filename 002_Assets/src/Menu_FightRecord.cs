/*
 * Screen that lists the player's fight records. OnLoad sets the filter classes and requests the
 * records. In the reply, element 0 fills the header and each later element becomes a FightRecord
 * row under the grid. The rows report clicks through SelectRecord, which keeps the single
 * selection in m_objSelectRecord. The battle and friend-apply actions use that selection. After a
 * battle all rows are destroyed and the records are fetched again. The class filter shows or hides
 * rows by their Type.
 */
using UnityEngine;
using LitJson;

public class Menu_FightRecord : MonoBehaviour
{
    public UITexture m_objHeaderTex;
    public UILabel m_objName;
    public UILabel m_objLevel;
    public UILabel m_objRate;
    public UILabel m_objCnt;
    public UIDraggablePanel m_objDraagablePanel;
    public GameObject m_objFightRecord;
    public UIGrid m_objGrids;
    public UILabel m_objWinCounter;
    public UILabel m_objAllCounter;
    FightRecord m_objSelectRecord;
    string[] m_strRecordClass;
    FightRecord[] m_objRecords;

    void OnLoad(UISystem.LoadOperation op)
    {
        // Indices matter. OnClickClass passes each index as the element id, and OnClickRecordClass
        // treats 0 as "all" and compares 1 and 2 against each row's Type string.
        m_strRecordClass = new string[3];
        m_strRecordClass[0] = "Label_all";
        m_strRecordClass[1] = "Label_ziqc";
        m_strRecordClass[2] = "Label_pwz";
        // Keeps the screen's load pending until OnAckGetFightRecords calls OnLoadOK.
        op.bInLoading = true;
        HttpClient.Instance.Request("record.php?do=GetFightRecord", null, OnAckGetFightRecords);
    }

    void OnAckGetFightRecords(Response res)
    {
        // Loading ends on both success and failure; a failed request then leaves the screen.
        UISystem.Instance.OnLoadOK(gameObject);

        if (res.NetError || !res.Success)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }

        // Cancels and clears any earlier selection before the rows are rebuilt.
        SelectRecord(null);
        // Element 0 only fills the header labels and never becomes a row.
        m_objName.text = res.Data["FightRecords"][0]["NickName"].ToString();
        m_objLevel.text = "Lv." + res.Data["FightRecords"][0]["Level"].ToString();

        // 新加两个胜场和总场数的显示
        m_objWinCounter.text = res.Data["FightRecords"][0]["Win"].ToString();
        m_objAllCounter.text = res.Data["FightRecords"][0]["Total"].ToString();

        // Same rate rule as in FightRecord: Total 0 shows "--", otherwise the percentage is
        // truncated.
        if (int.Parse(res.Data["FightRecords"][0]["Total"].ToString()) == 0)
            m_objRate.text = "--";
        else
            m_objRate.text = (int.Parse(res.Data["FightRecords"][0]["Win"].ToString()) * 100 / int.Parse(res.Data["FightRecords"][0]["Total"].ToString())).ToString() + "%";
        m_objCnt.text = res.Data["FightRecords"][0]["Total"].ToString();
        
        ResourceSystem.Load(Common.GetCardHeadPath(res.Data["FightRecords"][0]["Avatar"].ToString(), res.Data["FightRecords"][0]["Sex"].ToString()), delegate(Object asset)
        {
            m_objHeaderTex.mainTexture = asset as Texture;
        });

        // Destroy is deferred to the end of the frame, so DetachChildren removes the old rows from
        // the grid at once and Reposition does not lay them out.
        if (m_objRecords != null)
        {
            for (int i = 0; i < m_objRecords.Length; ++i)
            {
                Destroy(m_objRecords[i].gameObject);
            }
            m_objRecords = null;
            m_objGrids.gameObject.transform.DetachChildren();
        }

        // One row per element after the first: 5 elements give 4 rows named "000000" to "000003".
        // The zero padding keeps text order equal to index order.
        m_objRecords = new FightRecord[res.Data["FightRecords"].Count - 1];
        for (int i = 1; i < res.Data["FightRecords"].Count; ++i)
        {        
            m_objRecords[i - 1] = (Instantiate(m_objFightRecord) as GameObject).GetComponent<FightRecord>();
            // Parenting first, then resetting local position and scale, puts each prefab at the
            // grid origin until Reposition places it.
            m_objRecords[i - 1].gameObject.transform.parent = m_objGrids.transform;
            m_objRecords[i - 1].gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            m_objRecords[i - 1].gameObject.transform.localScale = Vector3.one;
            m_objRecords[i - 1].gameObject.name = (i - 1).ToString("000000");
            m_objRecords[i - 1].Init(res.Data["FightRecords"][i], this);
        }

        m_objGrids.Reposition();
        RefreshList();
        UISprite[] spriteList = gameObject.transform.GetComponentsInChildren<UISprite>();
        foreach (UISprite i in spriteList)
        {
            if (i.atlas.name != "ui_text")
                continue;

            i.MakePixelPerfect();
        }
    }

    /// <summary>
    /// Re-selecting the same row does nothing, so it stays highlighted. Otherwise the previous row
    /// is greyed and the new one is stored; null just clears the selection.
    /// </summary>
    public void SelectRecord(FightRecord obj)
    {
        if (obj == m_objSelectRecord)
            return;

        if (m_objSelectRecord != null)
        {
            m_objSelectRecord.Cancel();
        }
        m_objSelectRecord = obj;
    }

    void RefreshList()
    {
        // Scrolls the panel back to its start and re-lays the grid.
        m_objDraagablePanel.ResetPosition();
        m_objGrids.Reposition();

    }

    void OnClickBack()
    {
        UISystem.Instance.Backward(gameObject);
    }

    void OnClickBattle()
    {
        // Without a selection nothing happens. Otherwise a free battle starts against the selected
        // record's Uid, and its result goes to OnBattleResult.
        if (m_objSelectRecord == null)
            return;

        UISystem.Instance.CreateLayer("Battle/BattleGround", delegate(GameObject layer)
        {
            BattleGround battleGround = layer.GetComponent<BattleGround>();
            battleGround.StartFreeBattle(OnBattleResult, m_objSelectRecord.GetUid(), false);
        });
    }

    void OnBattleResult(bool bWin, LitJson.JsonData result)
    {
        // Rows are destroyed here, so the reference is dropped without calling Cancel. ShowLoading
        // pairs with the OnLoadOK call in the reply handler.
        m_objSelectRecord = null;
        if (m_objRecords != null)
        {
            for (int i = 0; i < m_objRecords.Length; ++i)
            {
                Destroy(m_objRecords[i].gameObject);
            }
            m_objRecords = null;
            m_objGrids.gameObject.transform.DetachChildren();
        }
        HttpClient.Instance.Request("record.php?do=GetFightRecord", null, OnAckGetFightRecords);
        UISystem.Instance.ShowLoading(gameObject);
    }

    void OnClickFriendApply()
    {
        WWWForm form = new WWWForm();

        // Sends the selected record's Uid as FUid; with no selection, a "noselection" message box
        // is shown instead.
        if (m_objSelectRecord != null)
        {
            form.AddField("FUid", m_objSelectRecord.GetUid());
            HttpClient.Instance.Request("friend.php?do=Apply", form, OnAckFriendApply);
            UISystem.Instance.ShowLoading(gameObject);
        }
        else
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
            {
                Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
                msgBox.Init("noselection", "dialog_sclose");
            });
        }
    }

    void OnAckFriendApply(Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        // After loading ends, a failed request returns without any message.
        if (!res.Success || res.NetError)
        {
            return;
        }
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
        {
            Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
            msgBox.Init("sendApply", "dialog_sclose");
        });
    }

    void OnClickClass()
    {
        UISystem.Instance.CreateMessageBox("CommonWindows/SelectGroup", delegate(GameObject layer)
        {
            SelectGroup group = layer.GetComponent<SelectGroup>();
            for (int i = 0; i < m_strRecordClass.Length; ++i)
            {
                group.AddElement(m_strRecordClass[i], i);
            }
            // Preselects entry 0, which shows all records.
            group.setSelectElement(0);
            group.ShowGroup(OnClickRecordClass);
        });
    }

    void OnClickRecordClass(int id)
    {
        // Id 0 shows every row. Any other id shows only rows whose Type equals the id as text and
        // hides the rest.
        for (int i = 0; i < m_objRecords.Length; ++i)
        {
            if (id == 0)
            {
                m_objRecords[i].gameObject.SetActive(true);
            }
            else if (m_objRecords[i].GetRecordType() == id.ToString())
            {
                m_objRecords[i].gameObject.SetActive(true);
            }
            else if (m_objRecords[i].GetRecordType() != id.ToString())
            {
                m_objRecords[i].gameObject.SetActive(false);
            }
        }
        // The re-layout runs on the next tick, after the active-state changes made here.
        GameClient.Instance.NextTick(RefreshList);
    }
}
