/*
 * Shows one pooled member row: it binds a member's JSON record to its avatar, VIP frame, labels
 * and duty text. It switches its background between a selected and an unselected sprite. A click
 * highlights the row and passes the member's uid and nickname to the owning LegionMemberInterface
 * through SetSelect. Init may run many times on the same object as the list recycles rows.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// 军团界面中的军团成员规格物体
/// </summary>
public class LegionMemberPanel : MonoBehaviour
{
    /// <summary>
    /// 背景1
    /// </summary>
    public GameObject m_objBackground1;
    /// <summary>
    /// 头像
    /// </summary>
    public GameObject m_objHeaderPic;
	
	public GameObject m_objHeaderBg;
    /// <summary>
    /// 角色名字
    /// </summary>
    public GameObject m_objName;
    /// <summary>
    /// 贡献值
    /// </summary>
    public GameObject m_objContribute;
    /// <summary>
    /// 军团职位
    /// </summary>
    public GameObject m_objDuty;
    /// <summary>
    /// 加入时间
    /// </summary>
    public GameObject m_objJoinDate;
    /// <summary>
    /// 最后登录
    /// </summary>
    public GameObject m_objLoginData;

    public GameObject m_objLevel;

    /// <summary>
    /// 点击区域
    /// </summary>
    public BoxCollider m_objBigCollider;
    public BoxCollider m_objSmallCollider;

    public UILabel m_labelRank;

    /// <summary>
    /// 服务器返回的JS数据
    /// </summary>
    private JsonData m_JsData;
    /// <summary>
    /// 父类
    /// </summary>
    private GameObject m_objLegionApplyInterface;
    /// <summary>
    /// 获得UId
    /// </summary>
    /// <returns></returns>
    public string GetUid()
    {
        // Returns null before Init or when the record lacks Uid. The list compares this against
        // its stored selection to restore highlights.
        if (null != m_JsData && m_JsData.Contains("Uid"))
        {
            return m_JsData["Uid"].ToString();
        }
        return null;
    }
    /// <summary>
    /// 父类公开方法
    /// </summary>
    /// <param name="data">传入的json数据</param>
    /// <param name="obj">物体</param>
    public void Init(JsonData data, GameObject obj)
    {
        // The parent object is kept so OnClick can find the LegionMemberInterface on it.
        m_JsData = data;
        m_objLegionApplyInterface = obj;

        UITexture objTexture = m_objHeaderPic.GetComponent<UITexture>();
        string strCardHeadPath = string.Empty;
        // The avatar path uses Sex only when the record carries it.
        if (data.Contains("Sex"))
        {
            strCardHeadPath = Common.GetCardHeadPath(data["Avatar"].ToString(), data["Sex"].ToString());
        }
        else
        {
            strCardHeadPath = Common.GetCardHeadPath(data["Avatar"].ToString());
        }
        
        // The texture is assigned in the load callback and only when both the asset and the
        // UITexture exist.
        ResourceSystem.Load(strCardHeadPath, (UnityEngine.Object asset) =>
        {
            if (asset != null && objTexture != null)
            {
                objTexture.mainTexture = asset as Texture;
            }
        });

		// The VIP frame sprite changes only when VIP is not hidden, the VIP level is above 3 and
		// an effect is set. For example, VipEffect 2 selects sprite "head2". In every other case
		// the frame sprite is left unchanged.
		if(int.Parse(data["HideVip"].ToString()) == 0
			&& int.Parse(data["VipLevel"].ToString())>3
			&& int.Parse(data["VipEffect"].ToString())>0){
			string str = "head" + data["VipEffect"].ToString();
			UISprite headbg = m_objHeaderBg.GetComponent<UISprite>();
			headbg.spriteName = str;
		}
        UILabel pLabel = m_objName.GetComponent<UILabel>();
        pLabel.text = data["NickName"].ToString();

        pLabel = m_objLevel.GetComponent<UILabel>();
        pLabel.text = data["Level"].ToString();

        pLabel = m_objLoginData.GetComponent<UILabel>();
        pLabel.text = data["LastLoginDate"].ToString();
        //贡献值
        pLabel = m_objContribute.GetComponent<UILabel>();
        pLabel.text = data["Contribute"].ToString();
        //军团成员职位
        StringIDLabel pLabel2 = m_objDuty.GetComponent<StringIDLabel>();
        // Duty is shown through a string ID, for example "Duty3", rather than as text.
        pLabel2.stringID = "Duty" + data["Duty"].ToString();
        pLabel = m_objJoinDate.GetComponent<UILabel>();
        pLabel.text = data["JoinTime"].ToString();

        m_labelRank.text = data["Rank"].ToString();
    }
    /// <summary>
    /// 点击;
    /// </summary>
    void OnClick()
    {
        // The row highlights itself first; SetSelect then clears the previously selected row.
        Active();
        LegionMemberInterface obj = m_objLegionApplyInterface.GetComponent<LegionMemberInterface>();
        obj.SetSelect(m_JsData["Uid"].ToString(), m_JsData["NickName"].ToString());
    }
    public void Cancel()
    {
        UISprite sprite1 = m_objBackground1.GetComponent<UISprite>();
        sprite1.spriteName = "reel_grey";
    }
    /// <summary>
    /// 选择某项
    /// </summary>
    public void Active()
    {
        UISprite sprite1 = m_objBackground1.GetComponent<UISprite>();
        sprite1.spriteName = "reel";
    }
    /// <summary>
    /// 得到昵称
    /// </summary>
    /// <returns></returns>
    public string GetNickName()
    {
        UILabel pLabel = m_objName.GetComponent<UILabel>();
        return pLabel.text;
    }
    /// <summary>
    /// 更新下Box范围
    /// </summary>
    void Update()
    {
        // Runs every frame so both click areas follow the background's scale. Their centers sit at
        // half the width, which makes them start at the row's left edge. The big collider copies
        // its Y from the small one, whose Y is fixed at 15.
        m_objBigCollider.size = new Vector3(m_objBackground1.transform.localScale.x, m_objBackground1.transform.localScale.y, m_objBigCollider.size.z);
        m_objBigCollider.center = new Vector3(m_objBigCollider.size.x / 2, m_objSmallCollider.center.y, m_objBigCollider.center.z);
        m_objSmallCollider.size = new Vector3(m_objBackground1.transform.localScale.x, m_objBackground1.transform.localScale.y, m_objSmallCollider.size.z);
        m_objSmallCollider.center = new Vector3(m_objSmallCollider.size.x / 2, 15, m_objSmallCollider.center.z);
    }
}
