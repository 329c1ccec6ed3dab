/*
 * Fills one player entry with a nickname, an id and a portrait sprite from JSON, using the same
 * VIP and card-race rules as the battle panel. The base position of m_pObjMySelf is captured on
 * the first Init only, and each branch then puts the object back at that base.
 */
using System;
using LitJson;
using UnityEngine;

public class BattlePlayerPrefab : MonoBehaviour 
{
    public UILabel   m_labelPlayerName;
    public UISprite  m_uiSpritePic;
    public GameObject m_pObjMySelf;
    private Vector3 m_V3;
    private JsonData m_JsData;
    private string m_strUid;
    /// <summary>
    /// Makes the base position be read once, before any Init moves the object.
    /// </summary>
    private bool m_bFirst = true;

    /// <summary>
    /// Taken from "Uid", or else "UserId"; if neither key exists the previous value stays.
    /// </summary>
    public string UID
    {
        get { return m_strUid; }
    }

    public void Init(JsonData data)
    {
        if (m_bFirst)
        {
            m_bFirst = false;
            m_V3 = m_pObjMySelf.transform.localPosition;
        }
        m_JsData = data;
        m_labelPlayerName.text = data["NickName"].ToString();
        if (data.Contains("Uid"))
        {
            m_strUid = data["Uid"].ToString();
        }
        else if (data.Contains("UserId"))
        {
            m_strUid = data["UserId"].ToString();
        }
        // As in the panel, later level checks overwrite earlier ones: levels 7 to 9 show "VIP7"
        // and level 10 shows "VIP10".
        if (data["HideVip"].ToString() == "0" && int.Parse(data["VipLevel"].ToString()) >= 4)//vip可见
        {
            if (int.Parse(data["VipLevel"].ToString()) >= 4)
            {
                m_uiSpritePic.spriteName = "VIP4";
                m_pObjMySelf.transform.localPosition = new Vector3(m_V3.x, m_V3.y, m_V3.z);
            }
            if (int.Parse(data["VipLevel"].ToString()) >= 7)
            {
                m_uiSpritePic.spriteName = "VIP7";
                m_pObjMySelf.transform.localPosition = new Vector3(m_V3.x, m_V3.y, m_V3.z);
            }
            if (int.Parse(data["VipLevel"].ToString()) == 10)
            {
                m_uiSpritePic.spriteName = "VIP10";
                m_pObjMySelf.transform.localPosition = new Vector3(m_V3.x, m_V3.y, m_V3.z);
            }
        }
        else
        {
            if (data["Avatar"].ToString() == "0")
            {
                m_uiSpritePic.spriteName = "person0";
                m_pObjMySelf.transform.localPosition = new Vector3(m_V3.x, m_V3.y, m_V3.z);
            }
            else
            {
                // Unknown avatar ids fall back to "person0"; known ones show "person" plus the
                // card's race.
                CardInfo sCardInfo = Singleton<CardDataBase>.Instance.GetCardForID(data["Avatar"].ToString());
                if (sCardInfo == null) 
                {
                    m_uiSpritePic.spriteName = "person0";
                    m_pObjMySelf.transform.localPosition = new Vector3(m_V3.x, m_V3.y, m_V3.z);
                }
                else
                {
                    m_uiSpritePic.spriteName = "person" + sCardInfo.Race;
                    if (sCardInfo.Race == "1")
                    {
                        m_pObjMySelf.transform.localPosition = new Vector3(m_V3.x, m_V3.y, m_V3.z);
                    }
                    else if (sCardInfo.Race == "2")
                    {
                        m_pObjMySelf.transform.localPosition = new Vector3(m_V3.x, m_V3.y, m_V3.z);
                    }
                    else if (sCardInfo.Race == "3")
                    {
                        m_pObjMySelf.transform.localPosition = new Vector3(m_V3.x, m_V3.y, m_V3.z);
                    }
                    else if (sCardInfo.Race == "4")
                    {
                        m_pObjMySelf.transform.localPosition = m_V3;
                    }
                }
            }
        }
    }
}
