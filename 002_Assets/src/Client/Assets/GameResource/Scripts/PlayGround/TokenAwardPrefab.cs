/*
 * Shows one exchangeable award entry built from a JSON record. Init fills the token cost and an
 * optional remaining-count hint. It then picks a card, rune or coin presentation from the record's
 * "type" field. When the entry is clicked, it is handed to the parent ExchangeAwardInterface
 * through Select, and the getters read fields back from the same record. Update keeps both
 * colliders sized to the layout every frame.
 */
using UnityEngine;

public class TokenAwardPrefab : MonoBehaviour 
{
    public BoxCollider m_boxColliderBig;
    public StringIDLabel m_strlabelContent;
    public UISprite m_uiSpriteBackground;
    public StringIDLabel m_strlabelTitle;
    public StringIDLabel m_strlabelHint;
    public UILabel m_labelTokens;
    public UISprite m_sprite;
    public UITexture m_Tex;

    public BoxCollider m_boxCollider;

    public float m_fStart = 0;
    private ExchangeAwardInterface m_ParentScript = null;
    /// <summary>
    /// Record passed to Init. The getters return empty or zero until it is set.
    /// </summary>
    private LitJson.JsonData m_JsData = null;

    public void Init(ExchangeAwardInterface script, LitJson.JsonData data)
    {
        m_ParentScript = script;
        m_JsData = data;

        m_labelTokens.text = data["token"].ToString();

        m_strlabelHint.gameObject.SetActive(false);

        // The hint appears when leftnum is an integer other than -1, or when it is any string. &&
        // binds tighter than ||, so a string leftnum is shown without the -1 check.
        if(data["leftnum"].IsInt && (int)data["leftnum"] != -1 || data["leftnum"].IsString)
        {
            // Formats the "arcade_left" text with leftnum, wraps the result in an NGUI color tag
            // and puts the "arcade_today" text in front. The string ID is then cleared, while the
            // composed text stays in the label.
            string[] strs = new string[1];
            strs[0] = data["leftnum"].ToString();
            m_strlabelHint.stringID = "arcade_left";
            m_strlabelHint.Format(strs);
            m_strlabelHint.gameObject.SetActive(true);
            string tempstr = "[ff0000]" + m_strlabelHint.text + "[-]";
            m_strlabelHint.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("arcade_today") + tempstr;
            m_strlabelHint.stringID = string.Empty;
            m_strlabelHint.gameObject.SetActive(true);
        }

        // Type "1" shows a card, "2" a rune and "3" coins. Any other type leaves the image and
        // text as they were.
        if(data["type"].ToString() == "1")
        {
            // 卡牌图片
            m_sprite.gameObject.SetActive(false);
            m_Tex.gameObject.SetActive(true);
            ResourceSystem.Load(Common.GetCardHeadPath(data["tid"].ToString()),
                 delegate(Object texture)
                 {
                     m_Tex.mainTexture = texture as Texture;
                 });
            CardInfo datainfo = Singleton<CardDataBase>.Instance.GetCardForID(data["tid"].ToString());
            if(datainfo != null)
            {
                m_strlabelTitle.text = datainfo.CardName;
                string star = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("startLv_" + datainfo.Star);
                string pro = string.Empty;
                // int.Parse throws if Race is not numeric. Races other than 1 to 4 leave the race
                // text empty, so the content is just the star text plus the "Award_4" text.
                switch (int.Parse(datainfo.Race))
                {
                case 1:
                {
                    pro = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("kindom");
                }
                break;
                case 2:
                {
                    pro = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("senlin");
                }
                break;
                case 3:
                {
                    pro = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("manghuan");
                }
                break;
                case 4:
                {
                    pro = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("hell");
                }
                break;
                
                default:
                	break;
                }
                m_strlabelContent.text = star + pro + Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_4");
            }
        }
        else if(data["type"].ToString() == "2")
        {
            // 图片
            m_sprite.gameObject.SetActive(false);
            m_Tex.gameObject.SetActive(true);
            ResourceSystem.Load(Common.GetRuneImgPath(data["tid"].ToString()),
                delegate(Object texture)
                {
                    m_Tex.mainTexture = texture as Texture;
                });
            RuneInfo datainfo = Singleton<RuneDataBase>.Instance.GetRuneForID(data["tid"].ToString());
            if(datainfo != null)
            {
                m_strlabelTitle.text = datainfo.RuneName;
                // Rune titles take the rune's star color; card titles do not.
                m_strlabelTitle.color = datainfo.StarColor;
                string star = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("startLv_" + datainfo.Star);
                string pro = string.Empty;
                switch(int.Parse(datainfo.Property))
                {
                case 1:
                    pro = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("g_grop");
                break;
                case 2:
                    pro = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("w_grop");
                break;
                case 3:
                    pro = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("wi_grop");
                break;
                case 4:
                    pro = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("f_grop");
                break;
                default:
                break;
                }
                m_strlabelContent.text = star + pro + Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_5");
            }
        }
        else if(data["type"].ToString() == "3")
        {
            m_sprite.gameObject.SetActive(true);
            m_Tex.gameObject.SetActive(false);
            m_sprite.spriteName = "icon_coin_2";
            m_strlabelTitle.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_1");
            // The coin count from "num" comes first, followed by the same "Award_1" text used for
            // the title.
            m_strlabelContent.text = data["num"].ToString() + Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_1");
        }
    }

    /// <summary>
    /// Re-centers the small collider so its left edge sits at the local origin (a size of 200 gives
    /// center x 100). It also stretches the large collider to the background's scale, with 40 extra
    /// units of height.
    /// </summary>
    void Update()
    {   
        m_boxCollider.center = new Vector3(m_boxCollider.size.x / 2.0f, 0, -1);

        m_boxColliderBig.center = new Vector3(m_uiSpriteBackground.gameObject.transform.localScale.x / 2.0f, 0, 0);
        m_boxColliderBig.size = new Vector3(m_uiSpriteBackground.gameObject.transform.localScale.x, m_uiSpriteBackground.gameObject.transform.localScale.y+40, 1);
    }

    /// <summary>
    /// Cancel and Active only change the background sprite. No other state records whether the
    /// entry is selected.
    /// </summary>
    public void Cancel()
    {
        m_uiSpriteBackground.spriteName = "black";
    }

    public void Active()
    {
        m_uiSpriteBackground.spriteName = "blue";
    }

    public string GetID()
    {
        if(null == m_JsData)
        {
            return string.Empty;
        }

        return m_JsData["id"].ToString();
    }

    public string Gettype()
    {
        if (null == m_JsData)
        {
            return string.Empty;
        }

        return m_JsData["type"].ToString();
    }

    public int GoldNum()
    {
        if(null == m_JsData)
        {
            return 0;
        }

        // Of all the types, only coin entries (type "3") read "num" in Init. int.Parse throws when
        // it is not numeric text.
        return int.Parse(m_JsData["num"].ToString());
    }

    /// <summary>
    /// No caller appears in this class; it is reached by name as a UI message and hands this entry
    /// to the parent's Select.
    /// </summary>
    void OnClickItem()
    {
        m_ParentScript.Select(this);
    }

    /// <summary>
    /// Opens the detail view for card and rune entries only; coin entries do nothing.
    /// </summary>
    void OnClickTex()
    {
        if (m_JsData["type"].ToString() == "1")
        {
            IxleniaCardDetails.CreateBaseCardID(m_JsData["tid"].ToString());
        }
        else if (m_JsData["type"].ToString() == "2")
        {
            IxleniaCardDetails.CreateBaseRuneID(m_JsData["tid"].ToString());
        }
    }
}
