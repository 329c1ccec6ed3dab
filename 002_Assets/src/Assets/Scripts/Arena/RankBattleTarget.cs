/*
 * Displays one competitor row, shared by the ranked-battle screen and the full ranking screen.
 * Init fills the labels from one JSON competitor entry and keeps that entry, so GetUid, GetRank
 * and GetNickName read from it later. OnClickRecord highlights the row and reports it to the
 * screen named by the source string. Cancel and Active switch the background between the grey and
 * normal sprites.
 */
using UnityEngine;
using LitJson;

public class RankBattleTarget : MonoBehaviour {
    public  UISprite        m_objBackground;
    public  UILabel         m_labelName;
    public  UILabel         m_labelLevel;
    public  UILabel         m_labelRate;
    public  UILabel         m_labelCnt;
    public  UILabel         m_labelRank;
    public  UITexture       m_objHeaderTex;
    public  BoxCollider     m_objBigCollider;
    public  BoxCollider     m_objSmallCollider;
    JsonData                m_JsData;
    GameObject              m_objInterface;
    string                  m_strSource;

    public string GetNickName()
    {
        return m_JsData["NickName"].ToString();
    }

	public void Init(JsonData data, GameObject Interface, string source)
    {
        // Init can be called again on the same row; the ranking screen re-inits recycled rows with
        // a different entry.
        m_JsData = data;
        m_strSource = source;
        m_objInterface = Interface;
        m_labelName.text = data["NickName"].ToString();
        m_labelLevel.text = "Lv." + data["Level"].ToString();
        // Games played is Win plus Lose, and the rate is an integer percentage that truncates,
        // e.g. 3 wins and 4 losses give 300 / 7 = 42%. Zero games shows "--", which avoids
        // dividing by zero.
        int times = int.Parse(data["Win"].ToString()) + int.Parse(data["Lose"].ToString());
        if (int.Parse(data["Win"].ToString()) == 0 && int.Parse(data["Lose"].ToString()) == 0)
        {
            m_labelRate.text = "--";
        }    
        else
        {
            m_labelRate.text = (int.Parse(data["Win"].ToString()) * 100 / (times)).ToString() + "%";
        }
        m_labelCnt.text = times.ToString();
        m_labelRank.text = data["Rank"].ToString();
        // The English layout moves the count and rate labels to fixed offsets.
        if (GameClient.Instance.m_strLanguage == "en")
        {
            m_labelCnt.transform.localPosition = new Vector3(440, -40, -4);
            m_labelRate.transform.localPosition = new Vector3(380, -3, -2);
        }

        // The avatar loads asynchronously, so the texture is set only when the callback runs.
        ResourceSystem.Load(Common.GetCardHeadPath(data["Avatar"].ToString(), data["Sex"].ToString()), delegate(Object texture) 
        {
            m_objHeaderTex.mainTexture = texture as Texture;
        });

        UISprite[] sprtTmps = gameObject.transform.GetComponentsInChildren<UISprite>();

        // Only sprites from the "ui_text" atlas are resized to pixel-perfect.
        foreach (UISprite sprtTmp in sprtTmps)
        {
            if (sprtTmp.atlas.name != "ui_text")
                continue;

            sprtTmp.MakePixelPerfect();
        }
	}

    void Update()
    {
    }

    public void Cancel()
    {
        m_objBackground.spriteName = "reel_grey";
    }

    public void Active()
    {
        m_objBackground.spriteName = "reel";
    }

    public string GetUid()
    {
        return m_JsData["Uid"].ToString();
    }

    public string GetRank() 
    {
        return m_JsData["Rank"].ToString();
    }

    public void OnClickRecord()
    {
        Active();
        // The source must be "RankInterface" or "RankBattle"; any other value only highlights the
        // row.
        if (m_strSource == "RankInterface")
        {
            m_objInterface.GetComponent<RankInterface>().SelectRecord(this);
        }
        else if (m_strSource == "RankBattle")
        {
            m_objInterface.GetComponent<RankBattle>().SelectRecord(this);
        }
    }
}
