/*
 * Fills one login-reward entry from a JSON record: AwardType picks the icon and localized string
 * id, AwardValue supplies the amount or a card or rune ID, and LoginTimes fills the day label.
 * Types 1 to 3 show a sprite icon with the amount. Types 4 and 7 load a card head texture
 * asynchronously and show the card name, with 7 also showing the chip image; type 5 does the same
 * for a rune. Other types set no icon or name but still fill the date.
 */
using UnityEngine;

public class AwardInfo : MonoBehaviour
{
    public UISprite						m_objSpriteHeader;  //物品头像
    public UITexture					m_objTexHeader;     //卡牌头像
    public StringIDLabel				m_strDate;          //登陆天数
    public StringIDLabel				m_strAward;         //物品名称
    public UISprite						m_objSpriteSign;    //印章上方框图标
    public UITexture					m_texChip;          //卡牌碎片头像图片

    //Type =1 游戏币
    //     =2 魔钻
    //     =3 卡牌碎片
    //     =4 卡牌
    public void Init(LitJson.JsonData data, int i)
    {
        string type = data["AwardType"].ToString();
        // One-slot argument array reused for the name format; the value goes into slot 0.
        string[] paramname = new string[1]; //语言包替换参数
        if (type == "1")
        {
            m_objSpriteHeader.spriteName = "icon_coin_2";
            // The sprite's parent is activated as well, since both must be active for the icon to
            // appear.
            m_objSpriteHeader.transform.parent.gameObject.SetActive(true);
            paramname[0] = data["AwardValue"].ToString();
            m_strAward.stringID = "activity1";
            m_strAward.Format(paramname);
            m_objSpriteHeader.gameObject.SetActive(true);

        }
        else if (type == "2")
        {
            m_objSpriteHeader.spriteName = "icon_dimond_2";
            m_objSpriteHeader.transform.parent.gameObject.SetActive(true);
            paramname[0] = data["AwardValue"].ToString();
            m_strAward.stringID = "activity2";
            m_strAward.Format(paramname);
            m_objSpriteHeader.gameObject.SetActive(true);

        }
        else if (type == "3")
        {
            m_objSpriteHeader.spriteName = "icon_piece_1";
            m_objSpriteHeader.transform.parent.gameObject.SetActive(true);
            paramname[0] = data["AwardValue"].ToString();
            m_strAward.stringID = "activity3";
            m_strAward.Format(paramname);
            m_objSpriteHeader.gameObject.SetActive(true);

        }
        else if (type == "4")
        {
            // The texture arrives later in the callback while the name label is set right away;
            // m_objTexHeader is checked again there because the object may be gone by then.
            ResourceSystem.Load(
                Common.GetCardHeadPath(data["AwardValue"].ToString()),
                    delegate(Object texture)
                        {
                            if ((texture != null) && (m_objTexHeader != null))
                            {
                                m_objTexHeader.mainTexture = texture as Texture;
                            }
                            // Logs when no header texture is set after the load attempt.
                            if ((m_objTexHeader != null) && (m_objTexHeader.mainTexture == null))
                            {
                                DebugLog.Log("header pic " + data["AwardValue"].ToString() + " is Null");
                            }
                        });
            
            // A card missing from CardDataBase leaves an empty name in the label.
            CardInfo cardinfo = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
            if (cardinfo != null)
            {
                paramname[0] = cardinfo.CardName;
            }
            else
            {
                paramname[0] = string.Empty;
            }

            m_objTexHeader.gameObject.SetActive(true);
            m_strAward.stringID = "activity4";
            m_strAward.Format(paramname);
        }
        else if (type == "5")
        {
            // Rune rewards load the rune image path but reuse the card head texture slot.
            ResourceSystem.Load(Common.GetRuneImgPath(data["AwardValue"].ToString()),
                                delegate(Object texture)
                                {
                                    if ((texture != null) && (m_objTexHeader != null))
                                    {
                                        m_objTexHeader.mainTexture = texture as Texture;
                                    }
                                    if ((m_objTexHeader != null) && (m_objTexHeader.mainTexture == null))
                                    {
                                        DebugLog.Log("header pic " + data["AwardValue"].ToString() + " is Null");
                                    }
                                });
            RuneInfo rune_info = Singleton<RuneDataBase>.Instance.GetRuneForID(data["AwardValue"].ToString());

            m_objTexHeader.gameObject.SetActive(true);
            if (rune_info != null)
            {
                paramname[0] = rune_info.RuneName;
            }
            else
            {
                paramname[0] = string.Empty;
            }
            m_strAward.stringID = "activity5";
            m_strAward.Format(paramname);
        }
        else if (type == "7")
        {
            ResourceSystem.Load(
                Common.GetCardHeadPath(data["AwardValue"].ToString()),
                    delegate(Object texture)
                        {
                            if ((texture != null) && (m_objTexHeader != null))
                            {
                                m_objTexHeader.mainTexture = texture as Texture;
                            }
                            if ((m_objTexHeader != null) && (m_objTexHeader.mainTexture == null))
                            {
                                DebugLog.Log("header pic " + data["AwardValue"].ToString() + " is Null");
                            }
                        });

            CardInfo cardinfo = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
            if (cardinfo != null)
            {
                paramname[0] = cardinfo.CardName;
            }
            else
            {
                paramname[0] = string.Empty;
            }

            m_objTexHeader.gameObject.SetActive(true);
            m_texChip.gameObject.SetActive(true);
            m_strAward.stringID = "activity7";
            m_strAward.Format(paramname);
        }

        // Runs for every type, including unrecognized ones.
        string[] paramdate = new string[1];
        paramdate[0]=data["LoginTimes"].ToString();
        m_strDate.Format(paramdate);
    }
}
