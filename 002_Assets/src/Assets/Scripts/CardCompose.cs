/*
 * Combines card fragments on one screen. On init it shows the player's coins and asks the server
 * (cardchip.php GetCardChip) for the fragment list. That list is kept as JSON in m_FragData and
 * shown twenty entries per page in a grid of FragMaterialCard objects. Three counters are read
 * from list entries with fixed CardId values and handed to the listed cards by their Star value.
 * Picking a card fills the needed coin label; compose sends CompositeChip for the selected card,
 * then deducts coins locally, re-fetches the list and rebuilds the current page.
 */
using UnityEngine;
using LitJson;
using System;


/// <sumary>
/// 碎片合成
/// </sumary>
public class CardCompose : MonoBehaviour
{
    /// <summary>
    /// Entries per page; used both to slice m_FragData["CardChips"] in UpdateList and to compute
    /// m_MaxPage.
    /// </summary>
    private const int m_cnOnePageNum = 20;

    public UILabel m_objPage;
    public UILabel m_objFrag1;
    public UILabel m_objFrag2;
    public UILabel m_objFrag3;
    public UILabel m_objMyCoin;
    public UILabel m_objNeedCoin;
    public UIGrid m_objGrid;
    public GameObject m_FragMaterialCard;
    /// <summary>
    /// Currently highlighted card; cleared on every rebuild of the grid, so compose and the coin
    /// text refer only to a card on the visible page.
    /// </summary>
    FragMaterialCard m_mSelectFragCard = null;

    // 存储英雄碎片
    private JsonData m_FragData = null;
    /// <summary>
    /// Four tagged labels repositioned in Init when the language is "en"; all four must be set, and
    /// the middle two must carry StringIDLabel.
    /// </summary>
    public GameObject[] buttonTag = new GameObject[4];

    /// <summary>
    /// One-based current page, kept within 1..m_MaxPage by the page buttons and by the refresh
    /// after compose.
    /// </summary>
    private int m_nPage = 1;
    private int m_MaxPage = 1;

    /// <summary>
    /// Counts read from entries with CardId 6001, 6002 and 6003; UpdateList passes them to cards
    /// whose Star is "3", "4" or "5" respectively.
    /// </summary>
    private int m_nFrag3 = 0;
    private int m_nFrag4 = 0;
    private int m_nFrag5 = 0;

    /// <summary>
    /// Mirrors the last toggle passed to OnUseAllFrag; sent as IsSuper 1 or 0 with compose and
    /// given to each card built in UpdateList.
    /// </summary>
    private bool m_IsSuper = false;

    void OnLoad(UISystem.LoadOperation op)
    {
        // The load operation is not used; loading runs the same setup as a direct Init call.
        Init();
    }

    public void Init()
    {
        m_objMyCoin.text = UserData.Instance.Info.Coins.ToString();
        // The grid and fragment labels are filled later, in NetRGetCardChip.
        NetSGetCardChip();
        // Only English gets layout offsets; other languages keep the positions set in the scene.
        if (GameClient.Instance.m_strLanguage == "en")
        {
            buttonTag[0].transform.localPosition = new Vector3(51f, 40f, 0);
            buttonTag[1].GetComponent<StringIDLabel>().transform.localPosition = new Vector3(190f,2f, 0);
            buttonTag[2].GetComponent<StringIDLabel>().transform.localPosition = new Vector3(620f, 41f, 0);
            buttonTag[3].transform.localPosition = new Vector3(774f, 40f, 0);
        }
    }

    void NetSGetCardChip()
    {
        UISystem.Instance.ShowLoading(this.gameObject);
        HttpClient.Instance.Request("cardchip.php?do=GetCardChip", null, NetRGetCardChip);
    }

    void NetRGetCardChip(Response ret)
    {
        // Clears the loading overlay before checking Success, so a failed response leaves the
        // screen unchanged but usable.
        UISystem.Instance.OnLoadOK(this.gameObject);

        if (ret.Success == true)
        {
            DebugLog.Log(ret.Data.ToJson());
            m_FragData = ret.Data;
            int count = ret.Data["CardChips"].Count;
            // Page count is a ceiling division with a minimum of one: 45 entries give 45/20+1 = 3
            // pages, 40 give 3 and then drop to 2, and 0 entries give 1 because the decrement
            // needs m_MaxPage > 1.
            m_MaxPage = count / m_cnOnePageNum + 1;
            if (m_MaxPage > 1 && count % m_cnOnePageNum == 0)
                --m_MaxPage;

            // A fresh load always starts from the first page.
            m_nPage = 1;

            // Scans every entry; a count whose CardId is absent keeps its previous value, and a
            // later duplicate entry overwrites an earlier one. int.Parse throws if ChipNum is not
            // an integer string.
            for (int i = 0;i < count;i++)
            {
                if (ret.Data["CardChips"][i]["CardId"].ToString() == "6001")
                {
                    m_nFrag3 = int.Parse(ret.Data["CardChips"][i]["ChipNum"].ToString());                    
                    m_objFrag1.text = m_nFrag3.ToString();
                }
                else if (ret.Data["CardChips"][i]["CardId"].ToString() == "6002")
                {
                    m_nFrag4 = int.Parse(ret.Data["CardChips"][i]["ChipNum"].ToString());
                    m_objFrag2.text = m_nFrag4.ToString();
                }
                else if (ret.Data["CardChips"][i]["CardId"].ToString() == "6003")
                {
                    m_nFrag5 = int.Parse(ret.Data["CardChips"][i]["ChipNum"].ToString());
                    m_objFrag3.text = m_nFrag5.ToString();
                }
            }
            
            UpdateList();
            UpdatePage();
        }
    }

    void UpdateList()
    {
        // With no data or an empty list the grid is left as it was, including any earlier cards.
        if (m_FragData == null || m_FragData["CardChips"].Count == 0)
            return;

        for (int i = 0; i < m_objGrid.transform.childCount; ++i)
        {
            // Destroy only takes effect at the end of the frame, so the children still exist here;
            // DetachChildren below removes them from the grid at once so the reposition sees only
            // the new cards.
            GameObject.Destroy(m_objGrid.transform.GetChild(i).gameObject);
        }
        m_objGrid.transform.DetachChildren();
        // The old selection belonged to a destroyed card, so it is dropped along with the needed
        // coin text.
        m_mSelectFragCard = null;
        m_objNeedCoin.text = "0";
        int begin = 0;
        // Page 2 gives begin 20; a begin past the end of the list falls back to the first entry.
        begin += (m_nPage - 1) * m_cnOnePageNum;
        if (begin == 0 ||
            begin >= m_FragData["CardChips"].Count)
            begin = 0;

        int end = begin + m_cnOnePageNum;
        // The last page is clipped: 45 entries on page 3 show indexes 40 to 44.
        if (end > m_FragData["CardChips"].Count)
            end = m_FragData["CardChips"].Count;

        for (int i = begin; i < end; ++i)
        {
            GameObject gameObject = Instantiate(m_FragMaterialCard) as GameObject;
            gameObject.transform.parent = m_objGrid.transform;
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localPosition = Vector3.zero;
            FragMaterialCard frag = gameObject.GetComponent<FragMaterialCard>();

            int nFragAmount = 0;
            // Stars other than 3, 4 or 5 leave the amount at 0.
            switch (m_FragData["CardChips"][i]["Star"].ToString())
            {
                case "3":
                    nFragAmount = m_nFrag3;
                   break;
                case "4":
                    nFragAmount = m_nFrag4;
                    break;
                case "5":
                    nFragAmount = m_nFrag5;
                    break;                
            }
            frag.Init(m_FragData["CardChips"][i], nFragAmount, m_IsSuper, m_FragData["CardChips"][i]["Star"].ToString());
        }

        // Expects the grid's parent to hold a UIDraggablePanel; the scroll is reset before the
        // grid re-lays out the new cards.
        UIDraggablePanel panel = m_objGrid.transform.parent.GetComponent<UIDraggablePanel>();
        panel.ResetPosition();
        m_objGrid.repositionNow = true;
    }

    void OnBackButton()
    {
        UISystem.Instance.Backward(this.gameObject);
    }

    void OnPageLeft()
    {
        // The bounds check keeps m_nPage in range; at the first page the button does nothing and
        // the list is not rebuilt.
        if (m_nPage > 1)
        {
            --m_nPage;
            UpdateList();
            UpdatePage();
        }
    }

    void OnPageRight()
    {
        if (m_nPage < m_MaxPage)
        {
            ++m_nPage;
            UpdateList();
            UpdatePage();
        }
    }

    void UpdatePage()
    {
        // Shown as current/total, e.g. "2/3".
        m_objPage.text = m_nPage.ToString() + "/" + m_MaxPage.ToString();
    }

    void OnSelectCard(FragMaterialCard sel)
    {
        // The first pick selects the card; the second check then sees the same ID and does
        // nothing, so tapping the selected card again keeps it selected.
        if (m_mSelectFragCard == null)
        {
            m_mSelectFragCard = sel;
            m_mSelectFragCard.UpdateSelect(true);
            m_objNeedCoin.text = m_mSelectFragCard.GetChipAmount();
        }

        // Choosing a different card moves the highlight and replaces the needed coin text with
        // that card's chip amount.
        if (m_mSelectFragCard != null &&
            m_mSelectFragCard.GetID() != sel.GetID())
        {
            m_mSelectFragCard.UpdateSelect(false);
            m_mSelectFragCard = sel;
            m_mSelectFragCard.UpdateSelect(true);
            m_objNeedCoin.text = m_mSelectFragCard.GetChipAmount();
        }
    }

    void OnUseAllFrag(bool isActive)
    {
        // The state is broadcast to every card in the grid even when it has not changed; only the
        // notice below is skipped in that case.
        this.m_objGrid.BroadcastMessage("OnUseAllFarg", isActive, SendMessageOptions.DontRequireReceiver);

        if (this.m_IsSuper == isActive)
            return;
        // Each real change shows a short notice with the matching UI string.
        if (isActive)
        {
            m_IsSuper = true;
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
            {
                Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
                msg.setInfoText(Singleton<LanguageSystem>.Instance.IDTable.GetUIString("showComposeSuperUse"));
            });

        }
        else
        {
            m_IsSuper = false;
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
            {
                Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
                msg.setInfoText(Singleton<LanguageSystem>.Instance.IDTable.GetUIString("showComposeSuperNotUse"));
            });                       
        }
    }

    void OnCompose()
    {
        // Without a selected card compose does nothing.
        if (m_mSelectFragCard != null)
        {
            // Path when the card cannot compose: userAllFarg's result and the card's m_AllFargNum
            // text decide which box appears.
            if (!m_mSelectFragCard.CanCompose())
            {
                int superCardNum = m_mSelectFragCard.userAllFarg();

                // A "-" in the card's count label shows the not-enough-chips box.
                if (m_mSelectFragCard.m_AllFargNum.text.Equals("-"))
                {
                    UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
                    {
                        Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
                        msg.Init("notEnoughChips", "dialog_sclose");
                    });
                }
                else if (superCardNum > 0)
                {
                    string[] values = { m_mSelectFragCard.m_AllFargNum.text };
                    UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox", delegate(GameObject layer)
                    {
                        Agree_Cancel_MsgBox msg = layer.GetComponent<Agree_Cancel_MsgBox>();
                        msg.Init("superCardUseTips$0");
                        msg.Format(values);
                        msg.SetCallback(delegate(int ret)
                        {
                            if (ret == 1)
                            {
                                UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer2)
                                {
                                    Alpha_MsgBox msg2 = layer2.GetComponent<Alpha_MsgBox>();
                                    msg2.Init("notEnoughChips", "dialog_sclose");
                                });
                            }
                        });
                    });
                }
            }
            else
            {
                // Path when the card can compose: a positive userAllFarg result asks for
                // confirmation first, showing that number.
                int superCardNum = m_mSelectFragCard.userAllFarg();

                if (superCardNum > 0)
                {
                    string[] values = { superCardNum.ToString() };
                    UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox", delegate(GameObject layer)
                    {
                        Agree_Cancel_MsgBox msg = layer.GetComponent<Agree_Cancel_MsgBox>();
                        msg.Init("superCardUseTips$0");
                        msg.Format(values);
                        msg.SetCallback(delegate(int ret)
                        {
                            // Only the agree result (1) sends the request; any other answer closes
                            // the box with no request and no loading overlay.
                            if (ret == 1)
                            {
                                UISystem.Instance.ShowLoading(this.gameObject);
                                WWWForm form = new WWWForm();
                                // ChipId is the selected card's ID and IsSuper the current toggle;
                                // the reply goes to NetRCompositeChip.
                                form.AddField("ChipId", m_mSelectFragCard.GetID());
                                form.AddField("IsSuper", m_IsSuper ? 1 : 0);
                                HttpClient.Instance.Request("cardchip.php?do=CompositeChip", form, NetRCompositeChip);
                            }
                        });
                    });
                }
                else
                {
                    // Without a positive userAllFarg result the same request is sent at once.
                    UISystem.Instance.ShowLoading(this.gameObject);
                WWWForm form = new WWWForm();
                    form.AddField("ChipId", m_mSelectFragCard.GetID());
                    form.AddField("IsSuper", m_IsSuper ? 1 : 0);                
                    HttpClient.Instance.Request("cardchip.php?do=CompositeChip", form, NetRCompositeChip);
                }
            }
        }
    }

    void NetRCompositeChip(Response ret)
    {
        if (ret.Success == true)
        {
            DebugLog.Log(ret.Body.ToJson());
            // Updates the selected card's own display through subNum; its return value is not
            // used.
            int nNum = m_mSelectFragCard.subNum();
            
            // Coins are reduced locally by the selected card's chip amount, the same value shown
            // as the needed coins, rather than being read back from the server; int.Parse throws
            // if that text is not an integer.
            UserData.Instance.Info.Coins = UserData.Instance.Info.Coins - int.Parse(m_mSelectFragCard.GetChipAmount());                    
            m_objMyCoin.text = UserData.Instance.Info.Coins.ToString();

            // The loading overlay opened in OnCompose is cleared in this refresh callback, whether
            // or not the refresh succeeds.
            HttpClient.Instance.Request("cardchip.php?do=GetCardChip", null, delegate(Response retList)
            {
                UISystem.Instance.OnLoadOK(this.gameObject);
                if (retList.Success != true)
                    return;
                m_FragData = retList.Data;
                int count = retList.Data["CardChips"].Count;
                m_MaxPage = count / m_cnOnePageNum + 1;
                if (m_MaxPage > 1 && count % m_cnOnePageNum == 0)
                    --m_MaxPage;
                // Unlike the first load, the page is kept and only clamped, so a list that shrinks
                // from 41 to 40 entries moves page 3 back to 2.
                if (m_nPage > m_MaxPage)
                    m_nPage = m_MaxPage;

                for (int i = 0; i < count; i++)
                {
                    if (retList.Data["CardChips"][i]["CardId"].ToString() == "6001")
                    {
                        m_nFrag3 = int.Parse(retList.Data["CardChips"][i]["ChipNum"].ToString());
                        m_objFrag1.text = m_nFrag3.ToString();
                    }
                    else if (retList.Data["CardChips"][i]["CardId"].ToString() == "6002")
                    {
                        m_nFrag4 = int.Parse(retList.Data["CardChips"][i]["ChipNum"].ToString());
                        m_objFrag2.text = m_nFrag4.ToString();
                    }
                    else if (retList.Data["CardChips"][i]["CardId"].ToString() == "6003")
                    {
                        m_nFrag5 = int.Parse(retList.Data["CardChips"][i]["ChipNum"].ToString());
                        m_objFrag3.text = m_nFrag5.ToString();
                    }
                }

                // Rebuilding the page drops the selection and resets the needed coin text to 0.
                UpdateList();
                UpdatePage();
            });

            // The reward shown is keyed by "Card_" plus the composed card's ID.
            string strTempl = "Card_" + m_mSelectFragCard.GetID();
            BonusShow.AddBonus(strTempl);
            BonusShow.Show(null);
        }
        else
            UISystem.Instance.OnLoadOK(this.gameObject);
    }

    //查看帮助
    void OnClickHelp()
    {
        // Loads the help window prefab and opens it with entry 28 as a child of this screen.
        ResourceSystem.Load("GUI/CommonWindows/HelpInfoUI", delegate(UnityEngine.Object prefab)
        {
            GameObject box = Instantiate(prefab) as GameObject;
            box.GetComponent<HelpInfoUI>().Init(28);
            box.transform.parent = this.gameObject.transform;
            box.transform.localScale = Vector3.one;
            // Centred on this screen, offset -500 on z relative to it.
            box.transform.localPosition = new Vector3(0, 0, -500);
        });
    }
}
