/*
 * A screen for breaking one card down. The player opens a selection layer that works on the shared
 * m_SelectElementData, and the first selected ID is shown as a card element under m_pobjParent.
 * Pressing decompose sends that ID to the server, asking for confirmation first if any selected
 * card is elite. On success the three buttons lock while an effect plays. Then they unlock, the
 * selection is cleared, the display is rebuilt and a result layer opens with the response body.
 */
using UnityEngine;
using LitJson;
using System;

//卡片碎片分解
public class CardDecompose : MonoBehaviour
{	
    /// <summary>
    /// Holds the one displayed card instance, so ShowSelectCard can destroy it before building
    /// another and at most one exists at a time.
    /// </summary>
    private GameObject m_pobjElement;

    public GameObject m_objCardElement;
    public Transform m_pobjParent;
    public UIButton m_objBtnSelect;
    public UIButton m_objBtnDecompose;
    public UIButton m_objBtnBack;

    /// <summary>
    /// This same object is passed to the selection layer's Init and read here when displaying and
    /// decomposing.
    /// </summary>
    private SelectElementData m_SelectElementData = new SelectElementData();

    public GameObject[] buttonTag = new GameObject[3];

    void OnLoad(UISystem.LoadOperation op)
    {
        // Only the English language moves these labels and resizes the third one's font; other
        // languages keep the prefab layout.
        if (GameClient.Instance.m_strLanguage == "en")
        {
            buttonTag[0].transform.localPosition = new Vector3(-448.9f, -247f,-1f);
            buttonTag[1].transform.localPosition = new Vector3(-372.8f, -248.5f, -1f);
            buttonTag[2].transform.localPosition = new Vector3(-79.1f, -248.56f, -1f);
            buttonTag[2].GetComponent<StringIDLabel>().FontSize = new Vector2(30f,30f);
        }
    }

    void OnRefresh(UISystem.LoadOperation op)
    {
        // Each refresh rebuilds the card display from whatever the selection holds now.
        ShowSelectCard();
    }

    void OnBackButton()
    {
        UISystem.Instance.Backward(this.gameObject);
    }

    void OnDecompose()
    {
        // With nothing selected, a message box opens and no request is sent.
        if (m_SelectElementData.m_strIDs.Count == 0)
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
            {
                Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
                msg.Init("Decnotarget", "dialog_sclose");  
            });            
            return;
        }
        // Only the first selected ID is sent, while haveEliteStarCard checks every selected ID.
        NetSDecompose(m_SelectElementData.m_strIDs[0]);
    }

    void NetSDecompose(string id)
    {
        // Both branches send the same request, but the elite branch sends it only when the dialog
        // returns 1; any other result leaves the selection untouched and sends nothing.
        if (haveEliteStarCard())
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox", delegate(GameObject layer)
            {
                Agree_Cancel_MsgBox msg = layer.GetComponent<Agree_Cancel_MsgBox>();
                msg.Init("COLOR5decomposeTips");
                msg.SetCallback(delegate(int ret)
                {
                    if (ret == 1)
                    {
                        UISystem.Instance.ShowLoading(this.gameObject);
                        WWWForm form = new WWWForm();
                        form.AddField("UserCardId", id);
                        HttpClient.Instance.Request("cardchip.php?do=Decompose", form, NetRDecompose);
                    }
                });
            });
        }
        else
        {
            UISystem.Instance.ShowLoading(this.gameObject);
            WWWForm form = new WWWForm();
            form.AddField("UserCardId", id);                    
            HttpClient.Instance.Request("cardchip.php?do=Decompose", form, NetRDecompose);
        }
    }

    void NetRDecompose(Response ret)
    {
        // The loading state is cleared on both success and failure; on failure nothing else
        // changes, so the card stays selected.
        UISystem.Instance.OnLoadOK(this.gameObject);
        if (ret.Success == true)
        {
            Effect.Create("fx_decompose", delegate(Effect effect)
            {
                // The colliders are disabled so the buttons ignore input while the effect runs.
                // Both exits below re-enable them, clear the selection, refresh and open the
                // result layer with the same rData.
                m_objBtnSelect.GetComponent<BoxCollider>().enabled = false;
                m_objBtnDecompose.GetComponent<BoxCollider>().enabled = false;
                m_objBtnBack.GetComponent<BoxCollider>().enabled = false;
                JsonData rData = ret.Body;
                // If no effect instance was created, the finish steps run at once instead of
                // waiting for the effect's callback.
                if (effect == null)
                {
                    m_objBtnSelect.GetComponent<BoxCollider>().enabled = true;
                    m_objBtnDecompose.GetComponent<BoxCollider>().enabled = true;
                    m_objBtnBack.GetComponent<BoxCollider>().enabled = true;
                    m_SelectElementData.m_strIDs.Clear();
                    ShowSelectCard();
                    UISystem.Instance.CreateLayer("StrengthenRoom/FragResult", delegate(GameObject layer)
                    {
                        FragResult fr = layer.GetComponent<FragResult>();
                        fr.Init(rData);
                    });
                    return;
                }

                // The effect is parented under the same transform as the card element, so it plays
                // where the card was shown.
                effect.transform.parent = m_pobjParent;
                effect.transform.localPosition = Vector3.zero;
                effect.transform.localScale = Vector3.one;
                effect.m_fPreparation = 2.0f;
                effect.SetCallback(delegate()
                {
                    m_objBtnSelect.GetComponent<BoxCollider>().enabled = true;
                    m_objBtnDecompose.GetComponent<BoxCollider>().enabled = true;
                    m_objBtnBack.GetComponent<BoxCollider>().enabled = true;
                    // Clearing before ShowSelectCard means the old element is destroyed and, with
                    // an empty list, none is rebuilt.
                    m_SelectElementData.m_strIDs.Clear();
                    ShowSelectCard();
                    UISystem.Instance.CreateLayer("StrengthenRoom/FragResult", delegate(GameObject layer)
                    {
                        FragResult fr = layer.GetComponent<FragResult>();
                        fr.Init(rData);
                    });
                });
            });
        }
    }

    void OnClickSelectCard()
    {
        UISystem.Instance.ShowLoading(this.gameObject);
        
        UISystem.Instance.CreateLayer("StrengthenRoom/SelectBase", delegate(GameObject layer)
        {
            SelectBase pBase = layer.GetComponent<SelectBase>();
            pBase.Init(m_SelectElementData, false, false, SelectBase.InterfaceType.eCard,
                OnCanShow, OnCanSelect, delegate(SelectElementData data)
                {
                    // This callback only logs the count and does not redraw the card display
                    // itself.
                    DebugLog.Log(data.m_strIDs.Count);
                });
        });
    }

    /// <summary>
    /// A card is listed only if it is owned, its definition is found, that definition allows
    /// decomposing and the card is not in CardGroup.
    /// </summary>
    bool OnCanShow(string userID, bool bCheckbox)
    {
        //查玩家卡牌
        UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(userID);
        CardInfo card = userCardInfo == null ? null : CardDataBase.Instance.GetCardForID(userCardInfo.CardId);
        if (userCardInfo == null || card == null)
            return false;

        if (!card.CanDecompose)
            return false;

        //已上阵卡牌
        if (UserData.Instance.CardGroup.GetUserCardInfo(userID) != null)
            return false;

        return true;
    }

    /// <summary>
    /// Selecting also needs Star of at least 4, so a decomposable 3-star card is listed but cannot
    /// be chosen.
    /// </summary>
    bool OnCanSelect(string userID, bool bCheckbox)
    {
        //查玩家卡牌
        UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(userID);
        CardInfo card = userCardInfo == null ? null : CardDataBase.Instance.GetCardForID(userCardInfo.CardId);
        if (userCardInfo == null || card == null)
            return false;
        //四星以上
        if (card.Star < 4)
            return false;

        return true;
    }

    void ShowSelectCard()
    {
        if (m_pobjElement != null)
        {
            GameObject.Destroy(m_pobjElement);
            m_pobjElement = null;
        }
        // Leaves the slot empty when the selection is null or holds no IDs.
        if (m_SelectElementData == null || m_SelectElementData.m_strIDs.Count == 0)
            return;

        UserCardInfo userCard = null;        
        // Cards takes precedence, and CardGroup is consulted only when Cards itself is null.
        if (UserData.Instance.Cards != null)
        {
            userCard = UserData.Instance.Cards.GetUserCardInfo(m_SelectElementData.m_strIDs[0]);
        }
        else if (UserData.Instance.CardGroup != null)
        {
            userCard = UserData.Instance.CardGroup.GetUserCardInfo(m_SelectElementData.m_strIDs[0]);
        }

        // If the ID matches no card, an error is logged and the slot stays empty.
        if (userCard == null)
        {
            DebugLog.LogError("userCard == null");
            return;
        }

        GameObject gameObject = Instantiate(m_objCardElement) as GameObject;
        m_pobjElement = gameObject;
        gameObject.transform.parent = m_pobjParent;
        gameObject.transform.localPosition = new Vector3(0, 0, -1);
        gameObject.transform.localScale = new Vector3(1, 1, 1);
        // For example, an ID of 123 gives the name CardElement_123.
        gameObject.name = "CardElement_" + m_SelectElementData.m_strIDs[0];
        UICardElement kCardElement = gameObject.GetComponent<UICardElement>();
        kCardElement.setCard(userCard.UserCardId, userCard.Level, false);
    }

    /// <summary>
    /// Returns true as soon as any selected card has Star of at least 5 or Level of at least 5. For
    /// example, a 4-star card at level 5 triggers the confirmation, and a 4-star card at level 3
    /// does not.
    /// </summary>
    bool haveEliteStarCard()
    {
        for (int i = 0; i < m_SelectElementData.m_strIDs.Count; ++i)
        {
            UserCardInfo userCard = UserData.Instance.Cards.GetUserCardInfo(m_SelectElementData.m_strIDs[i]);
            CardInfo card = CardDataBase.Instance.GetCardForID(userCard.CardId);
            if (card.Star >= 5)
            {
                return true;
            }
            else if (userCard.Level >= 5)
            {
                return true;
            }
        }

        return false;
    }
}
