/*
 * Shows a points-exchange activity screen. Init puts up a loading cover and requests the activity
 * status. OnAckActStatus then fills the name, points and time labels, rebuilds the goods and
 * exchange-item grids from prefabs, and enables the exchange button when the goods carry points.
 * Dialog text is kept in an array of at least four slots, and OnClickDialog shows one non-empty
 * slot per call. The exchange response, handled by OnClickExchange, adds the summed totalPoint to
 * the shown count, rebuilds the items and dialog, clears the goods, queues reward popups and
 * credits currencies.
 */
using System;
using UnityEngine;

public class ChopShopInterface : MonoBehaviour
{
    public UIGrid m_ItemGrid;
    public UIGrid m_GoodGrid;
    public StringIDLabel m_strlabelName;
    public StringIDLabel m_strlabelPointCnt;
    public StringIDLabel m_strlabelStartT;
    public StringIDLabel m_strlabelEndT;
    public NGUIHTML m_htmlDialog;
    public BoxCollider m_DialogBoxCollider;
    public BoxCollider m_buttonExchange;

    private string[] m_strDialog;
    private GameObject m_objMainInterface;

    /// <summary>
    /// Number of dialog slots OnClickDialog may visit; once the dialog array is built it equals the
    /// array's length, which is never below 4.
    /// </summary>
    private int m_n32DialogCnt = 0;
    /// <summary>
    /// Index of the next dialog slot to show; reset to 0 whenever the dialog array is rebuilt.
    /// </summary>
    private int m_n32ClickDialog = 0;

    /// <summary>
    /// Sum of the goods' totalPoint values from the status response; it gates the exchange button
    /// and is added to the shown point count after an exchange.
    /// </summary>
    private int totalPoint = 0;

    private GameObject[] m_objItems;
    private GameObject[] m_objGoods;

    public void Init(GameObject parent)
    {
        // Kept disabled until the status response shows points to exchange.
        m_buttonExchange.enabled = false;

        m_objMainInterface = parent;
        // The loading cover goes on the parent interface, so each response handler calls OnLoadOK
        // on that same object.
        UISystem.Instance.ShowLoading(m_objMainInterface);
        HttpClient.Instance.Request("devoteMazeActivity.php?do=GetActStatus", null, OnAckActStatus);
    }

    private void OnAckActStatus(Response res)
    {
        // On a network or server failure the screen cannot be filled, so it removes the loading
        // cover and destroys itself.
        if (res.NetError || false == res.Success)
        {
            UISystem.Instance.OnLoadOK(m_objMainInterface);
            GameObject.Destroy(this.gameObject);
            return;
        }

        // Fills the dialog slots and resets the click index; the first slot is shown by the
        // OnClickDialog call at the end.
        CreateDialog(res.Data);

        string[] strHeadIcons = res.Data["actStatus"]["headIcon"].ToString().Split(new Char[] { '/', '\\' });
        string strID = strHeadIcons[strHeadIcons.Length - 1];
        m_strlabelName.text = UserData.Instance.Info.NickName;
        m_strlabelPointCnt.text = res.Data["actStatus"]["recordPoint"].ToString() + " " + Singleton<LanguageSystem>.Instance.IDTable.GetUIString("points");
        // The times are appended after whatever text the label already holds.
        m_strlabelStartT.text = m_strlabelStartT.text + " " + res.Data["actStatus"]["time"]["start_time"].ToString();
        m_strlabelEndT.text = m_strlabelEndT.text + " " + res.Data["actStatus"]["time"]["end_time"].ToString();

        if (null != m_objGoods)
        {
            // Detaching first takes the old goods out of the grid at once, since Destroy only
            // takes effect at the end of the frame and Reposition would otherwise still lay them
            // out.
            m_GoodGrid.gameObject.transform.DetachChildren();
            for (int i = 0; i < m_objGoods.Length; i ++)
            {
                GameObject.Destroy(m_objGoods[i]);
            }
            m_objGoods = null;
        }

        if (res.Data["actStatus"].Contains("goods") == true)
        {
            // One slot per good in the response; the prefab load callback fills each slot.
            m_objGoods = new GameObject[res.Data["actStatus"]["goods"].Count];
            for (int i = 0; i < res.Data["actStatus"]["goods"].Count; i ++)
            {
                ResourceSystem.Load("GUI/ChopShop/GoodPrefab", delegate (UnityEngine.Object prefab)
                {
                    m_objGoods[i] = GameObject.Instantiate(prefab) as GameObject;
                    m_objGoods[i].transform.parent = m_GoodGrid.gameObject.transform;
                    // Zero-padded index names, e.g. 7 becomes "007" and 12 becomes "012", so the
                    // names sort in response order.
                    m_objGoods[i].name = i.ToString("000");
                    m_objGoods[i].transform.localScale = Vector3.one;
                    m_objGoods[i].transform.localPosition = new Vector3(0, 0, -2);
                    if (false == m_objGoods[i].GetComponent<GoodPrefab>().Init(res.Data["actStatus"]["goods"][i]))
                    {

                    }

                    // Each good's totalPoint is summed, e.g. goods worth 30 and 0 give 30, which
                    // later enables the exchange button.
                    totalPoint += int.Parse(res.Data["actStatus"]["goods"][i]["totalPoint"].ToString());
                });
            }
            m_GoodGrid.Reposition();
        }

        CreateItem(res.Data);

        // With no exchangeable points, e.g. every good at 0, the button keeps the disabled state
        // set in Init.
        if (totalPoint > 0)
        {
            m_buttonExchange.enabled = true;
            m_buttonExchange.gameObject.GetComponent<UIButton>().OnHover(true);
        }

        UISystem.Instance.OnLoadOK(m_objMainInterface);

        // Shows the first non-empty dialog slot.
        OnClickDialog();
    }

    /// <summary>
    /// Rebuilds the exchange-item grid from actStatus.exchangeStatus, destroying any previous items
    /// first. It serves both the initial status and the post-exchange response. Without that key
    /// the grid is left empty.
    /// </summary>
    private void CreateItem(LitJson.JsonData data)
    {
        if (null != m_objItems)
        {
            m_ItemGrid.gameObject.transform.DetachChildren();
            for (int i = 0; i < m_objItems.Length; i++)
            {
                GameObject.Destroy(m_objItems[i]);
            }
            m_objItems = null;
        }

        if (data["actStatus"].Contains("exchangeStatus") == true)
        {
            m_objItems = new GameObject[data["actStatus"]["exchangeStatus"].Count];
            for (int i = 0; i < data["actStatus"]["exchangeStatus"].Count; i++)
            {
                ResourceSystem.Load("GUI/ChopShop/ItemInfoPrefab", delegate (UnityEngine.Object prefab)
                {
                    m_objItems[i] = GameObject.Instantiate(prefab) as GameObject;
                    m_objItems[i].transform.parent = m_ItemGrid.gameObject.transform;
                    m_objItems[i].transform.localScale = Vector3.one;
                    m_objItems[i].transform.localPosition = new Vector3(0, 0, -2);
                    m_objItems[i].name = i.ToString("000");
                    m_objItems[i].GetComponent<ItemPrefab>().Init(data["actStatus"]["exchangeStatus"][i]);
                });
            }
            m_ItemGrid.Reposition();
        }
    }

    /// <summary>
    /// Counts the actInfo and dialog entries to decide whether the dialog box is clickable, then
    /// stores the texts in fixed slots: 0 actInfo.doing, 1 actInfo.end, 2 dialog.goods, 3
    /// dialog.point. The array holds at least four slots, e.g. 1 actInfo entry plus 1 dialog entry
    /// gives a count of 2 but an array of 4. Slots with no text stay null and are skipped when
    /// clicked.
    /// </summary>
    private void CreateDialog(LitJson.JsonData data)
    {
        m_n32DialogCnt = 0;
        m_n32ClickDialog = 0;
        if (data["actStatus"].Contains("actInfo"))
        {
            m_n32DialogCnt += data["actStatus"]["actInfo"].Count;
        }
        if (data["actStatus"].Contains("dialog"))
        {
            m_n32DialogCnt += data["actStatus"]["dialog"].Count;
        }

        if (m_n32DialogCnt > 0)
        {
            m_DialogBoxCollider.enabled = true;
        }
        else
        {
            m_DialogBoxCollider.enabled = false;
        }
        m_strDialog = new string[Math.Max(m_n32DialogCnt, 4)];
        // From here the count means array length, so OnClickDialog walks every slot, including
        // unfilled ones.
        m_n32DialogCnt = m_strDialog.Length;

        if (data["actStatus"].Contains("actInfo"))
        {
            if (data["actStatus"]["actInfo"].Contains("doing"))
            {
                m_strDialog[0] = data["actStatus"]["actInfo"]["doing"].ToString();
            }
            if (data["actStatus"]["actInfo"].Contains("end"))
            {
                m_strDialog[1] = data["actStatus"]["actInfo"]["end"].ToString();
            }
        }

        if (data["actStatus"].Contains("dialog"))
        {
            if (data["actStatus"]["dialog"].Contains("goods"))
            {
                m_strDialog[2] = data["actStatus"]["dialog"]["goods"].ToString();
            }
            if (data["actStatus"]["dialog"].Contains("point"))
            {
                m_strDialog[3] = data["actStatus"]["dialog"]["point"].ToString();
            }
        }
    }

    private void OnClose()
    {
        GameObject.Destroy(this.gameObject);
    }

    /// <summary>
    /// Shows the next non-empty slot and advances the index, skipping empty slots by recursing.
    /// Example with slots 0 and 3 filled: the first call shows 0, the second skips 1 and 2 and
    /// shows 3, and the third runs past the end and disables the dialog collider so further clicks
    /// stop.
    /// </summary>
    private void OnClickDialog()
    {
        if (m_n32ClickDialog >= m_n32DialogCnt)
        {
            m_DialogBoxCollider.enabled = false;
            return;
        }

        if (string.IsNullOrEmpty(m_strDialog[m_n32ClickDialog]))
        {
            m_n32ClickDialog++;
            OnClickDialog();
            return;
        }

        m_htmlDialog.html = m_strDialog[m_n32ClickDialog];
        m_n32ClickDialog++;
    }

    private void OnClickExchange()
    {
        UISystem.Instance.ShowLoading(m_objMainInterface);
        HttpClient.Instance.Request("devoteMazeActivity.php?do=GetReward", null, OnClickExchange);
    }

    /// <summary>
    /// Handles the exchange response; on failure it only removes the loading cover, so the screen
    /// stays open.
    /// </summary>
    private void OnClickExchange(Response res)
    {
        if (res.NetError || false == res.Success)
        {
            UISystem.Instance.OnLoadOK(m_objMainInterface);
            return;
        }

        string[] strHeadIcons = res.Data["actStatus"]["headIcon"].ToString().Split(new Char[] { '/', '\\' });
        string strID = strHeadIcons[strHeadIcons.Length - 1];

        // Relies on the label text starting with the integer written by OnAckActStatus, e.g. "120
        // points" with totalPoint 30 becomes "150 points".
        m_strlabelPointCnt.text = (int.Parse(m_strlabelPointCnt.text.Split(new char[]{' '})[0]) + totalPoint) + " " + Singleton<LanguageSystem>.Instance.IDTable.GetUIString("points");

        CreateItem(res.Data);

        // Rebuilds the dialog from the dialog object only, so slots 0 and 1 stay empty and the
        // first shown text comes from slot 2 or 3.
        m_n32DialogCnt = 0;
        m_n32ClickDialog = 0;
        if (res.Data["actStatus"].Contains("dialog"))
        {
            m_n32DialogCnt += res.Data["actStatus"]["dialog"].Count;
        }

        if (m_n32DialogCnt > 0)
        {
            m_DialogBoxCollider.enabled = true;
        }
        else
        {
            m_DialogBoxCollider.enabled = false;
        }
        m_strDialog = new string[Math.Max(m_n32DialogCnt, 4)];
        m_n32DialogCnt = m_strDialog.Length;

        if (res.Data["actStatus"].Contains("dialog"))
        {
            if (res.Data["actStatus"]["dialog"].Contains("goods"))
            {
                m_strDialog[2] = res.Data["actStatus"]["dialog"]["goods"].ToString();
            }
            if (res.Data["actStatus"]["dialog"].Contains("point"))
            {
                m_strDialog[3] = res.Data["actStatus"]["dialog"]["point"].ToString();
            }

            // reward and finsh are read after goods and point, so they overwrite slots 2 and 3
            // when present.
            if (res.Data["actStatus"]["dialog"].Contains("reward"))
            {
                m_strDialog[2] = res.Data["actStatus"]["dialog"]["reward"].ToString();
            }

            if (res.Data["actStatus"]["dialog"].Contains("finsh"))
            {
                m_strDialog[3] = res.Data["actStatus"]["dialog"]["finsh"].ToString();
            }
        }
        DebugLog.Log(res.Data.ToJson());
        // After an exchange the goods are cleared and the button is disabled both as a collider
        // and as a UIButton.
        if (null != m_objGoods)
        {
            for (int i = 0; i < m_objGoods.Length; i++)
            {
                m_objGoods[i].GetComponent<GoodPrefab>().Clear();
            }
            this.m_buttonExchange.gameObject.GetComponent<UIButton>().enabled = false;
            this.m_buttonExchange.enabled = false;
            this.m_buttonExchange.gameObject.GetComponent<UIButton>().UpdateColor(false, true);
        }

        if (res.Data["actStatus"]["reward"].Contains("card"))
        {
            for (int i = 0; i < res.Data["actStatus"]["reward"]["card"].Count; i++)
            {
                BonusShow.AddBonus("Card_" + res.Data["actStatus"]["reward"]["card"][i]["CardId"].ToString());
            }
        }

        // Ticket, Cash and Coins are each skipped when absent or "0"; otherwise a popup entry is
        // queued and the parsed amount is added to the user's local totals.
        if (res.Data["actStatus"]["reward"].Contains("Ticket") && res.Data["actStatus"]["reward"]["Ticket"].ToString() != "0")
        {
            BonusShow.AddBonus("Ticket_" + res.Data["actStatus"]["reward"]["Ticket"].ToString());
            UserData.Instance.Info.Ticket += int.Parse(res.Data["actStatus"]["reward"]["Ticket"].ToString());
        }
        if (res.Data["actStatus"]["reward"].Contains("Cash") && res.Data["actStatus"]["reward"]["Cash"].ToString() != "0")
        {
            BonusShow.AddBonus("Cash_" + res.Data["actStatus"]["reward"]["Cash"].ToString());
            UserData.Instance.Info.Cash += int.Parse(res.Data["actStatus"]["reward"]["Cash"].ToString());
        }
        if (res.Data["actStatus"]["reward"].Contains("Coins") && res.Data["actStatus"]["reward"]["Coins"].ToString() != "0")
        {
            BonusShow.AddBonus("Coins_" + res.Data["actStatus"]["reward"]["Coins"].ToString());
            UserData.Instance.Info.Coins += int.Parse(res.Data["actStatus"]["reward"]["Coins"].ToString());
        }


        if (res.Data["actStatus"]["reward"].Contains("cardChips"))
        {
            var cardChips = res.Data["actStatus"]["reward"]["cardChips"];
            // cardChips is only read when it is an array; each entry becomes a bonus name of the
            // form CardChip_ followed by its ChipId, an underscore and its Num.
            if (cardChips != null && cardChips.IsArray)
            {
                for (int i = 0; i < cardChips.Count; ++i)
                {
                    BonusShow.AddBonus("CardChip_" + cardChips[i]["ChipId"] + "_" + cardChips[i]["Num"]);
                }
            }
        }

        UISystem.Instance.OnLoadOK(m_objMainInterface);
        // Shows the queued bonus entries after the loading cover is removed.
        BonusShow.Show(null);

        OnClickDialog();
    }

    private void OnClickRank()
    {
        UISystem.Instance.CreateLayer("ChopShop/ChopShopRankInterface", null);
    }
}
