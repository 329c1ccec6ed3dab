/*
 * Shows a picker for the legion badge. Init builds fifty BadgePrefab cells in a grid and fills a
 * preview with the current badge, frame, legion name and slogan. A clicked cell calls ChangeBadge,
 * which stores that cell and shows its sprite in the preview. Save sends the cell's index to the
 * server. On success the chosen sprite name is passed to the MyLegionInterface given as parent.
 * Back reactivates that parent and destroys this picker.
 */
using UnityEngine;

/// <summary>
/// 更改军团徽章界面物体
/// </summary>
public class ChangeBadgeInterface :MonoBehaviour{
    /// <summary>
    /// 区域物体
    /// </summary>
    public GameObject m_objGrids;
    /// <summary>
    /// 预制件
    /// </summary>
    public GameObject m_objBadgePrefab;
    /// <summary>
    /// 要显示的物体区域
    /// </summary>
    public GameObject m_objShowPic;
	public GameObject m_objShowFrame;
	public GameObject m_objLabelLegionName;
	public UILabel	  m_labelSlogan;
    /// <summary>
    /// 所需要调用的对象
    /// </summary>
    private GameObject m_objMyLegionInterface;
    /// <summary>
    /// Loading indicators are shown and dismissed on the tab control passed to Init.
    /// </summary>
    private GameObject m_objTabControl;
    /// <summary>
    /// 选中物体
    /// </summary>
    private GameObject m_objSelect;

	public GameObject[] buttonTag = new GameObject[1];

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init(GameObject parent, GameObject control, string curEmblem ,string frame , string name, string slogan)
    {
		string str = GameClient.Instance.m_strLanguage;
		if(str == "en")
		{
			// For English, the first button label is moved and given a 320 line width.
			buttonTag[0].transform.localPosition= new Vector3(-42.13f,-234.8f,-3f);
			buttonTag[0].GetComponent<UILabel>().lineWidth = 320;
		}
        UIGrid grid = m_objGrids.GetComponent<UIGrid>();
        // Badges are numbered 1 to 50. Cell i is named "badge0001" through "badge0050", shows
        // sprite "badge1.jpg" through "badge50.jpg", and keeps i + 1 as the index that Save sends.
        for (int i = 0; i < 50; i++)
        {
            //克隆预制件
            GameObject new_child = Instantiate(m_objBadgePrefab) as GameObject;
            new_child.name = "badge" + (i+1).ToString("0000");
            //添加到子物体
            new_child.transform.parent = m_objGrids.transform;
            new_child.transform.localPosition = new Vector3(0f, 0f, -1f);
            new_child.transform.localScale = UnityEngine.Vector3.one;

            //徽章物体
            BadgePrefab badgeObj = new_child.GetComponent<BadgePrefab>();
            UISprite sprite = badgeObj.m_objPic.GetComponent<UISprite>();
            sprite.spriteName = "badge"+(i+1).ToString()+".jpg";
            //保存父类指值
            BadgePrefab  badgeobj = new_child.GetComponent<BadgePrefab>();
            badgeobj.Init(this.gameObject, i+1);
        }
        //更新排列格子
        grid.Reposition();

        // The parent and tab control are stored only after the grid is built; callbacks depend on
        // them.
        m_objMyLegionInterface = parent;
        m_objTabControl = control;
        //设置徽章等显示信息
		UISprite sprite1 = m_objShowPic.GetComponent<UISprite>();
		sprite1.spriteName = curEmblem;
		UISprite sprite2 = m_objShowFrame.GetComponent<UISprite>();
		sprite2.spriteName = frame;
        UILabel labelLegionName = m_objLabelLegionName.GetComponent<UILabel>();
        labelLegionName.text = name;

		//设置军团宣言
		m_labelSlogan.text = slogan;
    }
    /// <summary>
    /// 回调函数-》给隐私物体赋值
    /// </summary>
    /// <param name="spriteName"></param>
    /// <param name="obj"></param>
    public void ChangeBadge(string spriteName,GameObject obj)
    {
        // The selected cell is kept so Save and the reply can read its index and sprite name.
        m_objSelect = obj;
        UISprite showSprite = m_objShowPic.GetComponent<UISprite>();
        showSprite.spriteName = spriteName;
    }
    /// <summary>
    /// 保存按钮点击－》发送消息给服务器
    /// </summary>
    void OnClickSave()
    {
        // Save does nothing until a badge has been clicked.
        if (!m_objSelect)
            return;
        BadgePrefab badgePrefab = m_objSelect.GetComponent<BadgePrefab>();
		
        WWWForm WWWData = new WWWForm();
        WWWData.AddField("Emblem", badgePrefab.GetIndex().ToString());
        HttpClient.Instance.Request("legion.php?do=Emblem", WWWData, OnAckEmblem);
        UISystem.Instance.ShowLoading(m_objTabControl);
    }
    /// <summary>
    /// 修改徽章回包
    /// </summary>
    /// <param name="res"></param>
    private void OnAckEmblem(Response res)
    {
        // On success the picker stays open. Only the parent's emblem is updated and a message box
        // confirms the change.
        UISystem.Instance.OnLoadOK(m_objTabControl);
        if (res.NetError || !res.Success)
        {
            return;
        }
        MyLegionInterface myLegion = m_objMyLegionInterface.GetComponent<MyLegionInterface>();
        BadgePrefab badgePrefab = m_objSelect.GetComponent<BadgePrefab>();
        
        // The sprite name comes from the selected cell, which recorded it when it was clicked.
        myLegion.ChangeEmblem(badgePrefab.GetSelectPicName());
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
        {
            Alpha_MsgBox alpha = layer.GetComponent<Alpha_MsgBox>();
            alpha.Init("LegionBadgeModified", "dialog_sclose");
        });
    }
    /// <summary>
    /// 返回
    /// </summary>
    void OnClickBack()
    {
        // The parent is made visible again before this picker is destroyed.
        m_objMyLegionInterface.SetActive(true);
        Destroy(this.gameObject);
    }
}
