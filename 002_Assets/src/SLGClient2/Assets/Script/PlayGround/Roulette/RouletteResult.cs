/*
 * Shows one roulette prize record in a list row. Init reads a JSON record: it shows the bigPrize
 * value unless it is -1, formats the time, and maps the prize id to a card id through the parent's
 * roller. Ids 8008/7001 and 8007/7002 get a fixed achievement icon and UI string. An id of -1
 * blanks the name and image. Any other id shows that card's name, star colour and head image. The
 * flag set during Init decides whether clicking the texture opens card details.
 */
using UnityEngine;
using LitJson;
using System;

public class RouletteResult : MonoBehaviour
{
    public BoxCollider m_boxColliderBig;
    public UITexture m_Tex;
    public BoxCollider m_boxCollider;
    public StringIDLabel m_strlabelName;
    public StringIDLabel m_strlabelContent;
    public UILabel m_labelTime;

    RouletteRecords m_ParentScript;
    JsonData m_JsData;
    string m_strCardID;

    /// <summary>
    /// True only after Init resolved an ordinary card id; OnClickTex checks it before opening
    /// details.
    /// </summary>
    bool flag = true;

    public void Init(RouletteRecords script, JsonData data)
    {
        // Reset on every call, because the branches below can only clear it.
        flag = true;
        m_ParentScript = script;
        if ((int)data["prize"]["bigPrize"] == -1)
        {
            m_strlabelContent.gameObject.SetActive(false);
        }
        else
        {
            m_strlabelContent.gameObject.SetActive(true);
            m_strlabelContent.Format(data["prize"]["bigPrize"].ToString());
        }
        m_JsData = data;
        m_labelTime.text = Common.GetTime(data["time"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
        // The prize id is not a card id itself; the roller translates it, and -1 means no card.
        int id = script.GetParent().Roller.FindCardID(Int32.Parse(data["prize"]["id"].ToString()));
        if (id == 8008 || id == 7001)
        {
            flag = false;
            int achIconID = 17;
            // The texture is assigned later, in the load callback, so the image may appear after
            // Init returns.
            ResourceSystem.Load("Imgs/AchievementTex/" + achIconID,
            delegate(UnityEngine.Object asset)
            {
                m_Tex.mainTexture = asset as Texture;
            });
            m_strlabelName.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("arcade_g1_113");

            return;
        }
        else if (id == 8007 || id == 7002)
        {
            flag = false;
            int achIconID = 19;
            ResourceSystem.Load("Imgs/AchievementTex/" + achIconID,
            delegate(UnityEngine.Object asset)
            {
                m_Tex.mainTexture = asset as Texture;
            });
            m_strlabelName.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("arcade_g1_126");
            return;
        }
        else if (id == -1)
        {
            flag = false;
            m_strCardID = null;
            m_strlabelName.text = "";
            m_Tex.mainTexture = null;
            return;
        }
        CardInfo info = Singleton<CardDataBase>.Instance.GetCardForID(id.ToString());
        m_strlabelName.text = info.CardName; 
        m_strlabelName.color = info.StarColor;
        m_strCardID = id.ToString();
        if(id != -1)
        {
            ResourceSystem.Load(Common.GetCardHeadPath(id.ToString()),
            delegate(UnityEngine.Object texture)
            {
                m_Tex.mainTexture = texture as Texture;
            });
        }
    }

    void Update()
    {
        // Recomputed every frame from the current size and scale, so the colliders follow any
        // layout change. The big collider spans the small collider's x scale and is 40 units
        // taller than its y scale.
        m_boxCollider.center = new Vector3(m_boxCollider.size.x / 2,0,-1);
        m_boxColliderBig.center = new Vector3(m_boxCollider.gameObject.transform.localScale.x / 2, 0, 0);
        m_boxColliderBig.size = new Vector3(m_boxCollider.gameObject.transform.localScale.x, m_boxCollider.gameObject.transform.localScale.y + 40, 1);
    }

    public void Cancel()
    {
    }
    public void Active()
    {
    }

    void OnClickTex()
    {
        if (flag)
        {
            IxleniaCardDetails.CreateBaseCardID(m_strCardID, null, null, null, false);
        }
    }
}
