/*
 * Lets the player trade playground tokens for an item from a server list. OnLoad shows the stored
 * token count and requests the list with the playground suid, building one TokenAwardPrefab row
 * per entry. Select keeps one row active, and OnClickExchange sends that row's id, stores the new
 * token count and shows the reward through BonusShow.
 */
using UnityEngine;
using LitJson;

// Playground shop: awards bought with roulette tokens (TokenAwardPrefab items).
public class ExchangeAwardInterface : MonoBehaviour
{
    public UIGrid m_pobjGrid = null;
    public GameObject m_pobjItemPrefab = null;
    public UILabel m_pobjLabelTokens = null;

    private TokenAwardPrefab m_pobjSelected = null;

    void OnLoad(UISystem.LoadOperation op)
    {
        op.bInLoading = true;
        m_pobjLabelTokens.text = Singleton<PlayGroundData>.Instance.m_n32Tokens.ToString();

        WWWForm form = new WWWForm();
        form.AddField("suid", Singleton<PlayGroundData>.Instance.m_strSuid);
        HttpClient.Instance.Request2("roulette.php?do=getExchangeList", form, OnAckList);
    }

    private void OnAckList(Response2 ret)
    {
        // Loading ends before the success check, so a failed reply also ends it before going back.
        UISystem.Instance.OnLoadOK(gameObject);
        if (!ret.Success)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }

        JsonData pobjList = ret.Data["list"];
        for (int i = 0; i < pobjList.Count; i++)
        {
            GameObject pobjItem = Instantiate(m_pobjItemPrefab) as GameObject;
            pobjItem.transform.parent = m_pobjGrid.transform;
            pobjItem.transform.localPosition = Vector3.zero;
            pobjItem.transform.localScale = Vector3.one;
            pobjItem.name = i.ToString("000");
            pobjItem.GetComponent<TokenAwardPrefab>().Init(this, pobjList[i]);
        }
        m_pobjGrid.Reposition();
    }

    public void Select(TokenAwardPrefab pobjItem)
    {
        // Cancels the previous row so only one is active; picking the same row again cancels and
        // then reactivates it.
        if (m_pobjSelected != null)
        {
            m_pobjSelected.Cancel();
        }
        m_pobjSelected = pobjItem;
        m_pobjSelected.Active();
    }

    void OnClickExchange()
    {
        if (m_pobjSelected == null)
        {
            return;
        }

        // The reply uses the row chosen at click time, even if the selection changes while
        // waiting.
        TokenAwardPrefab pobjItem = m_pobjSelected;
        WWWForm form = new WWWForm();
        form.AddField("suid", Singleton<PlayGroundData>.Instance.m_strSuid);
        form.AddField("id", pobjItem.GetID());
        UISystem.Instance.ShowLoading(gameObject);
        HttpClient.Instance.Request2("roulette.php?do=exchange", form, delegate(Response2 ret)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            if (!ret.Success)
            {
                return;
            }

            // leftToken replaces the stored count outright; text that is not a whole number makes
            // int.Parse throw.
            Singleton<PlayGroundData>.Instance.m_n32Tokens = int.Parse(ret.Data["leftToken"].ToString());
            m_pobjLabelTokens.text = Singleton<PlayGroundData>.Instance.m_n32Tokens.ToString();
            string strType = pobjItem.Gettype();
            // Type "1" gives a card and "2" a rune, both by the returned tid; any other type gives
            // coins of the row's amount, e.g. Coins_500.
            if (strType == "1")
            {
                BonusShow.AddBonus("Card_" + ret.Data["tid"]);
            }
            else if (strType == "2")
            {
                BonusShow.AddBonus("Rune_" + ret.Data["tid"]);
            }
            else
            {
                BonusShow.AddBonus("Coins_" + pobjItem.GoldNum());
            }
            BonusShow.Show(null);
        });
    }

    void OnReturn()
    {
        UISystem.Instance.Backward(gameObject);
    }
}
