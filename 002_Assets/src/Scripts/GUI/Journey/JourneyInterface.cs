/*
 * Shows a screen of journey entries fetched from the server, along with the player's rank, the
 * player's points and the reward for the next point tier. OnLoad, Refresh and OnRefresh all send
 * the same status request, and OnAckJourneyStatus handles every reply. That handler rebuilds the
 * grid of elements, fills the labels and chooses how to show the next award from its type code.
 * The selected entry id lives in m_strSelectThief. Each successful reply resets it to the first
 * entry, OnClickThieve changes it, and OnClickDetail opens the detail layer for it.
 */
using UnityEngine;
using System;
using LitJson;
using System.Linq;

public class JourneyInterface : MonoBehaviour
{
    public GameObject m_objThieveElement;            //个项
    public UIGrid m_Thieveparent;                //父物体
    public UILabel m_labelCurRank;               //当前排名
    public UILabel m_labelCurPoint;              //当前积分
    public UILabel m_labelNextPoint;             //下一档积分
    public GameObject m_objNext;                 //Next 下一级奖励
    public UITexture m_uitexCardTex;             //card 图片
    public UISprite m_uiHeaderSprite;            //coins doth piece 的图片
    public UILabel m_Value;                      //获得的值
    public CardQualityManager m_qualityManager;  //card qua

    /// <summary>
    /// Kept from the last successful reply so that OnClickCard can read the award type and value
    /// without another request.
    /// </summary>
    JsonData m_JsNextAward;                      //下一档的奖励
    /// <summary>
    /// Id of the selected entry. Null or empty means nothing is selected, and then OnClickDetail
    /// does nothing.
    /// </summary>
    string m_strSelectThief;

    void OnLoad(UISystem.LoadOperation op)
    {
        // Marks the load as pending. OnAckJourneyStatus ends it by calling OnLoadOK on both the
        // failure path and the success path.
        op.bInLoading = true;
        HttpClient.Instance.Request("Journey.php?do=GetUserJourneysStatus", null, OnAckJourneyStatus);
    }

    void OnAckJourneyStatus(Response ret)
    {
        // On a network error or an unsuccessful reply, the screen is closed instead of being left
        // half built.
        if (ret.NetError || !ret.Success)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            UISystem.Instance.Backward(gameObject);
            return;
        }

        // Cleared first so that the loop below makes the first created element the selection.
        m_strSelectThief = null;
        //清除
        for (int i = 0; i < m_Thieveparent.transform.childCount; i++)
        {
            Destroy(m_Thieveparent.transform.GetChild(i).gameObject);
        }
        // Destroy only takes effect at the end of the frame, so the old children are also detached
        // to keep them out of the grid's Reposition call below.
        m_Thieveparent.transform.DetachChildren();
        //生成
        for (int i = 0; i < ret.Data["journeyList"]["journeyList"].Count; i++)
        {
           
            GameObject obj = Instantiate(m_objThieveElement) as GameObject;
            obj.transform.parent = m_Thieveparent.transform;
            obj.transform.localPosition = new Vector3(0, 0, -1);
            obj.transform.localScale = new Vector3(1,1,1);
            obj.name = "Thieve_" + i.ToString();


            JourneyEle comp = obj.GetComponent<JourneyEle>();
            // Because the selection was cleared above, this branch runs only for index 0. For
            // example, three entries give Thieve_0 selected and Thieve_1 and Thieve_2 unselected.
            if ((i == 0) && string.IsNullOrEmpty(m_strSelectThief))
            {
                m_strSelectThief = ret.Data["journeyList"]["journeyList"][i]["UserJourneyId"].ToString();
                comp.setThief(ret.Data["journeyList"]["journeyList"][i],true,gameObject);
            }
            else
            {
                comp.setThief(ret.Data["journeyList"]["journeyList"][i], false,gameObject);
            }
        }
        //积分
        m_labelCurRank.text = ret.Data["journeyList"]["userPointRank"].ToString();
        m_labelCurPoint.text = ret.Data["journeyList"]["userPoints"].ToString();
        m_labelNextPoint.text = ret.Data["journeyList"]["nextPoint"].ToString();
        m_Thieveparent.Reposition();
        //Next
        m_Value.gameObject.SetActive(false);
        m_JsNextAward = ret.Data["journeyList"]["nextPointAward"];
        m_objNext.SetActive(true);
        //金币
        if (ret.Data["journeyList"]["nextPointAward"]["type"].ToString() == "1")
        {
            m_uiHeaderSprite.spriteName = "icon_coin_2";

            m_Value.text = "X" + ret.Data["journeyList"]["nextPointAward"]["value"].ToString();
            m_Value.gameObject.SetActive(true);

            m_uiHeaderSprite.gameObject.SetActive(true);
            m_qualityManager.gameObject.SetActive(false);
            m_uitexCardTex.gameObject.SetActive(false);
        }
        //钻石
        else if (ret.Data["journeyList"]["nextPointAward"]["type"].ToString() == "2")
        {
            m_uiHeaderSprite.spriteName = "icon_dimond_2";

            m_Value.text = "X" + ret.Data["journeyList"]["nextPointAward"]["value"].ToString();
            m_Value.gameObject.SetActive(true);

            m_uiHeaderSprite.gameObject.SetActive(true);
            m_qualityManager.gameObject.SetActive(false);
            m_uitexCardTex.gameObject.SetActive(false);
        }
        //碎片
        else if (ret.Data["journeyList"]["nextPointAward"]["type"].ToString() == "3")
        {
            m_uiHeaderSprite.spriteName = "icon_piece_1";

            m_Value.text = "X" + ret.Data["journeyList"]["nextPointAward"]["value"].ToString();
            m_Value.gameObject.SetActive(true);

            m_uiHeaderSprite.gameObject.SetActive(true);
            m_qualityManager.gameObject.SetActive(false);
            m_uitexCardTex.gameObject.SetActive(false);
        }//卡奖励
        else if (ret.Data["journeyList"]["nextPointAward"]["type"].ToString() == "4")
        {
            CardInfo cardInfo = Singleton<CardDataBase>.Instance.GetCardForID(ret.Data["journeyList"]["nextPointAward"]["value"].ToString());
            if (cardInfo == null)
            {
                m_objNext.SetActive(false);
            }
            else
            {
            // The texture arrives in a callback, so the card picture can appear after OnLoadOK has
            // already been called.
            ResourceSystem.Load(Common.GetCardHeadPath(cardInfo.CardId), (asset) =>
                {
                    m_uitexCardTex.mainTexture = asset as Texture;
                }
            );

            m_uitexCardTex.gameObject.SetActive(true);
            m_uiHeaderSprite.gameObject.SetActive(false);
            m_Value.gameObject.SetActive(false);
            m_qualityManager.setCardQuality(cardInfo.Star, CardQualityManager.IconSize.Null);
            m_qualityManager.gameObject.SetActive(true);
            }
        }
        else
        {
            m_objNext.SetActive(false);
        }

        // The rule overlay is added only when the reply has actCards, and it receives the whole
        // journeyList node.
        if (ret.Data["journeyList"].Contains("actCards"))
        {
            //活动战队
            ResourceSystem.Load("GUI/Journey/JourneyRule", delegate(UnityEngine.Object prefab)
            {

                GameObject obj = Instantiate(prefab) as GameObject;
                obj.transform.parent = this.gameObject.transform;
                obj.transform.localScale = Vector3.one;
                // A z of -150 puts the overlay in front of this screen's own content.
                obj.transform.localPosition = new Vector3(0f, 0f, -150f);
                obj.GetComponent<JourneyRule>().CreateItem(ret.Data["journeyList"]);

            }
            );
            
        }
       
        
        UISystem.Instance.OnLoadOK(gameObject);
    }

    public void Refresh()
    {
        // Unlike OnLoad, this does not flag a load operation. ShowLoading covers the wait, and the
        // reply handler ends it with OnLoadOK.
        HttpClient.Instance.Request("Journey.php?do=GetUserJourneysStatus", null, OnAckJourneyStatus);

        UISystem.Instance.ShowLoading(gameObject);
    }

    void OnClickCard()
    {
        // Only a card award (type 4) opens a detail view; clicks on other award types do nothing.
        if (m_JsNextAward["type"].ToString() == "4")
        {
            CardInfo cardInfo = Singleton<CardDataBase>.Instance.GetCardForID(m_JsNextAward["value"].ToString());
            if (cardInfo == null)
            {
                return;
            }

            IxleniaCardDetails.CreateBaseCardID(cardInfo.CardId);
        }
    }

    void OnClickPointAward()
    {
        ResourceSystem.Load("GUI/Journey/JourneyPointAward", delegate(UnityEngine.Object prefab)
        {
            GameObject obj = Instantiate(prefab) as GameObject;
            obj.transform.parent = this.gameObject.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = new Vector3(0f, 0f, -150f);
            obj.GetComponent<JourneyPointAward>().Init();
        }
        );
        
    }

    void OnClickDetail()
    {
        if (!string.IsNullOrEmpty(m_strSelectThief))
        {//任务
            // The language code chooses the English layout or the default one, and both are given
            // the currently selected id.
            if (GameClient.Instance.m_strLanguage == "en")
            {
                UISystem.Instance.CreateLayer("Journey/JourneyShow_en", delegate(GameObject layer)
                {
                    layer.GetComponent<JourneyShow>().Init(m_strSelectThief);
                }
                );
            }
            else
            {
                UISystem.Instance.CreateLayer("Journey/JourneyShow", delegate(GameObject layer)
                {
                    layer.GetComponent<JourneyShow>().Init(m_strSelectThief);
                }
                );
            }
            
        }
    }

    void OnRefresh()
    {
        // Sends the same request and shows the same loading state as Refresh.
        HttpClient.Instance.Request("Journey.php?do=GetUserJourneysStatus", null, OnAckJourneyStatus);

        UISystem.Instance.ShowLoading(gameObject);
    }
    void OnReturn()
    {
        UISystem.Instance.Backward(gameObject);
    }

    void OnClickFriendContribution()
    {
        UISystem.Instance.CreateLayer("Journey/FriendContribution");
    }

    void OnClickThieve(string id)
    {
        // Clicking the already selected entry returns early, so no cancel message is sent.
        if (id.Equals(m_strSelectThief))
        {
            return;
        }
        if (!string.IsNullOrEmpty(m_strSelectThief))
        {
            // Unity's BroadcastMessage reaches this object and all its children, including the
            // grid elements, so the previously selected element can clear itself before the new id
            // is stored.
            transform.BroadcastMessage("OnCancelSelect", m_strSelectThief);
        }
        m_strSelectThief = id;
    }
    void OnClickRank()
    {
        UISystem.Instance.CreateLayer("Journey/JourneyRankInterface");
    }

}
