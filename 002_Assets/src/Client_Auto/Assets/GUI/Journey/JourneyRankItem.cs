/*
 * One row of the rank list. Init copies a JSON record into the labels and starts loading the
 * avatar, keeping the record for the uid and rank getters. Cancel and Active swap the background
 * sprite to show selection. Update keeps the colliders sized to the background.
 */
using UnityEngine;
using LitJson;

public class JourneyRankItem : MonoBehaviour {
    public UISprite m_objBackground = null;
    public UILabel m_labelName = null;
    public UILabel m_labelLevel = null;
    public UILabel m_labelPoints = null;
    public UILabel m_labelRank = null;
    public UITexture m_objHeaderTex = null;
    public BoxCollider m_objBigCollider = null;
    public BoxCollider m_objSmallCollider = null;
    public GameObject[] buttonTag = new GameObject[2];
    private JsonData m_JsData;

    GameObject m_objInterface = null;

    public string GetNickName() {
        return m_JsData["NickName"].ToString();
    }

    public void Init(JsonData data, GameObject Interface) {
        // Runs on every Init, including each time the interface reuses this row for another
        // record.
        if (GameClient.Instance.m_strLanguage == "en")
        {
            buttonTag[0].gameObject.transform.localPosition = new Vector3(385, -30f, -1);
            buttonTag[1].gameObject.transform.localPosition = new Vector3(505, -30f, -2);
        }
        m_JsData = data;
        m_objInterface = Interface;
        m_labelName.text = data["nickName"].ToString();
        m_labelLevel.text = "Level." + data["level"].ToString();
        m_labelPoints.text = data["point"].ToString();
        m_labelRank.text = data["rank"].ToString();

        // The texture arrives through a callback, so the previous avatar stays visible until
        // loading finishes.
        ResourceSystem.Load(Common.GetCardHeadPath(data["avatar"].ToString(), data["sex"].ToString()), delegate (UnityEngine.Object texture) {
            m_objHeaderTex.mainTexture = texture as Texture;
        });
    }

    void Update() {
       
       // The collider width follows the background's X scale with a centre at half that width, so
       // a scale of 600 gives a box from local x 0 to 600; the height gets 20 extra units.
       m_objBigCollider.size = new Vector3(m_objBackground.transform.localScale.x, m_objBackground.transform.localScale.y + 20.0f, m_objBigCollider.size.z);
       m_objBigCollider.center = new Vector3(m_objBackground.transform.localScale.x / 2.0f, 10.0f, m_objBigCollider.center.z);
       m_objSmallCollider.center = new Vector3(m_objSmallCollider.size.x / 2.0f, m_objSmallCollider.center.y, m_objSmallCollider.center.z);
        
    }

    public void Cancel() {
        m_objBackground.spriteName = "background4";
    }

    public void Active() {
        m_objBackground.spriteName = "background3";
    }

    public string GetUid() {
        return m_JsData["uid"].ToString();
    }

    public string GetRank() {
        return m_JsData["rank"].ToString();
    }

    public void OnClickRecord() {
    }
}
