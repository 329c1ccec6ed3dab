/*
 * Shows one row of a fight-record list. Init fills the row's labels from a JSON record and keeps
 * that JSON, so GetUid, GetRecordType and the play click read from it later; Init must run first.
 * Clicking the row highlights it and reports it to the owning Menu_FightRecord, which calls Cancel
 * on the previously selected row. Update resizes the two colliders every frame to follow the
 * background's scale.
 */
using UnityEngine;
using LitJson;

public class FightRecord : MonoBehaviour
{
    public UISprite m_objBackground;
    public UILabel m_labelTime;
    public UILabel m_labelName;
    public UILabel m_labelLevel;
    public UILabel m_labelRate;
    public UILabel m_labelCnt;
    public UITexture m_objHeaderTex;
    public BoxCollider m_objBigCollider;
    public BoxCollider m_objSmallCollider;
    public UISprite m_objBattleResult;
    public UILabel m_labelBattleResult;
    public StringIDLabel m_objRecordType;
    /// <summary>
    /// The record passed to Init, read again for Uid, Type and Url after Init returns.
    /// </summary>
    JsonData m_JsData;
    Menu_FightRecord m_objInterfaceScript;

    public string GetUid()
    {
        return m_JsData["Uid"].ToString();
    }

    public string GetRecordType()
    {
        return m_JsData["Type"].ToString();
    }

    public void Init(LitJson.JsonData data,Menu_FightRecord script)
    {
        m_JsData = data;
        m_objInterfaceScript = script;
        m_labelTime.text = Common.GetTime(data["Time"].ToString()).ToString();
        m_labelName.text = data["NickName"].ToString();
        m_labelLevel.text = "Lv." + data["Level"].ToString();
        // A Total of 0 shows "--" instead of dividing. Otherwise integer division truncates: Win
        // 3, Total 8 gives 300 / 8 = 37, shown as "37%".
        if (int.Parse(data["Total"].ToString()) == 0)
            m_labelRate.text = "--";
        else
            m_labelRate.text = (int.Parse(data["Win"].ToString()) * 100 / int.Parse(data["Total"].ToString())) .ToString()+ "%";
        m_labelCnt.text = data["Total"].ToString();

        ResourceSystem.Load(Common.GetCardHeadPath(data["Avatar"].ToString(), data["Sex"].ToString()), delegate(Object asset)
        {
            m_objHeaderTex.mainTexture = asset as Texture;
        });
        // IsWin may arrive as a JSON boolean or as another value compared to "1". Only a win
        // changes the sprite and label; any other result leaves the prefab's defaults.
        if (data["IsWin"].IsBoolean == true)
        {
            if ((bool)data["IsWin"] == true)
            {
                m_objBattleResult.spriteName = "win";
                m_labelBattleResult.text = "win";
            }
        }
        else
        {
            if (data["IsWin"].ToString() == "1")
            {
                m_objBattleResult.spriteName = "win";
                m_labelBattleResult.text = "win";
            }
        }

        // Types "1" and "2" match entries 1 and 2 of the menu's class list. Any other type leaves
        // the label's string ID unchanged.
        if (data["Type"].ToString() == "1")
        {
            m_objRecordType.stringID = "Label_ziqc";
        }
        else if (data["Type"].ToString() == "2")
        {
            m_objRecordType.stringID = "Label_pwz";
        }

        // Only sprites from the "ui_text" atlas are reset to their pixel size; all others are
        // skipped.
        UISprite[] spriteList = gameObject.transform.GetComponentsInChildren<UISprite>();
        foreach (UISprite i in spriteList)
        {
            if (i.atlas.name != "ui_text")
                continue;

            i.MakePixelPerfect();
        }
    }

    void Update()
    {
        // The big collider takes the background's width and its height plus 20. With its center at
        // y = 10, it runs from the background's bottom to 20 above its top, and it starts at x =
        // 0.
        m_objBigCollider.size = new Vector3(m_objBackground.transform.localScale.x, m_objBackground.transform.localScale.y + 20, m_objBigCollider.size.z);
        m_objBigCollider.center = new Vector3(m_objBackground.transform.localScale.x / 2, 10, m_objBigCollider.center.z);

        // The small collider keeps its size; centering at half its width puts its left edge at x =
        // 0.
        m_objSmallCollider.center = new Vector3(m_objSmallCollider.size.x / 2, m_objSmallCollider.center.y, m_objSmallCollider.center.z);
    }

    public void Cancel()
    {   
        // Undoes the "reel" highlight that OnClickRecord sets.
        m_objBackground.spriteName = "reel_grey";
    }

    void OnClickPlay()
    {
        // Selecting first makes this row the menu's current record before the replay layer opens.
        OnClickRecord();

        UISystem.Instance.CreateLayer("Battle/BattleGround", delegate(GameObject layer)
        {
            BattleGround battleGround = layer.GetComponent<BattleGround>();
            battleGround.StartStageRecord(m_JsData["Url"].ToString(), OnBattleResult);
        });
    }

    void OnBattleResult(bool bWin, LitJson.JsonData result)
    {
        
    }
    void OnClickRecord()
    {
        m_objBackground.spriteName = "reel";
        // Highlight is set before SelectRecord, which returns early if this row is already
        // selected.
        m_objInterfaceScript.SelectRecord(this);
    }
}
