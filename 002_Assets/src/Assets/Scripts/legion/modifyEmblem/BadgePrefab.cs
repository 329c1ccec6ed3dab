using UnityEngine;

/// <summary>
/// 军团界面徽章预制件,解决物体字段正常显示问题
/// </summary>
public class BadgePrefab : MonoBehaviour
{
    /// <summary>
    /// 被点击物体
    /// </summary>
    public GameObject m_objPic;
    /// <summary>
    /// 所需要调用的对象
    /// </summary>
    private GameObject m_objChangeBadgeInterface;
    /// <summary>
    /// 图片名字
    /// </summary>
    private string m_strSelectPicName;
    /// <summary>
    /// 物体序列号
    /// </summary>
    private int m_n32Index = -1;
    /// <summary>
    /// 返回序列号
    /// </summary>
    /// <returns></returns>
    public int GetIndex()
    {
        return m_n32Index;
    }
    /// <summary>
    /// 获取选择图片名字
    /// </summary>
    /// <returns></returns>
    public string GetSelectPicName()
    {
        return m_strSelectPicName;
    }
    /// <summary>
    /// 初始化选择对象
    /// </summary>
    /// <param name="obj"></param>
    public void Init(GameObject obj,int index)
    {
        m_objChangeBadgeInterface = obj;
        m_n32Index = index;
    }
    void OnClick()
    {
        ChangeBadgeInterface   changebadgeobj = m_objChangeBadgeInterface.GetComponent<ChangeBadgeInterface>();
        UISprite sprite = m_objPic.GetComponent<UISprite>();
        changebadgeobj.ChangeBadge(sprite.spriteName, this.gameObject);
        m_strSelectPicName = sprite.spriteName;
    }
}
